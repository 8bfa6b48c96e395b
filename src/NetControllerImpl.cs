/*
 * Connects the game to a frame-synchronised multiplayer library and to Rewired input. Setup sets
 * the library's options, registers callbacks that feed each player's Rewired buttons, axes and
 * mouse position to the library by player index, builds five NetPlayers, and hooks flow, lobby and
 * player events. When a flow starts, OnStart picks net or local mode, seeds NetRandom, sorts the
 * player descriptions and loads the Hive scene. OnFrame then advances players and routes per-slot
 * chat text and message sequences. Update polls lobby and Steam state and refreshes the connection
 * UI, and Cleanup returns to non-net settings.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using Steamworks;

using Rewired;

using draterex;
using draterex.input;
using draterex.steam;

public class NetControllerImpl : NetController {
	/// <summary>
	/// Orders descriptions by ascending playerNumber, so that list index follows player number; for
	/// example 1 against 3 gives -2 and the first sorts earlier.
	/// </summary>
	public class PlayerDescriptionSorter : IComparer<PlayerDescription> {
		public int Compare(PlayerDescription a, PlayerDescription b) {
			return a.playerNumber - b.playerNumber;
		}
	}

	// <summary>
	// If true, games always use the net code, even when they otherwise would not.
	// </summary>
	private const bool AlwaysUseNet = false;

	private const uint SteamAppId = 0;

	public static NetControllerImpl Instance;

	// <summary>
	// Set this each time a new build is made
	// </summary>
	[SerializeField]
	[Tooltip("Set this each time a new build is made")]
	public string GameVersion = "0";
	/// <summary>
	/// Removes the dots and parses what is left, so "1.2.3" becomes 123; int.Parse throws if any
	/// other non-digit character remains.
	/// </summary>
	public int GameVersionToInt { get {
		return int.Parse(GameVersion.Replace(".", string.Empty));
	} }

	/// <summary>
	/// OnStart sets FrameRate back to 30 and copies TargetDelay from Status.delayMs at every flow
	/// start.
	/// </summary>
	public static float FrameRate = 30;
	public static int TargetDelay = 33;

	// <summary>
	// If enabled, sync is tracked and dumps are made even in compiled build. For CQA
	// </summary>
	[SerializeField]
	[Tooltip("If enabled, sync is tracked and dumps are made even in compiled build. For CQA")]
	public bool ReleaseDumps;

	public static bool CanUseSteam;
	/// <summary>
	/// Holds the last Steam login state that Update saw, so that Update reports only changes and
	/// not every poll.
	/// </summary>
	public static bool SteamOnline = true;
	/// <summary>
	/// OnLobbyStart clears this, which hides the "Connection regained" note for one Update; each
	/// Update with Steam and an active lobby sets it again.
	/// </summary>
	private static bool NoteOnReconnect = true;
	/// <summary>
	/// Incremented by every lobby start and wrapped by the modulo in OnLobbyStart so it never
	/// overflows.
	/// </summary>
	public static int LobbyID = 0;

	/// <summary>
	/// LogRender draws these lines and empties the list after each repaint, so a line shows only if
	/// it is added again before the next frame.
	/// </summary>
	public static LinkedList<string> LogMessages = new LinkedList<string>();
	private static GUIStyle LogStyleText = new GUIStyle();
	private static GUIStyle LogStyleBack = new GUIStyle();
	private static GUIContent LogContent = new GUIContent(string.Empty);

	/// <summary>
	/// Built once and kept static, so every subscription made by SetupCallbacks uses the same
	/// delegate instance.
	/// </summary>
	private static Application.LogCallback rx;

	/// <summary>
	/// Makes the poor-connection chat note appear at most once per flow; OnStart resets it to
	/// false.
	/// </summary>
	public bool NotedOnLag;

	/// <summary>
	/// UpdateStatusUI posts the lag note only while this is true; OnStart sets it to false.
	/// </summary>
	public bool HiveLoaded;

	/// <summary>
	/// Callback bound through Meta.define: p is the player index and o is the Rewired action name
	/// given at setup. It finds the NetPlayer by linear search and returns 1 or 0. It returns 0
	/// while chat is open, so typing never reaches the game, and it also returns 0 when no player
	/// has that index.
	/// </summary>
	private double OnInputButton(double v, int p, object o) {
		if(ChatController.IsOpen)
			return 0;

		foreach(NetPlayer np in NetPlayer.Players) {
			if(np.index == p)
				return np.source.GetButton((string) o) ? 1 : 0;
		}
		return 0;
	}
	private double OnInputAxis(double v, int p, object o) {
		if(ChatController.IsOpen)
			return 0;

		foreach(NetPlayer np in NetPlayer.Players) {
			if(np.index == p)
				return np.source.GetAxis((string) o);
		}
		return 0;
	}
	/// <summary>
	/// Returns the scaled mouse coordinate minus c, which gives an offset from c; for example a
	/// scaled x of 500 with c of 480 returns 20. Players without a mouse, and names other than the
	/// two mouse axes, give 0.
	/// </summary>
	private double OnInputPosition(double c, int p, object o) {
		if(ChatController.IsOpen)
			return 0;

		foreach(NetPlayer np in NetPlayer.Players) {
			if(np.index == p && np.hasMouse) {
				switch((string) o) {
					case "Mouse X": return np.GetMousePositionRaw().x * NetPlayer.MousePrecision - c;
					case "Mouse Y": return np.GetMousePositionRaw().y * NetPlayer.MousePrecision - c;
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// The id is built from the current button count, so each button gets its own callback id.
	/// Meta.define must run before Button.define, which refers to that id. The action name is
	/// passed as the callback's object argument.
	/// </summary>
	private void SetupButton(string name) {
		string id = "ReButton" + draterex.input.Button.count;
		Meta.define(id, OnInputButton, name);
		draterex.input.Button.define(name, name, id);
	}
	private void SetupAxis(string name) {
		string id = "ReAxis" + Axis.count;
		Meta.define(id, OnInputAxis, name);
		Axis.define(name, name, id, 0, 100);
	}
	private void SetupPosition(string name, double minv, double maxv, int prec = 1) {
		string id = "RePos" + Position.count;
		Meta.define(id, OnInputPosition, name);
		Position.define(name, minv, maxv, name, id, prec);
	}

	private void SetupAxes(params string[] names) {
		foreach(string n in names)
			SetupAxis(n);
	}
	private void SetupButtons(params string[] names) {
		foreach(string n in names)
			SetupButton(n);
	}
	/// <summary>
	/// Defines the actions in order, so the ids follow this order. The mouse positions accept
	/// values within plus or minus 65500.
	/// </summary>
	private void SetupControls() {
		SetupButtons("Accept", "Back", "Interact", "Start",
			"Left Horizontal", "Right Horizontal", "Up Vertical", "Down Vertical",
			"Fire", "Jump", "Throw", "Activate Utility",
			"Abort", "Escape", "Stuck");
		SetupAxes("Move Horizontal", "Move Vertical", "Aim Horizontal", "Aim Vertical");

		SetupButtons("mAccept", "mBack", "mInteract", "mOption", "mCancel", "mStart",
			"mLeft", "mUp", "mRight", "mDown", "mTabLeft", "mTabRight", "mAltInteract",
			"mClick", "mEscape", "mAltOption", "mAltAccept");
		SetupAxes("mMouseWheel", "mHorizontalLeft", "mVerticalLeft", "mHorizontalRight", "mVerticalRight");

		int boundsEmpty = 65500;
		SetupPosition("Mouse X", -boundsEmpty, boundsEmpty);
		SetupPosition("Mouse Y", -boundsEmpty, boundsEmpty);
	}

	/// <summary>
	/// NetPlayer i is always paired with Rewired player i. ReInput must list at least five players,
	/// or sources[i] throws ArgumentOutOfRangeException.
	/// </summary>
	private void SetupPlayers() {
		List<NetPlayer> players = new List<NetPlayer>();
		List<Rewired.Player> sources = new List<Rewired.Player>();
		IList<Rewired.Player> pd = ReInput.players.Players;
		foreach(Rewired.Player o in pd)
			sources.Add(o);

		int playermax = 5;
		for(int i = 0; i < playermax; i++)
			players.Add(new NetPlayer(i, sources[i]));

		NetPlayer.Sources = sources;
		NetPlayer.Players = players;
	}

	private void SetupCallbacks() {
		Flow.onStart = OnStart;
		Flow.onEnd = OnFlowEnd;
		Flow.onFrame = OnFrame;
		Flow.onSyncWait = OnFlowSyncWait;
		// Desyncs are detected from NetSync.Hash but do not drop players, so play goes on and
		// OnDesync only reports them.
		Flow.detectDesyncs = true;
		Flow.onStateHash = NetSync.Hash;
		Flow.dropOnDesyncs = false;
		Flow.onDesync = OnDesync;
		Flow.onResync = OnResync;
		Flow.onDelayChange = NetSync.OnDelayChange;

		Lobby.onStart = OnLobbyStart;
		Lobby.onMessage = OnLobbyMessage;
		Lobby.onBuffer = OnLobbyPacket;
		Lobby.onArrival = OnLobbyArrival;
		Lobby.onDeparture = OnLobbyDeparture;
		Lobby.onError = OnLobbyError;
		Lobby.onJoinRequested = OnLobbyJoinRequested;
		Lobby.onConnect = OnLobbyConnect;

		draterex.Player.onChange = OnPlayerChange;
		draterex.Player.onDeparture = OnPlayerDeparture;
		draterex.Player.onReset = OnPlayerReset;

		draterex.core.Debug.rel = false;
		if(rx == null)
			rx = delegate(string condition, string stackTrace, LogType type) {
				switch(type) {
					case LogType.Error:
					case LogType.Exception:
						NetRandom.Log("Error: " + condition + "\r\n" + stackTrace);
						break;
				}
			};
		Application.logMessageReceived += rx;
	}

	public override void Init() {
	}

	public override void Setup() {
		// Instance is set first because the static handlers rely on it, for example OnLobbyError
		// when it starts LobbyReset.
		Instance = this;

		CanUseSteam = MP.hasSteam;

		MP.gameName = "HiveJump";
		MP.gameVersion = GameVersionToInt;
		MP.framerate = (int) FrameRate;
		MP.framerateCap = false;

		Lobby.slotCountMax = 5; // spectator
		Lobby.slotCountDefault = 4;

		Flow.timeout = 60000;
		Flow.syncStart = true;

		// Only release builds check Steam, and that check can quit the application.
		if(Singleton<GameInfoManager>.Instance.BuildType == BUILD_TYPE.Release)
			CheckSteam();

		SetupControls();
		SetupPlayers();
		SetupCallbacks();

		LogInit();
		// Runs last, after every library option, control and callback has been set.
		MP.reset();
	}

	/// <summary>
	/// Deletes steam_appid.txt and quits if the file is still there. It also quits when Steam asks
	/// to relaunch the app, or when Steam is unavailable.
	/// </summary>
	private void CheckSteam() {
		if (File.Exists("steam_appid.txt")) {
			File.Delete("steam_appid.txt");
			if (File.Exists("steam_appid.txt")) {
				Debug.LogError("Cannot delete steam_appid.txt. Quitting...");
				Application.Quit();
			}
		}
		if (SteamAPI.RestartAppIfNecessary((AppId_t) SteamAppId)) {
			// Steam is restarting the app due to being started outside it.
			Application.Quit();
			return;
		}

		if (!draterex.steam.Steam.isAvailable) {
			// Steam not available. Exit 
			Application.Quit();
		}
	}

	/// <summary>
	/// Start a local multiplayer session instead of an online session.
	/// </summary>
	public static void StartLocal() {
		// Hosts and then occupies slots 1 through 4 in a five-slot lobby.
		MP.host(-1);
		Lobby.set_slotCount(5); // spectator
		for(int i = 1; i < 5; i++)
			Slot.occupy(i);
	}

	public void OnStart() {
		// Net code is on only when the slot total is 4 or less, or when AlwaysUseNet is set; a
		// total of 5 turns it off.
		NetPlayer.UseNet = AlwaysUseNet || !(Slot.countTotal() > 4);

		NetRandom.LogEnabled = false;
		NetRandom.UseNet = NetPlayer.UseNet;
		NetRandom.LogList.Clear();

		FrameRate = 30;
		TargetDelay = Status.delayMs;

		// Only net mode pins Unity's frame rate and seeds NetRandom from the flow's initial seed.
		// Sync dumps are enabled only if ReleaseDumps is set.
		if (NetRandom.UseNet) {
			Application.targetFrameRate = (int) FrameRate;
			NetRandom.seed = Flow.initialSeed;

			NetRandom.LogEnabled = ReleaseDumps;
		}

		NetSync.Init(Status.delay);

		int playercount = Singleton<GameInfoManager>.Instance.PlayerDescriptionCount;
		List<Rewired.Player> used = new List<Rewired.Player>();
		for(int i = 0; i < playercount; i++) {
			used.Add(Singleton<GameInfoManager>.Instance.GetPlayerDescription(i).InputDevice.source);
		}
		if(playercount == 0) {
			used.Add(NetPlayer.Sources[4]);
			playercount++;
		}

		List<Rewired.Player> unused = new List<Rewired.Player>();
		foreach(Rewired.Player ps in NetPlayer.Sources)
			if(!used.Contains(ps))
				unused.Add(ps);

		foreach(NetPlayer np in NetPlayer.Players)
			np.OnFlowStart();

		// Sorting by playerNumber makes list position match player number for the code that
		// follows.
		Singleton<GameInfoManager>.Instance.AllPlayerDescriptions.Sort(new PlayerDescriptionSorter());

		// The server builds a "year-month-day hour-minute" stamp with each part after the year
		// padded to two digits (a month of 3 becomes "03"). It sends the stamp as a '/' text
		// command, which OnFrame hands to ChatController.RunCommand for each slot.
		if(Status.isServer) {
			DateTime t = DateTime.Now;
			string timestamp = t.Year + "-";
			if(t.Month < 10) timestamp += "0";
			timestamp += t.Month + "-";
			if(t.Day < 10) timestamp += "0";
			timestamp += t.Day + " ";
			if(t.Hour < 10) timestamp += "0";
			timestamp += t.Hour + "-";
			if(t.Minute < 10) timestamp += "0";
			timestamp += t.Minute;

			draterex.input.Text.send("/desyncprefix " + timestamp);
		}

		NotedOnLag = false;
		HiveLoaded = false;

		string active = SceneManager.GetActiveScene().name;
		// Online flows always load Hive; local flows load it only from the menu or loadout scenes.
		if(Status.isOnline || active == "MainMenu" || active == "MultiMenu" || active == "Loadout")
			StartCoroutine(Singleton<GameInfoManager>.Instance.FinishLoadingScene("Hive"));
	}

	public void OnFlowEnd() {
		Cleanup();
	}

	public void OnFrame() {
		// Setup allows 60000 ms for the flow's start. Two frames past the delay (frame 5 for a
		// delay of 3), the timeout drops to 15000.
		if(MP.currentFrame == Flow.delay + 2) {
			Flow.timeout = 15000;
		}

		foreach(NetPlayer p in NetPlayer.Players)
			p.OnFlowFrame();

		int playersmax = draterex.Slot.countTotal();
		for(int i = 0; i < playersmax; i++) {
			string textmsg = draterex.input.Text.get(i);
			// The empty check guards textmsg[0]. A leading '/' marks a command, and any other text
			// is chat.
			if(textmsg != string.Empty) {
				if(textmsg[0] != '/') {
					FiniteSingleton<ChatController>.Instance.AddMessage(textmsg, i);
				} else {
					FiniteSingleton<ChatController>.Instance?.RunCommand(i, textmsg);
				}
			}

			// Every queued sequence buffer for this slot goes to NetMsg.read, the same reader that
			// lobby packets use.
			int c = draterex.input.Sequence.count(i);
			for(int j = 0; j < c; j++)
				NetMsg.read(i, draterex.input.Sequence.buffer(i, j), draterex.input.Sequence.size(i, j));
		}

		Debug.DrawRay(Camera.main.transform.position, new Vector3(UnityEngine.Random.Range(-10, 10), UnityEngine.Random.Range(-10, 10)));
	}

	public void OnFlowSyncWait(double ct, double pt) {
		if(Mathf.Round((float) ct / 20f) == Mathf.Round((float) pt / 20f))
			return;
	}

	/// <summary>
	/// Bits 0 to 3 of pflags mark the players whose seeds differ; for example, 5 lists P1 and P3,
	/// with each seed as eight hex digits.
	/// </summary>
	public void OnDesync(int pflags) {
		string pflagstr = string.Empty;
		for(int i = 0; i < 4; i++) {
			if((pflags & (1 << i)) != 0) {
				if(pflagstr != string.Empty) pflagstr += ", ";
				pflagstr += string.Format("P{0}: {1}", i + 1, Slot.getSeed(i).ToString("x8"));
			}
		}
		string str = string.Format("Desync at frame {0} (local seed: {1}; {2})", MP.currentFrame, Slot.getSeed(Slot.findLocal()).ToString("x8"), pflagstr);
		FiniteSingleton<ChatController>.Instance.AddMessage(str);
		Debug.Log(str);
		Debug.Log("Any player proceed to Exit door to attempt resync.");

		if (ReleaseDumps) NetSync.Dump();
	}

	public void OnResync(int pflags) {
		string str = "Resync at frame " + MP.currentFrame + "!";
		FiniteSingleton<ChatController>.Instance.AddMessage(str);
		Debug.Log(str);
		NetRandom.Log(str);
	}

	public static void OnLobbyStart() {
		NetMsg.BlockLodaoutInfo = false;
		// Wraps to 0 on reaching int.MaxValue - 1, so the increment cannot overflow.
		LobbyID = (LobbyID + 1) % (int.MaxValue - 1);
		NoteOnReconnect = false;

		NetMsg.SendLoadoutStatus();

		// A client that joins outside Loadout is moved there, and loadout info stays blocked until
		// that load is handled.
		if(!Status.isServer) {
			FiniteSingleton<ChatController>.Instance.AddMessage("Connected!");
			if(Hub.wasSearching)
				AudioController.PlayOneShot("event:/UI/UI_JOIN_LOBBY");

			if(Singleton<GameInfoManager>.Instance.ActiveScene.name != "Loadout") {
				NetMsg.BlockLodaoutInfo = true;
				Singleton<GameInfoManager>.Instance.LoadScene("Loadout", false);
			}
		}
	}

	public static void OnLobbyArrival(int uid) {
		NetMsg.SendLoadoutStatus();

		if(Singleton<GameInfoManager>.Instance.ActiveScene.name == "MainMenu")
			Singleton<GameInfoManager>.Instance.LoadScene("Loadout", false);

		AudioController.PlayOneShot("event:/UI/UI_JOIN_LOBBY");
		FiniteSingleton<ChatController>.Instance.AddMessage(Link.getAlias(uid) + " joined the game.");
	}

	public static void OnLobbyDeparture(int uid) {
		FiniteSingleton<ChatController>.Instance.AddMessage(Link.getAlias(uid) + " left the game.");
		AudioController.PlayOneShot("event:/UI/UI_PLAYER_LEFT");

		// Cancel the operations by the player who left.
		if(Status.isServer && !Flow.isActive && Lobby.isLocked) {
			// Checks only the first four slots and compares each slot UID to the departing uid as
			// a long.
			for(int i = 0; i < 4; i++)
				if((long) Slot.getUID(i) == uid)
					NetMsg.MarkHiveSceneLoaded(i);
		}
	}

	/// <summary>
	/// Refuses when the lobby already has remote players. Loadout always accepts and switches to
	/// online mode if it is not already online. MainMenu accepts only after the intro and
	/// profile-select states; every other scene refuses.
	/// </summary>
	public static bool OnLobbyJoinRequested() {
		if(Lobby.isActive && Slot.countRemote() > 0)
			return false;

		Scene scene = Singleton<GameInfoManager>.Instance.ActiveScene;
		if(scene.name == "Loadout") {
			LoadoutSharedData lsd = (LoadoutSharedData) UnityEngine.Object.FindObjectOfType(typeof(LoadoutSharedData));
			if(lsd.gameObject.GetComponent<StateMachine>().CurrentStateName != "LoadoutOnline") {
				lsd.SetLobbyMode(LoadoutSharedData.LobbyMode.Online);
			}
			return true;
		} else if(Singleton<GameInfoManager>.Instance.ActiveScene.name == "MainMenu") {
			string state = (UnityEngine.Object.FindObjectOfType<MainMenuSelect>()).GetComponent<StateMachine>().CurrentStateName;
			return state != "MainMenuIntro" && state != "MainMenuProfileSelect";
		}

		return false;
	}

	public static void OnLobbyConnect(string url, int port, string name) {
		if(name != null)
			FiniteSingleton<ChatController>.Instance.AddMessage("Connecting to " + name + "...");
		else
			FiniteSingleton<ChatController>.Instance.AddMessage("Connecting...");
	}

	public static void OnLobbyMessage(string text, int slot, int uid) {
		FiniteSingleton<ChatController>.Instance.AddMessage(text, slot);
	}

	public static void OnLobbyPacket(draterex.Buffer buf, int size, int slot, int uid) {
		NetMsg.read(slot, buf, size);
	}

	/// <summary>
	/// Searching hides the error text. Outside a flow, the local profile is restored and a fresh
	/// lobby is hosted on a later frame.
	/// </summary>
	public static void OnLobbyError(string code, string url, int port) {
		if(!Hub.wasSearching)
			FiniteSingleton<ChatController>.Instance.AddMessage("Error: " + code);

		// UI should be 'pulled' back to current state.
		if(!Flow.isActive) {
			LoadoutOnline l = (LoadoutOnline) UnityEngine.Object.FindObjectOfType(typeof(LoadoutOnline));
			if(l != null) {
				Singleton<GameInfoManager>.Instance.ClearProfiles(l.LocalPlayerDescription);
				Singleton<GameInfoManager>.Instance.RevertToLocal(l.LocalPlayerDescription);
			}
			Instance.StartCoroutine(LobbyReset());
		}
	}
	
	private static IEnumerator LobbyReset() {
		// Needed because loadout actually checks for stuff later in Update, when the primary host's error might be still processed.
		yield return new WaitForEndOfFrame();

		// Hosts a new lobby before the loadout is switched back to online mode.
		MP.host(1);
		LoadoutSharedData ctl = (LoadoutSharedData) UnityEngine.Object.FindObjectOfType(typeof(LoadoutSharedData));
		if(ctl != null) {
			ctl.SetLobbyMode(LoadoutSharedData.LobbyMode.Online, true);
		}
	}

	/// <summary>
	/// Resyncs the loadout slots only when online and a LoadoutOnline object exists.
	/// </summary>
	public static void OnPlayerChange(int player) {
		if (Status.isOnline && UnityEngine.Object.FindObjectOfType(typeof(LoadoutOnline)) is LoadoutOnline) {
			(UnityEngine.Object.FindObjectOfType(typeof(LoadoutOnline)) as LoadoutOnline).SyncSlots(-1);
		}
	}

	public static void OnPlayerDeparture(int player) {
		// A failed removal is only logged, so the kick menu below still gets resynced.
		try {
			Singleton<GameInfoManager>.Instance.RemovePlayer(player, true);
		} catch(Exception e) {
			Debug.LogError(e.Message);
		}

		PauseUIController puic = (PauseUIController) GameObject.FindObjectOfType(typeof(PauseUIController));
		if(puic != null)
			puic.SyncKickMenu();
	}

	/// <summary>
	/// Restores non-net state: net input off, sync logging off and cleared, and Unity's frame rate
	/// set to 72.
	/// </summary>
	public void Cleanup() {
		NetPlayer.UseNet = false;
		NetRandom.LogEnabled = false;
		NetRandom.LogList.Clear();
		Application.targetFrameRate = 72;
	}

	public void OnPlayerReset() {
		Cleanup();
	}

	private void UpdateStatusUI() {
		LoadoutSceneOnlineUI ui = LoadoutSceneOnlineUI.Instance;
		if(ui != null) {
			for(int i = 0; i < ui.StatusUI.Length; i++) {
				LoadoutSceneOnlineUI.PlayerStatusUI psui = ui.StatusUI[i];
				ConnectionQualityUI cqui = psui.ContainerButton.GetComponentInChildren<ConnectionQualityUI>();
				cqui.SetQuality(NetPlayer.GetConnectionQuality(i));

				UnityEngine.UI.Text latencyText = psui.FilledSlot.LatencyField;
				latencyText.gameObject.SetActive(draterex.Slot.isRemote(i));
				// Shows half of Slot.getATT's value; 120 shows "60ms". A result of 0 or less shows
				// "No connection". The field is visible only for remote slots.
				int dtt = draterex.Slot.getATT(i) >> 1;
				latencyText.text = dtt <= 0 ? "No connection" : dtt + "ms";
			}
		}

		GameUIController g = GameUIController.Instance;
		if(g != null) {
			for(int i = 0; i < 4; i++) {
				if(Slot.isActive(i)) {
					PlayerUIController pui = g.playerUIComponents[i];
					int quality = NetPlayer.GetConnectionQuality(i);
					pui.UpdateConnectionQuality(quality);
					// Quality 3 while Hive is loaded posts the note once per flow, naming the
					// slot's alias.
					if(quality == 3 && !NotedOnLag && HiveLoaded) {
						NotedOnLag = true;
						FiniteSingleton<ChatController>.Instance.AddMessage(string.Format("Poor connection to {0}, slowing down to compensate.", Slot.getAlias(i)));
					}
				}
			}
		}
	}

	private static void RealignSlots() {
	}

	public override void Update() {
		base.Update();

		// A clumsy way of detecting multiplayer mode. Timed net games are turned off after the game has ended.
		if(!Flow.isActive && NetPlayer.UseNet)
			NetPlayer.UseNet = false;

		if(Lobby.isActive && Status.isServer)
			RealignSlots();

		if(Flow.isActive) {
			GameInfoManager gim = Singleton<GameInfoManager>.Instance;
			// During a flow, removes the player description of each of the first four slots that
			// is no longer active.
			for(int i = 0; i < 4; i++) {
				if(!Slot.isActive(i)) {
					PlayerDescription d = gim.GetPlayerDescriptionByPlayerNumber(i);
					if(d != null)
						gim.RemovePlayer(i, true);
				}
			}
		}

		if(MP.hasSteam && Lobby.isActive) {
			bool prevOnline = SteamOnline;
			SteamOnline = SteamUser.BLoggedOn();
			// Steam login changes are announced only outside a flow: a loss always, and a regain
			// only when NoteOnReconnect allows it.
			if(prevOnline != SteamOnline && !Flow.isActive) {
				ChatController cf = FiniteSingleton<ChatController>.Instance;
				if(cf != null) {
					string msg = null;
					if(prevOnline) {
						msg = "Lost connection to Steam.";
					} else {
						if(NoteOnReconnect) {
							msg = "Connection regained.";
							if(Status.isServer)
								msg += " You may have to re-create the lobby for it to be visible.";
						}
					}
					if(msg != null)
						cf.AddMessage(msg);
				}
			}

			NoteOnReconnect = true;
		}

		UpdateStatusUI();
	}

	private static void LogInit() {
		LogStyleBack.normal.background = Texture2D.whiteTexture;
		LogStyleText.normal.textColor = new Color(1, 1, 1, 1);
	}

	/// <summary>
	/// Each message gets a dark 70%-alpha box, drawn 2 px up and left of the text and sized to the
	/// text plus padding. Rows stack downward by box height, and the GUI background colour is
	/// restored afterwards.
	/// </summary>
	private static void LogRender() {
		Color backup = GUI.backgroundColor;
		GUI.backgroundColor = new UnityEngine.Color(0, 0, 0, 0.7f);
		Rect msgsize = new Rect(2, 2, 40f, 20f);

		foreach(string msg in LogMessages) {
			LogContent.text = msg;
			Vector2 s = LogStyleText.CalcSize(LogContent);
			msgsize.width = s.x + 4;
			msgsize.height = s.y + 3;
			msgsize.x -= 2;
			msgsize.y -= 2;
			GUI.Label(msgsize, string.Empty, LogStyleBack);

			msgsize.x += 2;
			msgsize.y += 2;
			GUI.Label(msgsize, LogContent, LogStyleText);

			msgsize.y += msgsize.height;
		}

		GUI.backgroundColor = backup;

		// Clearing only on Repaint keeps the list the same for the layout pass and the repaint
		// pass of one frame.
		if(Event.current.type == EventType.Repaint)
			LogMessages.Clear();
	}

	public void OnGUI() {
	}
}
