// Stand-in for Rewired, not the library.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public class Player
    {
        // Host-set values become the action states at the start of the next frame (EngineHost.PreUpdate),
        // so Down/Up last one frame, as with polled hardware.
        class ActionState { public float next, value, prev, since; }

        readonly Dictionary<string, ActionState> actions = new Dictionary<string, ActionState>();

        public int id { get; private set; }
        public string name { get; private set; }
        public ControllerHelper controllers { get; private set; }

        internal Player(int aId)
        {
            id = aId;
            name = "Player" + aId;
            controllers = new ControllerHelper(this);
        }

        public void SetButton(string actionName, bool state) { SetAxis(actionName, state ? 1f : 0f); }

        /// <summary>
        /// Test-facing, with no counterpart on Rewired's Player: input comes only from these calls,
        /// not from the player's controllers, and reaches the Get methods only after the next
        /// BeginFrame.
        /// </summary>
        public void SetAxis(string actionName, float value)
        {
            ActionState s;
            if (!actions.TryGetValue(actionName, out s)) actions[actionName] = s = new ActionState();
            s.next = value;
        }

        internal void BeginFrame()
        {
            foreach (ActionState s in actions.Values) {
                s.prev = s.value;
                s.value = s.next;
                if (s.value != 0f && s.prev == 0f) s.since = Time.time;
            }
        }

        internal void Clear() { actions.Clear(); controllers.ClearAllControllers(); controllers.maps.Clear(); }

        ActionState Read(string actionName) { ActionState s; return actionName != null && actions.TryGetValue(actionName, out s) ? s : null; }
        static bool Down(ActionState s) { return s != null && s.value != 0f && s.prev == 0f; }
        static bool Up(ActionState s) { return s != null && s.value == 0f && s.prev != 0f; }
        static float Held(ActionState s) { return s != null && s.value != 0f ? Time.time - s.since : 0f; }

        public bool GetButton(string actionName) { ActionState s = Read(actionName); return s != null && s.value != 0f; }
        public bool GetButtonDown(string actionName) { return Down(Read(actionName)); }
        public bool GetButtonUp(string actionName) { return Up(Read(actionName)); }
        public float GetButtonTimePressed(string actionName) { return Held(Read(actionName)); }
        public float GetAxis(string actionName) { ActionState s = Read(actionName); return s != null ? s.value : 0f; }
        public float GetAxisTimeActive(string actionName) { return Held(Read(actionName)); }

        public bool GetAnyButtonDown() { foreach (ActionState s in actions.Values) if (Down(s)) return true; return false; }
        public bool GetAnyButtonUp() { foreach (ActionState s in actions.Values) if (Up(s)) return true; return false; }

        public class ControllerHelper
        {
            readonly Player player;
            readonly List<Controller> list = new List<Controller>();
            readonly List<Joystick> joysticks = new List<Joystick>();
            public MapHelper maps { get; private set; }

            internal ControllerHelper(Player aPlayer) { player = aPlayer; maps = new MapHelper(this); }

            public bool hasKeyboard { get { return list.Exists(c => c.type == ControllerType.Keyboard); } }
            public bool hasMouse { get { return list.Exists(c => c.type == ControllerType.Mouse); } }
            public int joystickCount { get { return joysticks.Count; } }
            public IList<Joystick> Joysticks { get { return joysticks.AsReadOnly(); } }
            public IEnumerable<Controller> Controllers { get { return list.ToArray(); } }
            public bool ContainsController(Controller c) { return list.Contains(c); }

            public void AddController(Controller c, bool removeFromOtherPlayers)
            {
                if (c == null || list.Contains(c)) return;
                if (removeFromOtherPlayers)
                    foreach (Player p in ReInput.players.Players)
                        if (p != player) p.controllers.RemoveController(c);
                list.Add(c);
                if (c is Joystick) joysticks.Add((Joystick)c);
            }

            public void RemoveController(Controller c)
            {
                list.Remove(c);
                if (c is Joystick) joysticks.Remove((Joystick)c);
            }

            public void ClearAllControllers() { list.Clear(); joysticks.Clear(); }
        }

        public class MapHelper
        {
            readonly ControllerHelper owner;
            readonly List<ControllerMap> maps = new List<ControllerMap>();
            internal MapHelper(ControllerHelper aOwner) { owner = aOwner; }
            internal void Clear() { maps.Clear(); }

            public ControllerMap AddMap(Controller controller, string categoryName, bool enabled)
            {
                var m = new ControllerMap(controller, categoryName, enabled);
                maps.Add(m);
                return m;
            }

            public IEnumerable<ControllerMap> GetAllMaps()
            {
                foreach (ControllerMap m in maps)
                    if (m.controller == null || owner.ContainsController(m.controller)) yield return m;
            }

            public void SetMapsEnabled(bool state, string categoryName)
            {
                foreach (ControllerMap m in maps)
                    if (m.categoryName == categoryName) m.enabled = state;
            }

            public ActionElementMap GetFirstElementMapWithAction(string actionName, bool skipDisabledMaps)
            {
                foreach (ControllerMap m in GetAllMaps()) {
                    if (skipDisabledMaps && !m.enabled) continue;
                    foreach (ActionElementMap e in m.AllMaps)
                        if (e.actionName == actionName) return e;
                }
                return null;
            }
        }
    }
}
