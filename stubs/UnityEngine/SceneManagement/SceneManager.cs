// Stand-in for UnityEngine.SceneManagement, not the engine. Scenes hold the objects created while they are active
// (or inside a sceneLoaded handler for that scene); no scene content is ever written. Host: SceneManager.BuildScenes maps build indices.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }
    public enum UnloadSceneOptions { None = 0, UnloadAllEmbeddedSceneObjects = 1 }

    internal sealed class SceneData
    {
        internal static int s_next;
        internal readonly int handle = ++s_next;
        internal string name;
        internal int buildIndex = -1;
        internal bool loaded;
    }

    public struct Scene
    {
        internal readonly SceneData m_data;
        internal Scene(SceneData d) { m_data = d; }
        public string name { get { return m_data?.name; } }
        public string path { get { return m_data == null ? "" : "Assets/Scenes/" + m_data.name + ".unity"; } }
        public int buildIndex { get { return m_data?.buildIndex ?? -1; } }
        public bool isLoaded { get { return m_data != null && m_data.loaded; } }
        public int handle { get { return m_data?.handle ?? 0; } }
        public int rootCount { get { return GetRootGameObjects().Length; } }
        public bool IsValid() { return m_data != null; }
        public GameObject[] GetRootGameObjects()
        {
            var d = m_data;
            return Engine.LiveObjects().Where(g => g.transform.parent == null && g.m_scene == d).ToArray();
        }
        public static bool operator ==(Scene a, Scene b) { return a.m_data == b.m_data; }
        public static bool operator !=(Scene a, Scene b) { return a.m_data != b.m_data; }
        public override bool Equals(object o) { return o is Scene s && s == this; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        public static string[] BuildScenes = new string[0];
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        static readonly List<SceneData> s_scenes = new List<SceneData>();
        static SceneData s_active, s_creating, s_dontDestroy;
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op, int frame)> s_pending = new List<(string, LoadSceneMode, AsyncOperation, int)>();

        static SceneManager() { Reset(); }
        internal static void Reset()
        {
            s_scenes.Clear(); s_pending.Clear(); s_creating = null;
            s_active = NewScene("Main");
            s_dontDestroy = new SceneData { name = "DontDestroyOnLoad", loaded = true };
        }
        static SceneData NewScene(string name)
        {
            var d = new SceneData { name = name, loaded = true, buildIndex = Array.IndexOf(BuildScenes, name) };
            s_scenes.Add(d);
            return d;
        }
        internal static SceneData CreationScene { get { return s_creating ?? s_active; } }
        internal static SceneData DontDestroyScene { get { return s_dontDestroy; } }

        public static int sceneCount { get { return s_scenes.Count; } }
        public static int sceneCountInBuildSettings { get { return BuildScenes.Length; } }
        public static Scene GetActiveScene() { return new Scene(s_active); }
        public static bool SetActiveScene(Scene scene)
        {
            if (scene.m_data == null || !s_scenes.Contains(scene.m_data)) { Debug.LogError("SetActiveScene failed: scene is not loaded"); return false; }
            var old = s_active; s_active = scene.m_data;
            activeSceneChanged?.Invoke(new Scene(old), scene);
            return true;
        }
        public static Scene GetSceneAt(int index) { return new Scene(s_scenes[index]); }
        public static Scene GetSceneByName(string name) { return new Scene(s_scenes.FirstOrDefault(s => s.name == name)); }
        public static Scene GetSceneByBuildIndex(int index) { return new Scene(s_scenes.FirstOrDefault(s => s.buildIndex == index)); }

        static string NameOf(int index)
        {
            if (index < 0 || index >= BuildScenes.Length) throw new ArgumentException("Scene with build index " + index + " is not in the build settings");
            return BuildScenes[index];
        }
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        /// <summary>
        /// Any name is accepted here, and a scene not in BuildScenes is still created with
        /// buildIndex -1, unlike Unity, which logs an error and loads nothing.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) { s_pending.Add((sceneName, mode, null, -1)); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { LoadScene(NameOf(sceneBuildIndex), mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            s_pending.Add((sceneName, mode, op, Time.frameCount));
            return op;
        }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { return LoadSceneAsync(NameOf(sceneBuildIndex), mode); }

        // Runs at the start of each frame: plain loads requested last frame, async loads started on an earlier frame.
        internal static void ProcessPending()
        {
            foreach (var p in s_pending.ToArray())
            {
                if (p.op != null && (p.frame >= Time.frameCount || !p.op.allowSceneActivation)) { if (p.op != null) p.op.progress = 0.9f; continue; }
                s_pending.Remove(p);
                DoLoad(p.name, p.mode);
                p.op?.Complete();
            }
        }

        static void DoLoad(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var s in s_scenes.ToArray()) Unload(s);
                Time.s_levelLoadTime = Time.s_time;
            }
            var d = NewScene(name);
            if (mode == LoadSceneMode.Single || s_active == null) s_active = d;
            var prev = s_creating; s_creating = d;
            try { sceneLoaded?.Invoke(new Scene(d), mode); } finally { s_creating = prev; }
        }

        static void Unload(SceneData d)
        {
            foreach (var go in new Scene(d).GetRootGameObjects()) Engine.DestroyNow(go);
            d.loaded = false;
            s_scenes.Remove(d);
            if (s_active == d) s_active = s_scenes.FirstOrDefault();
            sceneUnloaded?.Invoke(new Scene(d));
        }

        static SceneData Find(string name) { return s_scenes.FirstOrDefault(s => s.name == name); }
        public static bool UnloadScene(string sceneName) { var d = Find(sceneName); if (d == null) return false; Unload(d); return true; }
        public static bool UnloadScene(int sceneBuildIndex) { return UnloadScene(NameOf(sceneBuildIndex)); }
        public static bool UnloadScene(Scene scene) { return scene.m_data != null && UnloadScene(scene.name); }
        /// <summary>
        /// The scene is unloaded at once and the returned operation is already complete, even when
        /// it is the last loaded scene; Unity unloads over later frames and refuses to unload the
        /// last scene.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var d = Find(sceneName);
            if (d == null) return null;
            Unload(d);
            var op = new AsyncOperation(); op.Complete();
            return op;
        }
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) { return UnloadSceneAsync(NameOf(sceneBuildIndex)); }
        public static AsyncOperation UnloadSceneAsync(Scene scene) { return UnloadSceneAsync(scene.name); }
        public static Scene CreateScene(string sceneName) { return new Scene(NewScene(sceneName)); }
        /// <summary>
        /// Any object moves its whole root hierarchy here, unlike Unity, which accepts only root
        /// objects.
        /// </summary>
        public static void MoveGameObjectToScene(GameObject go, Scene scene) { go.transform.root.gameObject.m_scene = scene.m_data; }
    }
}
