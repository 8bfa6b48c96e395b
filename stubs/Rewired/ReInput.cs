// Stand-in for Rewired, not the library.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        /// <summary>
        /// There are always five players, with ids 0 to 4 and names Player0 to Player4, unlike
        /// Rewired, where the Input Manager's setup defines the players and a System player also
        /// exists.
        /// </summary>
        public const int PlayerCount = 5;

        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerPreDisconnectEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

        public static readonly PlayerHelper players = new PlayerHelper();
        public static readonly ControllerHelper controllers = new ControllerHelper();

        static ReInput()
        {
            EngineHost.PreUpdate += () => { foreach (Player p in players.Players) p.BeginFrame(); };
            EngineHost.Resetting += Reset;
        }

        // As after a restart: no joysticks, no listeners, players without states or controllers.
        static void Reset()
        {
            ControllerConnectedEvent = ControllerPreDisconnectEvent = ControllerDisconnectedEvent = null;
            controllers.Clear();
            foreach (Player p in players.Players) p.Clear();
        }

        public class PlayerHelper
        {
            readonly List<Player> list = new List<Player>();
            internal PlayerHelper() { for (int i = 0; i < PlayerCount; i++) list.Add(new Player(i)); }
            public IList<Player> Players { get { return list.AsReadOnly(); } }
            public int playerCount { get { return list.Count; } }
            public Player GetPlayer(int playerId) { return playerId >= 0 && playerId < list.Count ? list[playerId] : null; }
            public Player GetPlayer(string name) { return list.Find(p => p.name == name); }
        }

        public class ControllerHelper
        {
            readonly List<Joystick> joysticks = new List<Joystick>();
            int nextJoystickId;
            public Keyboard Keyboard { get; private set; }
            public Mouse Mouse { get; private set; }
            internal ControllerHelper() { Keyboard = new Keyboard(); Mouse = new Mouse(); }
            public IList<Joystick> Joysticks { get { return joysticks.AsReadOnly(); } }
            public int joystickCount { get { return joysticks.Count; } }
            public Joystick GetJoystick(int joystickId) { return joysticks.Find(j => j.id == joystickId); }

            internal Joystick Add(string name, Guid guid, bool vibration)
            {
                var j = new Joystick(nextJoystickId++, name, guid, vibration);
                joysticks.Add(j);
                return j;
            }

            internal void Remove(Joystick j) { joysticks.Remove(j); }
            internal void Clear() { foreach (Joystick j in joysticks) j.isConnected = false; joysticks.Clear(); nextJoystickId = 0; }
        }

        /// <summary>
        /// Test-facing: a joystick exists only once it is connected here, unlike Rewired, which
        /// detects hardware; ids count up from 0 until Reset.
        /// </summary>
        public static Joystick ConnectJoystick(string name, Guid hardwareTypeGuid, bool supportsVibration = true, Player assignTo = null)
        {
            Joystick j = controllers.Add(name, hardwareTypeGuid, supportsVibration);
            if (assignTo != null) assignTo.controllers.AddController(j, true);
            if (ControllerConnectedEvent != null) ControllerConnectedEvent(new ControllerStatusChangedEventArgs(j));
            return j;
        }

        public static void DisconnectJoystick(Joystick j)
        {
            if (j == null || !j.isConnected) return;
            var args = new ControllerStatusChangedEventArgs(j);
            if (ControllerPreDisconnectEvent != null) ControllerPreDisconnectEvent(args);
            j.isConnected = false;
            j.StopVibration();
            controllers.Remove(j);
            foreach (Player p in players.Players) p.controllers.RemoveController(j);
            if (ControllerDisconnectedEvent != null) ControllerDisconnectedEvent(args);
        }
    }
}
