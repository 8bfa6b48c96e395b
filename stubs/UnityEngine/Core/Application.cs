// Stand-in for UnityEngine's Application, Debug, Gizmos (no-op), PlayerPrefs, Screen, Cursor and QualitySettings, not the engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, PS4 = 25, XboxOne = 27, Switch = 32 }
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }
    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }
    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish,
        French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish,
        Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese,
        ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;

        static string s_dataPath, s_persistent;
        public static string dataPath { get { return s_dataPath ?? Path.Combine(Directory.GetCurrentDirectory(), "Assets").Replace('\\', '/'); } set { s_dataPath = value; } }
        /// <summary>
        /// Unity places this in a per-platform user folder named from companyName and productName;
        /// the stub uses a folder under the system temp path named only by productName, and creates
        /// it on every read unless a value was set.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                if (s_persistent != null) return s_persistent;
                var p = Path.Combine(Path.GetTempPath(), "unity-standin", productName);
                Directory.CreateDirectory(p);
                return p.Replace('\\', '/');
            }
            set { s_persistent = value; }
        }
        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }
        public static string temporaryCachePath { get { return Path.GetTempPath().TrimEnd('/', '\\'); } }
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static bool isFocused { get { return true; } }
        /// <summary>
        /// Fixed to the Linux player whatever the machine, just as isEditor is always false and
        /// unityVersion never changes.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        /// <summary>
        /// Unity makes version, productName and companyName read-only, taken from the player
        /// settings; here they are plain fields a test can set.
        /// </summary>
        public static string version = "1.0";
        public static string unityVersion { get { return "2017.4.0f1"; } }
        public static string productName = "Game";
        public static string companyName = "Company";
        public static int targetFrameRate = -1;
        public static bool runInBackground;
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static ThreadPriority backgroundLoadingPriority = ThreadPriority.Normal;
        public static readonly List<string> OpenedURLs = new List<string>();
        public static readonly List<string> Screenshots = new List<string>();

        /// <summary>
        /// Unity closes the player; here only EngineHost.QuitRequested is raised and the caller
        /// keeps running.
        /// </summary>
        public static void Quit() { EngineHost.QuitRequested = true; }
        /// <summary>
        /// Nothing is opened or written: the URL or screenshot filename is only recorded in
        /// OpenedURLs or Screenshots.
        /// </summary>
        public static void OpenURL(string url) { OpenedURLs.Add(url); }
        public static void CaptureScreenshot(string filename) { Screenshots.Add(filename); }
        internal static void Reset()
        {
            targetFrameRate = -1; OpenedURLs.Clear(); Screenshots.Clear();
            Screen.Reset(); Cursor.visible = true; Cursor.lockState = CursorLockMode.None;
        }
        internal static void Raise(string condition, string stack, LogType type)
        {
            logMessageReceived?.Invoke(condition, stack, type);
            logMessageReceivedThreaded?.Invoke(condition, stack, type);
        }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get { return true; } }
        public static bool developerConsoleVisible { get; set; }
        static void Write(LogType type, object message)
        {
            string s = message == null ? "Null" : message.ToString();
            if (type == LogType.Log) Console.WriteLine(s);
            else Console.Error.WriteLine((type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : "Error: ") + s);
            Application.Raise(s, type == LogType.Log ? "" : Environment.StackTrace, type);
        }
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogException(Exception exception) { LogException(exception, null); }
        public static void LogException(Exception exception, Object context)
        {
            Console.Error.WriteLine(exception);
            Application.Raise(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
        }
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f, bool depthTest = true) { }
        public static void Break() { }
    }

    /// <summary>
    /// Unity keeps prefs on disk between runs; these live in memory only, so Save does nothing and
    /// every value is lost when the process ends.
    /// </summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();
        static T Get<T>(string key, T def) { return s_values.TryGetValue(key, out var v) && v is T t ? t : def; }
        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { s_values[key] = value; }
        public static void SetFloat(string key, float value) { s_values[key] = value; }
        public static void SetString(string key, string value) { s_values[key] = value; }
        public static bool HasKey(string key) { return s_values.ContainsKey(key); }
        public static void DeleteKey(string key) { s_values.Remove(key); }
        public static void DeleteAll() { s_values.Clear(); }
        public static void Save() { }
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static float dpi { get; set; } = 96f;
        public static bool fullScreen { get; set; } = true;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        public static Resolution[] resolutions = DefaultResolutions();
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
        static Resolution[] DefaultResolutions()
        {
            return new[] { (1280, 720), (1366, 768), (1600, 900), (1920, 1080) }.Select(r => new Resolution { width = r.Item1, height = r.Item2, refreshRate = 60 }).ToArray();
        }
        /// <summary>
        /// Unity applies a new resolution at the end of the frame; here width, height and
        /// fullScreen change at once, and preferredRefreshRate is ignored.
        /// </summary>
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
        public static void SetResolution(int w, int h, bool full, int preferredRefreshRate) { SetResolution(w, h, full); }
        public static void SetResolution(int w, int h, FullScreenMode mode) { SetResolution(w, h, mode != FullScreenMode.Windowed); fullScreenMode = mode; }
        internal static void Reset() { width = 1920; height = 1080; fullScreen = true; resolutions = DefaultResolutions(); }
    }

    public static class Cursor
    {
        public static bool visible = true;
        public static CursorLockMode lockState = CursorLockMode.None;
    }

    public static class QualitySettings
    {
        public static int vSyncCount = 1;
        public static string[] names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        static int s_level = 5;
        public static int GetQualityLevel() { return s_level; }
        public static void SetQualityLevel(int index) { s_level = index; }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_level = index; }
    }
}

namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling = true) { }
    }
}
