// Stand-in for UnityEngine.Input, not the engine. The host feeds state before a frame (SetKey, SetButton, SetAxis,
// SetMouseButton, mousePosition, mouseScrollDelta, inputString); Down/Up are derived per frame from the previous frame's state.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<string> s_held = new HashSet<string>(), s_frame = new HashSet<string>(), s_last = new HashSet<string>();
        static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
        static string s_inputString = "";
        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
        public static string inputString { get { return s_inputString; } set { s_inputString = value ?? ""; } }
        /// <summary>
        /// mousePresent, touchSupported and touchCount are fixed at true, false and 0 whatever the
        /// device, unlike Unity, which reports the actual hardware.
        /// </summary>
        public static bool mousePresent { get { return true; } }
        public static bool touchSupported { get { return false; } }
        public static int touchCount { get { return 0; } }

        static string K(KeyCode k) { return "k:" + (int)k; }
        static string B(string b) { return "b:" + b; }
        static string M(int m) { return "m:" + m; }

        // Host-facing setters.
        public static void SetKey(KeyCode key, bool down) { Set(K(key), down); }
        public static void SetButton(string buttonName, bool down) { Set(B(buttonName), down); }
        public static void SetMouseButton(int button, bool down) { Set(M(button), down); }
        public static void SetAxis(string axisName, float value) { s_axes[axisName] = value; }
        public static void ReleaseAll() { s_held.Clear(); s_axes.Clear(); }
        static void Set(string id, bool down) { if (down) s_held.Add(id); else s_held.Remove(id); }

        internal static void BeginFrame() { s_last.Clear(); s_last.UnionWith(s_frame); s_frame.Clear(); s_frame.UnionWith(s_held); }
        internal static void EndFrame() { s_inputString = ""; mouseScrollDelta = Vector2.zero; }
        internal static void Reset() { s_held.Clear(); s_frame.Clear(); s_last.Clear(); s_axes.Clear(); s_inputString = ""; mousePosition = Vector3.zero; mouseScrollDelta = Vector2.zero; }

        static bool Held(string id) { return s_frame.Contains(id); }
        static bool Down(string id) { return s_frame.Contains(id) && !s_last.Contains(id); }
        static bool Up(string id) { return !s_frame.Contains(id) && s_last.Contains(id); }

        static readonly Dictionary<string, KeyCode> s_names = new Dictionary<string, KeyCode>
        {
            { "left ctrl", KeyCode.LeftControl }, { "right ctrl", KeyCode.RightControl }, { "enter", KeyCode.KeypadEnter },
            { "[enter]", KeyCode.KeypadEnter }, { "-", KeyCode.Minus }, { "=", KeyCode.Equals }, { "left cmd", KeyCode.LeftCommand },
        };
        static KeyCode Parse(string name)
        {
            var n = name.ToLowerInvariant();
            if (s_names.TryGetValue(n, out var k)) return k;
            if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') return KeyCode.Alpha0 + (n[0] - '0');
            if (n.StartsWith("[") && n.Length == 3 && char.IsDigit(n[1])) return KeyCode.Keypad0 + (n[1] - '0');
            if (Enum.TryParse(n.Replace(" ", ""), true, out KeyCode r)) return r;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        public static bool GetKey(KeyCode key) { return Held(K(key)); }
        public static bool GetKeyDown(KeyCode key) { return Down(K(key)); }
        public static bool GetKeyUp(KeyCode key) { return Up(K(key)); }
        public static bool GetKey(string name) { return GetKey(Parse(name)); }
        public static bool GetKeyDown(string name) { return GetKeyDown(Parse(name)); }
        public static bool GetKeyUp(string name) { return GetKeyUp(Parse(name)); }
        /// <summary>
        /// A button name the host never set just reads as not held. Unity throws an
        /// ArgumentException for a button that is not set up in the input manager.
        /// </summary>
        public static bool GetButton(string buttonName) { return Held(B(buttonName)); }
        public static bool GetButtonDown(string buttonName) { return Down(B(buttonName)); }
        public static bool GetButtonUp(string buttonName) { return Up(B(buttonName)); }
        public static bool GetMouseButton(int button) { return Held(M(button)); }
        public static bool GetMouseButtonDown(int button) { return Down(M(button)); }
        public static bool GetMouseButtonUp(int button) { return Up(M(button)); }
        /// <summary>
        /// An axis the host never set gives 0 here, apart from the scroll wheel fallback. Unity
        /// throws an ArgumentException for an axis that is not set up in the input manager.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            if (s_axes.TryGetValue(axisName, out var v)) return v;
            return axisName == "Mouse ScrollWheel" ? mouseScrollDelta.y * 0.1f : 0f;
        }
        // Axes are not smoothed here, so the raw value is the one the host set (analog for pad axes).
        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }
        public static bool anyKey { get { return s_frame.Count > 0; } }
        public static bool anyKeyDown { get { return s_frame.Any(id => !s_last.Contains(id)); } }
        /// <summary>
        /// This is always empty here. Unity lists the connected joysticks.
        /// </summary>
        public static string[] GetJoystickNames() { return new string[0]; }
        public static void ResetInputAxes() { s_frame.Clear(); s_last.Clear(); s_axes.Clear(); }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32, Exclaim = 33, DoubleQuote = 34,
        Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44,
        Minus = 45, Period = 46, Slash = 47, Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64, LeftBracket = 91, Backslash = 92,
        RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9, KeypadPeriod = 266,
        KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15, Numlock = 300, CapsLock = 301, ScrollLock = 302,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308, RightCommand = 309,
        RightApple = 309, LeftCommand = 310, LeftApple = 310, LeftWindows = 311, RightWindows = 312, AltGr = 313, Help = 315, Print = 316,
        SysReq = 317, Break = 318, Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5, JoystickButton6,
        JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13,
        JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17, JoystickButton18, JoystickButton19,
        Joystick1Button0 = 350, Joystick1Button1, Joystick1Button2, Joystick1Button3, Joystick1Button4, Joystick1Button5,
        Joystick1Button6, Joystick1Button7, Joystick1Button8, Joystick1Button9, Joystick1Button10, Joystick1Button11,
        Joystick1Button12, Joystick1Button13, Joystick1Button14, Joystick1Button15, Joystick1Button16, Joystick1Button17,
        Joystick1Button18, Joystick1Button19,
        Joystick2Button0 = 370, Joystick2Button1, Joystick2Button2, Joystick2Button3, Joystick2Button4, Joystick2Button5,
        Joystick2Button6, Joystick2Button7, Joystick2Button8, Joystick2Button9, Joystick2Button10, Joystick2Button11,
        Joystick2Button12, Joystick2Button13, Joystick2Button14, Joystick2Button15, Joystick2Button16, Joystick2Button17,
        Joystick2Button18, Joystick2Button19,
    }
}
