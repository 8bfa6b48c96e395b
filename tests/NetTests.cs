/*
 * Online tests over loopback. The local peer runs in the test's own context, and each remote peer
 * is this assembly loaded again into a `PeerContext` with its own copy of the game's statics. The
 * static `Peer` class is one peer's interface: the local peer calls it directly, while `Remote`
 * calls the copy in its context by method name through reflection. `Until` advances every peer one
 * frame per round until a condition holds or time runs out. `HostAndJoin` is the shared start:
 * Alice hosts, Bob joins, and both see the same slots. `Dispose` shuts the remote peers down
 * before the local one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Loader;
using System.Threading;
using draterex;
using HubStandIn;
using Rewired;
using Steamworks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Online play over 127.0.0.1. The draterex network state is static, so the second peer is this
/// same test assembly loaded again into its own load context (its own engine, its own statics),
/// driven frame by frame in turn with the first.
/// </summary>
public class NetTests : EngineTest
{
	/// <summary>One peer as the program builds it: the boot object with NetControllerImpl, a camera, the main menu, chat.</summary>
	public static class Peer
	{
		public static ChatController Chat;
		/// <summary>
		/// Filled by `Probe`, keyed by lockstep frame index; `Played` reads it back.
		/// </summary>
		public static Dictionary<int, string> Frames = new Dictionary<int, string>();

		class Probe : MonoBehaviour
		{
			void LateUpdate()
			{
				// Frame `currentFrame-1` records player 0's Jump, player 1's Fire and whether
				// slots 0 and 1 share a seed. A synchronised run with both buttons held gives
				// "True True True".
				if (Flow.isActive && MP.currentFrame > 0)
					Frames[MP.currentFrame - 1] = NetPlayer.Players[0].GetButton("Jump") + " " + NetPlayer.Players[1].GetButton("Fire") + " " + (Slot.getSeed(0) == Slot.getSeed(1));
			}
		}

		public static void Boot(string alias, string saveDir)
		{
			// A null `saveDir` keeps the engine the test already set up. A remote peer resets its
			// own engine and points persistent data at its directory.
			if (saveDir != null) { EngineHost.Reset(); Application.persistentDataPath = saveDir; }
			Frames.Clear();
			SceneManager.SetActiveScene(SceneManager.CreateScene("MainMenu"));
			new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
			GameObject boot = new GameObject("GameInfoManager");
			boot.AddComponent<GameInfoManager>().GameSettings = new GameSettingsData();
			boot.AddComponent<NetControllerImpl>();
			boot.AddComponent<Probe>();
			GameObject menu = new GameObject("MainMenu");
			menu.SetActive(false);
			menu.AddComponent<StateMachine>().enabled = false;
			menu.AddComponent<MainMenuSelect>().enabled = false;
			// The state name is set through reflection while the menu is inactive and its
			// components disabled, before the object is activated.
			Set(menu.GetComponent<StateMachine>(), "currentStateName", "MainMenuSelect");
			menu.SetActive(true);
			EngineHost.RunFrame();
			draterex.Player.localAlias = alias;
		}

		/// <summary>The chat box; its Start removes it while offline, so it is added once online.</summary>
		static void AddChat()
		{
			GameObject go = new GameObject("Chat");
			// The chat object stays inactive until its private fields are set by reflection, so
			// they are filled when it is activated.
			go.SetActive(false);
			Chat = go.AddComponent<ChatController>();
			ScrollRect scroll = go.AddComponent<ScrollRect>();
			scroll.content = new GameObject("Content").AddComponent<RectTransform>();
			GameObject line = EngineHost.NewPrefab("Message");
			line.AddComponent<Text>();
			Set(Chat, "messagesContainer", scroll);
			Set(Chat, "chatInputField", go.AddComponent<InputField>());
			Set(Chat, "messagePrefab", line);
			Set(Chat, "maxMessageCount", 50);
			go.SetActive(true);
		}

		public static void Run(int frames) { EngineHost.RunFrames(frames); }
		/// <summary>
		/// The slot count is set to 4 whatever `MP.host` answers; the tests' slot strings rely on
		/// it, such as "Alice,Bob,-,-".
		/// </summary>
		public static bool Host(int port) { if (Chat == null) AddChat(); bool ok = MP.host(port); Lobby.set_slotCount(4); return ok; }
		public static void SlotCount(int count) { Lobby.set_slotCount(count); }
		public static bool Join(int port) { if (Chat == null) AddChat(); return MP.join("127.0.0.1", port); }
		/// <summary>
		/// Unlike `Host` and `Join`, this always adds a new chat box.
		/// </summary>
		public static bool JoinHub(int port) { MP.hubURL = "127.0.0.1"; MP.hubPort = port; AddChat(); return MP.joinHub(); }
		public static void HostPublic() { Hub.hostPublic(draterex.Player.localAlias + "'s game"); }
		/// <summary>As LoadMatchFind: the hub is joined when it is not active, then a match is looked for.</summary>
		public static bool FindMatch() { if (!Hub.isActive) MP.joinHub(); return Hub.findMatch(); }
		public static string Motd() { return Hub.motd; }
		public static bool Start() { return MP.start(); }
		public static void Say(string text) { Lobby.sendMessage(text); }
		public static void Leave() { MP.leave(); }
		public static bool Kick(int slot) { return Slot.drop(slot); }
		public static void Press(int player, string action) { ReInput.players.GetPlayer(player).SetButton(action, true); }
		/// <summary>
		/// Flipping the lowest bit of this peer's random seed makes its state differ from the other
		/// peer's; the test then expects "Desync at frame" in both chats.
		/// </summary>
		public static void Desync() { NetRandom.seed ^= 1; }
		public static int Seed() { return Flow.initialSeed; }
		/// <summary>
		/// -1 while no lockstep flow is active.
		/// </summary>
		public static int Frame() { return Flow.isActive ? MP.currentFrame : -1; }
		public static string Played(int frame) { string s; return Frames.TryGetValue(frame, out s) ? s : null; }

		/// <summary>Slot aliases, "-" for an empty slot.</summary>
		public static string Slots()
		{
			return string.Join(",", Enumerable.Range(0, Slot.countTotal()).Select(i => Slot.isEmpty(i) ? "-" : Slot.getAlias(i)));
		}

		public static string ChatText()
		{
			if (Chat == null) return "";
			Transform content = ((ScrollRect) Get(Chat, "messagesContainer")).content;
			// Each chat line is the `Text` of one child under the scroll view's content.
			return string.Join("\n", Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i).GetComponent<Text>().text));
		}

		/// <summary>Steam started as the boot object does (SteamManager) for the user STEAM_ID names, then the LAN/Steam switch.</summary>
		public static bool SteamOn(string id)
		{
			Environment.SetEnvironmentVariable("STEAM_ID", id);
			new GameObject("SteamManager").AddComponent<SteamManager>();
			draterex.steam.Steam.setActive(true);
			return MP.hasSteam;
		}
		/// <summary>As the Loadout's LAN/Steam switch: the lobby is closed, then Steam is switched off.</summary>
		public static void SteamOff() { if (Lobby.isActive) Lobby.close(); draterex.steam.Steam.setActive(false); }
		public static void Refresh() { Hub.refreshEntries(); }
		/// <summary>The listed games as "title taken/total"; null while the list loads.</summary>
		public static string Entries()
		{
			// Example: one listed game with two of four slots taken gives "Alice's game 2/4"; no
			// games gives an empty string.
			return Hub.isLoadingEntries() ? null : string.Join(";", Enumerable.Range(0, Hub.getEntryCount()).Select(i => Hub.getEntryTitle(i) + " " + Hub.getEntrySlotsTaken(i) + "/" + Hub.getEntrySlotsTotal(i)));
		}

		/// <summary>The online Loadout's lobby type button: cycles the type and answers its label.</summary>
		public static string CycleLobbyType()
		{
			new GameObject("EventSystem").AddComponent<EventSystem>();
			Button button = new GameObject("Visibility").AddComponent<Button>();
			new GameObject("Label").AddComponent<Text>().transform.SetParent(button.transform);
			GameObject loadout = new GameObject("Loadout");
			loadout.SetActive(false);
			LoadoutSharedData data = loadout.AddComponent<LoadoutSharedData>();
			Set(data, "loadoutUI", Set(loadout.AddComponent<LoadoutSceneUI>(), "onlineVisibilityButton", button));
			// Each call builds a new button and loadout, opens the lobby and reads the label. In
			// the Steam test, successive calls give "Friends" and then "Public".
			data.OpenOnlineLobby();
			return button.GetComponentInChildren<Text>().text;
		}

		/// <summary>The overlay requests once an invite was opened; null when it could not be.</summary>
		public static string Invite() { return Lobby.showInviteOverlay() ? string.Join(",", SteamFriends.OverlayRequests) : null; }
		public static string SteamLobby() { return draterex.steam.SteamLobbyImpl.current.ToString(); }

		/// <summary>
		/// `Chat` is cleared so that the next `Host` or `Join` in this context adds a new chat box.
		/// </summary>
		public static void Shutdown() { MP.reset(); draterex.steam.Steam.setActive(false); SteamAPI.Shutdown(); Chat = null; }
	}

	sealed class PeerContext : AssemblyLoadContext
	{
		public PeerContext() : base("peer") { }
		protected override Assembly Load(AssemblyName name)
		{
			string path = Path.Combine(Path.GetDirectoryName(typeof(NetTests).Assembly.Location), name.Name + ".dll");
			// Only the game, the stubs and this test assembly get fresh copies. Returning null
			// leaves every other assembly to the default context, so types such as xunit's are
			// shared by both contexts.
			return name.Name == "Game" || name.Name == "Stubs" || name.Name == typeof(NetTests).Assembly.GetName().Name ? LoadFromAssemblyPath(path) : null;
		}
	}

	/// <summary>The second peer, in its own load context; its Peer members are called by name.</summary>
	sealed class Remote : IDisposable
	{
		readonly Type peer;
		public Remote(string alias, string saveDir)
		{
			// Loads this test assembly again into a new context and takes the copy of `Peer`
			// there, whose statics are separate from the local peer's.
			peer = new PeerContext().LoadFromAssemblyPath(typeof(NetTests).Assembly.Location).GetType(typeof(Peer).FullName);
			Directory.CreateDirectory(saveDir);
			Call(nameof(Peer.Boot), alias, saveDir);
		}
		/// <summary>
		/// The method is looked up by name alone and invoked as static with a null target; results
		/// come back boxed.
		/// </summary>
		public object Call(string name, params object[] args) { return peer.GetMethod(name).Invoke(null, args); }
		public T Get<T>(string name, params object[] args) { return (T) Call(name, args); }
		public void Dispose() { Call(nameof(Peer.Shutdown)); }
	}

	Remote other, third;
	int port;

	/// <summary>
	/// Each remote peer saves under a directory named after its alias.
	/// </summary>
	Remote Other(string alias) { return other = new Remote(alias, Path.Combine(SaveDir, alias)); }

	public override void Dispose()
	{
		other?.Dispose();
		third?.Dispose();
		Peer.Shutdown();
		base.Dispose();
	}

	static int FreePort()
	{
		// Binding to port 0 lets the system pick a free UDP port; the socket is closed and the
		// port is handed to `Host`.
		using (Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
		{
			s.Bind(new IPEndPoint(IPAddress.Loopback, 0));
			return ((IPEndPoint) s.LocalEndPoint).Port;
		}
	}

	/// <summary>Runs both peers a frame at a time until done holds, failing after the time limit.</summary>
	void Until(Func<bool> done, double seconds = 10)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (!done())
		{
			// Checked before each round, so the wait fails once `seconds` have passed without
			// `done` holding.
			Assert.True(watch.Elapsed.TotalSeconds < seconds, "timed out");
			// Every peer runs exactly one frame per round, with a 1 ms pause between rounds.
			Peer.Run(1);
			other?.Call(nameof(Peer.Run), 1);
			third?.Call(nameof(Peer.Run), 1);
			Thread.Sleep(1);
		}
	}

	void HostAndJoin()
	{
		Peer.Boot("Alice", null);
		Other("Bob");
		port = FreePort();
		Assert.True(Peer.Host(port));
		Assert.True(other.Get<bool>(nameof(Peer.Join), port));
		// Both sides must see Alice in slot 0, Bob in slot 1 and two empty slots.
		Until(() => Peer.Slots() == "Alice,Bob,-,-" && other.Get<string>(nameof(Peer.Slots)) == "Alice,Bob,-,-");
	}

	[Fact]
	public void LocalCoopOccupiesLocalSlotsAndRunsWithoutTheNet()
	{
		Peer.Boot("Solo", null);
		NetControllerImpl.StartLocal();
		// After `StartLocal` there are 5 local slots and no online session.
		Assert.Equal(5, Slot.countLocal());
		Assert.False(Status.isOnline);

		// Pressed before the start and never released, so player 2's Jump is held on every frame.
		Peer.Press(2, "Jump");
		Assert.True(MP.start());
		Until(() => Flow.isActive);
		int frame = MP.currentFrame;
		Peer.Run(10);
		// Offline, 10 engine frames advance the lockstep frame by exactly 10.
		Assert.Equal(frame + 10, MP.currentFrame);
		Assert.False(NetPlayer.UseNet);
		Assert.True(NetPlayer.Players[2].GetButton("Jump"));
		Assert.True(draterex.input.Button.check(2, "Jump"));
		Assert.Equal(0, Link.list.length);
	}

	/// <summary>Every peer's slots, host first.</summary>
	string AllSlots() { return Peer.Slots() + " " + other.Get<string>(nameof(Peer.Slots)) + " " + third.Get<string>(nameof(Peer.Slots)); }

	[Fact]
	public void HostAndJoinShareSlotsAndChat()
	{
		HostAndJoin();
		third = new Remote("Carol", Path.Combine(SaveDir, "Carol"));
		Assert.True(third.Get<bool>(nameof(Peer.Join), port));
		// The three peers' slot strings joined by spaces, host first; all three must agree.
		Until(() => AllSlots() == "Alice,Bob,Carol,- Alice,Bob,Carol,- Alice,Bob,Carol,-");
		Peer.Say("hello");
		third.Call(nameof(Peer.Say), "hi all");
		// Chat lines carry the sender's name in colour markup, so the match is on ">Alice</color>:
		// hello".
		Until(() => other.Get<string>(nameof(Peer.ChatText)).Contains(">Alice</color>: hello") && third.Get<string>(nameof(Peer.ChatText)).Contains(">Alice</color>: hello")
			&& Peer.ChatText().Contains(">Carol</color>: hi all") && other.Get<string>(nameof(Peer.ChatText)).Contains(">Carol</color>: hi all"));
		Assert.Contains("Bob joined the game.", Peer.ChatText());
		Assert.Contains("Carol joined the game.", Peer.ChatText());

		other.Call(nameof(Peer.Leave));
		Until(() => Peer.Slots() == "Alice,-,Carol,-" && third.Get<string>(nameof(Peer.Slots)) == "Alice,-,Carol,-");
		Assert.Contains(">Bob left the game.", Peer.ChatText());
		Assert.Contains(">Bob left the game.", third.Get<string>(nameof(Peer.ChatText)));
		// Kicking slot 2 removes Carol; once kicked, her side no longer lists Alice.
		Assert.True(Peer.Kick(2));
		Until(() => Peer.Slots() == "Alice,-,-,-" && !third.Get<string>(nameof(Peer.Slots)).Contains("Alice"));
		Assert.Contains(">Carol left the game.", Peer.ChatText());
	}

	[Fact]
	public void StartRunsLockstepWithEqualInputsAndHashesAndReportsADesync()
	{
		HostAndJoin();
		Peer.Press(0, "Jump");
		other.Call(nameof(Peer.Press), 1, "Fire");
		Assert.True(Peer.Start());
		Until(() => Peer.Frame() >= 30 && other.Get<int>(nameof(Peer.Frame)) >= 30);
		// Both peers start from the same initial seed.
		Assert.Equal(Peer.Seed(), other.Get<int>(nameof(Peer.Seed)));
		Assert.True(NetPlayer.UseNet);
		for (int f = 0; f < 30; f++)
			Assert.Equal(Peer.Played(f), other.Get<string>(nameof(Peer.Played), f));
		Assert.Equal("True True True", Peer.Played(29));
		Assert.DoesNotContain("Desync", Peer.ChatText());

		other.Call(nameof(Peer.Desync));
		Until(() => Peer.ChatText().Contains("Desync at frame") && other.Get<string>(nameof(Peer.ChatText)).Contains("Desync at frame"));
	}

	[Fact]
	public void MatchmakingThroughTheHubBringsBothIntoOneLobby()
	{
		using (HubServer hub = new HubServer(0).Start())
		{
			Peer.Boot("Alice", null);
			Other("Bob");
			Assert.True(Peer.JoinHub(hub.Port));
			Assert.True(other.Get<bool>(nameof(Peer.JoinHub), hub.Port));
			Until(() => Peer.Motd() == hub.Motd && other.Get<string>(nameof(Peer.Motd)) == hub.Motd);

			Peer.HostPublic();
			Assert.True(other.Get<bool>(nameof(Peer.FindMatch)));
			Until(() => Peer.Slots() == "Alice,Bob,-,-" && other.Get<string>(nameof(Peer.Slots)) == "Alice,Bob,-,-");
		}
	}

	[Fact]
	public void SteamModeFindsTheHostsLobbyJoinsItCyclesItsTypeInvitesAndSwitchesToUdp()
	{
		// Steam state goes under this test's save directory. The finally block clears `STEAM_DIR`
		// and the `STEAM_ID` that `SteamOn` sets.
		Environment.SetEnvironmentVariable("STEAM_DIR", SaveDir);
		try
		{
			Peer.Boot("Alice", null);
			Assert.True(Peer.SteamOn("76561197960265730"));
			Other("Bob");
			Assert.True(other.Get<bool>(nameof(Peer.SteamOn), "76561197960265731"));
			Assert.True(Peer.JoinHub(0));
			Peer.HostPublic();
			// As LoadMatchFind: the hub (Steam's lobby list) is joined, then a match is looked for.
			// The full lobby refuses him; with a slot free again, his next search joins and stays.
			List<string> log = new List<string>();
			Application.logMessageReceived += (text, stack, type) => log.Add(text);
			// Waits until the host's Steam lobby has an ID other than Nil.
			Until(() => Peer.SteamLobby() != CSteamID.Nil.ToString());
			// With one slot, the host's lobby is full, so Bob's first search is refused with
			// "Lobby is full".
			Peer.SlotCount(1);
			Assert.True(other.Get<bool>(nameof(Peer.JoinHub), 0));
			Assert.True(other.Get<bool>(nameof(Peer.FindMatch)));
			Until(() => log.Any(line => line.Contains("Lobby is full")));
			Peer.SlotCount(4);
			Assert.True(other.Get<bool>(nameof(Peer.FindMatch)));
			Until(() => Peer.Slots() == "Alice,Bob,-,-" && other.Get<string>(nameof(Peer.Slots)) == "Alice,Bob,-,-");
			// No " left." line in the log means Bob's join held once the slot count was raised.
			Assert.DoesNotContain(log, line => line.Contains(" left."));
			Assert.Equal("Alice's game 2/4", other.Get<string>(nameof(Peer.Entries)));
			Peer.Say("hello");
			other.Call(nameof(Peer.Say), "hi");
			Until(() => other.Get<string>(nameof(Peer.ChatText)).Contains(">Alice</color>: hello") && Peer.ChatText().Contains(">Bob</color>: hi"));

			// Friends-only lobbies are not listed; public again, it is.
			Assert.Equal("Friends", Peer.CycleLobbyType());
			other.Call(nameof(Peer.Refresh));
			Until(() => other.Get<string>(nameof(Peer.Entries)) == "");
			Assert.Equal("Public", Peer.CycleLobbyType());
			Assert.Equal("invite:" + Peer.SteamLobby(), Peer.Invite());

			// Steam off closes the lobby; the UDP path runs as before.
			Peer.SteamOff();
			other.Call(nameof(Peer.Refresh));
			Until(() => other.Get<string>(nameof(Peer.Entries)) == "");
			other.Call(nameof(Peer.SteamOff));
			port = FreePort();
			Assert.True(Peer.Host(port));
			Peer.SlotCount(1);
			Assert.True(other.Get<bool>(nameof(Peer.Join), port));
			// The log still holds the Steam refusal, so a count of 2 means the UDP join was
			// refused once as well.
			Until(() => log.Count(line => line.Contains("Lobby is full")) == 2);
			Peer.SlotCount(4);
			Assert.True(other.Get<bool>(nameof(Peer.Join), port));
			Until(() => Peer.Slots() == "Alice,Bob,-,-" && other.Get<string>(nameof(Peer.Slots)) == "Alice,Bob,-,-");
		}
		finally
		{
			Environment.SetEnvironmentVariable("STEAM_DIR", null);
			Environment.SetEnvironmentVariable("STEAM_ID", null);
		}
	}

	[Fact]
	public void KickingOrLeavingFreesTheSlotOnBothSides()
	{
		HostAndJoin();
		Assert.True(Peer.Kick(1));
		// On the kicking side the slot is free at once; the kicked side is waited on.
		Assert.Equal("Alice,-,-,-", Peer.Slots());
		Until(() => !other.Get<string>(nameof(Peer.Slots)).Contains("Alice"));


		// The kicked peer can join the same host again on the same port.
		Assert.True(other.Get<bool>(nameof(Peer.Join), port));
		Until(() => Peer.Slots() == "Alice,Bob,-,-");
		other.Call(nameof(Peer.Leave));
		Until(() => Peer.Slots() == "Alice,-,-,-");
		Assert.DoesNotContain("Alice", other.Get<string>(nameof(Peer.Slots)));
	}
}
