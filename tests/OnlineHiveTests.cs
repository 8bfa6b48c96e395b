using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using draterex;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Two machines through the online Loadout into the Hive's lockstep play. Each machine is this
/// assembly in its own load context (its own engine and statics), as in NetTests; the lobby runs
/// them a frame at a time in turn, the lockstep play each on its own thread, one of them lagging.
/// </summary>
public class OnlineHiveTests : EngineTest
{
    public static class Peer
    {
        /// <summary>Per lockstep frame: each player's position and the hash of the game state.</summary>
        public static Dictionary<int, string> Frames = new Dictionary<int, string>();
        static StateMachine level;
        static readonly List<string> log = new List<string>();

        class Probe : MonoBehaviour
        {
            void LateUpdate()
            {
                if (Flow.isActive && MP.currentFrame > 0)
                    Frames[MP.currentFrame - 1] = string.Join(" ", Singleton<GameInfoManager>.Instance.AllPlayerDescriptions.OrderBy(p => p.playerNumber)
                        .Select(p => p.Player == null ? "-" : p.Player.transform.position.x.ToString("R") + "," + p.Player.transform.position.y.ToString("R"))) + " " + Flow.currentSeed.ToString("x8");
            }
        }

        /// <summary>Boots as LoadoutTests' peer does; the Hive's objects are built, hidden, as the scene loads.</summary>
        public static void Start(string alias, string saveDir, string dataPath)
        {
            LoadoutTests.Peer.Start(alias, saveDir, dataPath);
            Frames.Clear();
            Application.logMessageReceived += (text, stack, type) => log.Add(text);
            GameInfoManager info = Singleton<GameInfoManager>.Instance;
            LevelTests.CameraParts(((Camera)Get(info, "mainCamera")).gameObject).tag = "MainCamera";
            SaveLoadUtilities.SaveProfile(LevelTests.Equip(info.GetPlayerDescriptionByPlayerNumber(0).Profile));
            UnityEngine.Object.FindObjectOfType<NetControllerImpl>().gameObject.AddComponent<Probe>();
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                if (scene.name != "Hive") return;
                GameObject objects = Singleton<GameInfoManager>.Instance.FindSceneContainer("Hive").ObjectsContainer;
                objects.SetActive(false);
                level = LevelTests.BuildHive(objects.transform);
                GameObject player = (GameObject)Get(level.GetComponent<InitLevelSharedData>(), "playerPrefab");
                Phys2dSharedData phys = player.GetComponent<Phys2dSharedData>();
                phys.layerMask = LayerMask.GetMask("Ground");
                phys.initialHorizontalSpeed = 4;
                phys.maxHorizontalSpeed = 8;
                State paused = player.GetComponent<PlayerPausedGame>(), move = player.AddComponent<InputPhys2dMovement>(), fall = Set(player.AddComponent<InputPhys2dFalling>(), "fallSpeed", 20f);
                Transitions(paused, "TellToFall", "InputPhys2dFalling");
                Transitions(move, "TellToFall", "InputPhys2dFalling");
                Transitions(fall, "HitFloor", "InputPhys2dMovement");
                StateList(player.GetComponent<StateMachine>(), paused, paused, move, fall);
                PulseRifle gun = ((WeaponTypeHashTable)Get(Get(level.GetComponent<InitLevelSharedData>(), "weaponSupplier"), "allPatterns")).valueList[0].GetComponent<PulseRifle>();
                Set(Set(Set(gun, "fireRate", 0.1f), "force", 600f), "explodeModulo", 1000);
                gun.doesOverheat = true;
                gun.overheatRate = 600;
            };
        }

        /// <summary>Goes to the Loadout, hosts on port and opens the online lobby.</summary>
        public static void Host(int port)
        {
            Singleton<GameInfoManager>.Instance.LoadScene("Loadout", false);
            Assert.True(EngineHost.RunUntil(() => LoadoutTests.Peer.Station() != null, 600));
            draterex.steam.Steam.setActive(false); // LAN mode: the host is joined by its address
            Assert.True(MP.host(port));
            LoadoutTests.Press("mOption", 0);
        }

        public static string Station() { return LoadoutTests.Peer.Station(); }
        public static bool Join(int port) { return LoadoutTests.Peer.Join(port); }
        public static void Run(int frames) { LoadoutTests.Peer.Run(frames); }
        public static void Ready() { LoadoutTests.Peer.Ready(); }
        public static void Shutdown() { LoadoutTests.Peer.Shutdown(); }
        public static int Frame() { return Flow.isActive ? MP.currentFrame : -1; }
        public static string Level() { return level == null ? null : level.CurrentStateName; }
        public static string Played(int frame) { string s; return Frames.TryGetValue(frame, out s) ? s : null; }
        public static string Log() { return string.Join("\n", log); }
        public static int Shots() { return Singleton<GameInfoManager>.Instance.AllPlayerDescriptions.Sum(p => (int)Get(p.PlayerSharedData.WeaponManager.CurrentWeapon, "shotsFired")); }

        /// <summary>
        /// Lockstep play up to frame end, sleeping lagMs after each engine frame: the pod opens at
        /// frame release (its clip's event), the local player walks right from walk on and fires from fire on.
        /// </summary>
        public static void Play(int end, int lagMs, int release, int walk, int fire, float direction)
        {
            Rewired.Player input = Rewired.ReInput.players.GetPlayer(0);
            while (MP.currentFrame < end)
            {
                if (MP.currentFrame == release)
                    HiveManager.Instance.LevelSharedData.startPoint.GetComponentInChildren<EnterDoor>().ReleasePlayers();
                input.SetAxis("Move Horizontal", MP.currentFrame >= walk ? direction : 0f);
                input.SetButton("Fire", MP.currentFrame >= fire);
                EngineHost.RunFrame();
                Thread.Sleep(lagMs);
            }
        }
    }

    Type remote;
    object Call(string name, params object[] args) { return remote.GetMethod(name).Invoke(null, args); }

    [Fact]
    public void TwoMachinesPlayTheHiveInLockstepWhileOneLags()
    {
        remote = new LoadoutTests.PeerContext().LoadFromAssemblyPath(typeof(OnlineHiveTests).Assembly.Location).GetType(typeof(Peer).FullName);
        int port;
        using (Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
        {
            s.Bind(new IPEndPoint(IPAddress.Loopback, 0));
            port = ((IPEndPoint)s.LocalEndPoint).Port;
        }
        try
        {
            Peer.Start("Alice", Path.Combine(SaveDir, "Alice"), Application.dataPath);
            Call("Start", "Bob", Path.Combine(SaveDir, "Bob"), Application.dataPath);
            Peer.Host(port);
            Assert.True(Status.isServer && draterex.Lobby.isActive);
            Assert.True((bool)Call("Join", port));
            Assert.True(LoadoutTests.RunBoth(remote, () => (string)Call("Station") == "LoadoutJumperSelect" && Slot.countActive() == 2, 600));
            LoadoutTests.Peer.Ready();
            Call("Ready");
            Assert.True(LoadoutTests.RunBoth(remote, () => Peer.Level() == "IdleLevel" && (string)Call("Level") == "IdleLevel", 1200));

            // Each machine on its own thread, the joiner lagging 15 ms a frame: the host walks
            // right, the joiner left, and both fire from frame 80 on.
            Exception failed = null;
            Thread joiner = new Thread(() => { try { Call("Play", 240, 15, 10, 40, 80, -1f); } catch (Exception e) { failed = e; } });
            joiner.Start();
            Peer.Play(240, 0, 10, 40, 80, 1f);
            Assert.True(joiner.Join(TimeSpan.FromSeconds(120)), "the joiner froze");
            Assert.Null(failed);
            Assert.Equal(240, Peer.Frames.Count);
            for (int f = 0; f < 240; f++)
                Assert.Equal(Peer.Played(f), (string)Call("Played", f));
            Assert.NotEqual(Peer.Played(30), Peer.Played(239));
            Assert.True(Peer.Shots() > 2);
            Assert.Equal(Peer.Shots(), (int)Call("Shots"));
            Assert.DoesNotContain("Desync", Peer.Log());
            Assert.DoesNotContain("Desync", (string)Call("Log"));
        }
        finally { Call("Shutdown"); MP.reset(); }
    }
}
