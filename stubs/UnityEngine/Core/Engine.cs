// Stand-in for the engine's player loop, object registry and Time, not the engine.
// Host-facing: EngineHost.RunFrame/RunFrames/RunUntil/Reset/QuitRequested, EngineHost.NewPrefab.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static bool QuitRequested { get; internal set; }
        // Hooks for other stand-ins: PreUpdate runs each frame after the fixed steps, before Update; Resetting on Reset().
        public static event Action PreUpdate;
        public static event Action Resetting;
        static bool s_quitSent;

        public static void RunFrame()
        {
            Time.BeginFrame();
            Input.BeginFrame();
            SceneManager.ProcessPending();
            while (Time.s_fixedTime + Time.fixedDeltaTime <= Time.s_time + 1e-6f && Time.fixedDeltaTime > 0f)
            {
                Time.s_fixedTime += Time.fixedDeltaTime;
                Time.s_inFixed = true;
                foreach (var mb in Engine.Runnable()) { Engine.EnsureStarted(mb); if (Engine.Runs(mb)) Messages.Call(mb, Messages.Of(mb).FixedUpdate); }
                Physics2D.FixedStep(Time.fixedDeltaTime);
                Coroutines.Resume(Wake.FixedUpdate);
                Time.s_inFixed = false;
            }
            PreUpdate?.Invoke();
            foreach (var mb in Engine.Runnable()) { Engine.EnsureStarted(mb); if (Engine.Runs(mb)) Messages.Call(mb, Messages.Of(mb).Update); }
            Engine.RunInvokes();
            Coroutines.Resume(Wake.Update);
            foreach (var mb in Engine.Runnable()) if (mb.m_started) Messages.Call(mb, Messages.Of(mb).LateUpdate);
            GUI.BeginPass();
            // OnGUI runs once per frame here, with one Repaint event. Unity calls it several times
            // per frame: at least a Layout pass and a Repaint pass, plus one call per input event.
            foreach (var mb in Engine.Runnable()) if (Messages.Of(mb).OnGUI != null) Messages.Call(mb, Messages.Of(mb).OnGUI);
            GUI.EndPass();
            Coroutines.Resume(Wake.EndOfFrame);
            Engine.ProcessDestroys();
            if (QuitRequested && !s_quitSent)
            {
                s_quitSent = true;
                foreach (var mb in Engine.Runnable()) Messages.Call(mb, Messages.Of(mb).OnApplicationQuit);
            }
            Input.EndFrame();
        }

        public static void RunFrames(int n) { for (int i = 0; i < n && !QuitRequested; i++) RunFrame(); }

        public static bool RunUntil(Func<bool> condition, int maxFrames = 10000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                if (QuitRequested) return false;
                RunFrame();
            }
            return condition();
        }

        public static GameObject NewPrefab(string name)
        {
            var go = new GameObject(name);
            MakeAsset(go);
            return go;
        }
        public static void MakeAsset(GameObject go)
        {
            var root = go.transform.root.gameObject;
            if (root.m_asset) return;
            if (root.activeInHierarchy) Engine.DeactivateTree(root);
            root.m_asset = true;
        }

        public static void Reset()
        {
            foreach (var go in Engine.s_objects.ToArray())
                if (!go.m_destroyed && go.transform.m_parent == null) { try { Engine.DestroyNow(go); } catch (Exception e) { Debug.LogException(e); } }
            Engine.s_objects.Clear(); Engine.s_behaviours.Clear(); Engine.s_pendingDestroy.Clear(); Engine.s_invokes.Clear();
            Coroutines.Clear();
            Time.Reset(); Input.Reset(); GUI.Reset(); SceneManager.Reset(); PlayerPrefs.DeleteAll(); Resources.Reset();
            Application.Reset();
            QuitRequested = false; s_quitSent = false;
            Resetting?.Invoke();
        }
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static readonly List<(Object obj, float due)> s_pendingDestroy = new List<(Object, float)>();
        internal static int s_suspend;

        internal static void Register(GameObject go) { s_objects.Add(go); }
        internal static IEnumerable<GameObject> LiveObjects() { return s_objects.Where(g => g.IsLive).ToArray(); }
        internal static MonoBehaviour[] Runnable() { return s_behaviours.Where(Runs).ToArray(); }
        internal static bool Runs(MonoBehaviour mb) { return !mb.m_destroyed && mb.m_enabled && mb.m_onEnabled && mb.m_gameObject.activeInHierarchy && mb.m_gameObject.IsLive; }
        internal static void EnsureStarted(MonoBehaviour mb)
        {
            if (mb.m_started || !Runs(mb)) return;
            mb.m_started = true;
            Messages.Call(mb, Messages.Of(mb).Start);
        }

        internal static Component CreateComponent(GameObject go, Type type)
        {
            var prev = GameObject.s_pending;
            GameObject.s_pending = go;
            try { var c = (Component)Activator.CreateInstance(type, true); c.m_gameObject = go; return c; }
            finally { GameObject.s_pending = prev; }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract) { Debug.LogError("AddComponent: invalid type " + type); return null; }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (t != null && go.GetComponent(t) == null) AddComponent(go, t);
            var c = CreateComponent(go, type);
            if (c is Transform nt)
            {
                var old = go.m_transform;
                nt.m_localPosition = old.m_localPosition; nt.m_localRotation = old.m_localRotation; nt.m_localScale = old.m_localScale;
                nt.m_parent = old.m_parent; nt.m_children.AddRange(old.m_children);
                foreach (var ch in nt.m_children) ch.m_parent = nt;
                if (old.m_parent != null) old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = nt;
                go.m_components[0] = nt; go.m_transform = nt; old.m_destroyed = true;
                return nt;
            }
            go.m_components.Add(c);
            SerialRules.FillNulls(c);
            if (c is MonoBehaviour mb)
            {
                s_behaviours.Add(mb);
                if (s_suspend == 0 && go.IsLive && go.activeInHierarchy) Wake(mb);
            }
            return c;
        }

        static void Wake(MonoBehaviour mb)
        {
            if (mb.m_destroyed) return;
            if (!mb.m_awoken) { mb.m_awoken = true; Messages.Call(mb, Messages.Of(mb).Awake); }
            if (mb.m_enabled && !mb.m_onEnabled && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy)
            { mb.m_onEnabled = true; Messages.Call(mb, Messages.Of(mb).OnEnable); }
        }

        internal static void ActivateTree(GameObject go)
        {
            if (!go.activeInHierarchy || !go.IsLive) return;
            foreach (var c in go.m_components.ToArray()) if (c is MonoBehaviour mb) Wake(mb);
            foreach (var ch in go.transform.m_children.ToArray()) if (ch.gameObject.m_active) ActivateTree(ch.gameObject);
        }

        internal static void DeactivateTree(GameObject go)
        {
            foreach (var c in go.m_components.ToArray())
                if (c is MonoBehaviour mb)
                {
                    Coroutines.Stop(mb, x => true);
                    if (mb.m_onEnabled) { mb.m_onEnabled = false; Messages.Call(mb, Messages.Of(mb).OnDisable); }
                }
            foreach (var ch in go.transform.m_children.ToArray()) if (ch.gameObject.m_active) DeactivateTree(ch.gameObject);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            var go = mb.m_gameObject;
            if (go == null || mb.m_destroyed || !go.IsLive || !go.activeInHierarchy || !mb.m_awoken) return;
            if (mb.m_enabled && !mb.m_onEnabled) { mb.m_onEnabled = true; Messages.Call(mb, Messages.Of(mb).OnEnable); }
            else if (!mb.m_enabled && mb.m_onEnabled) { mb.m_onEnabled = false; Messages.Call(mb, Messages.Of(mb).OnDisable); }
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (!s_pendingDestroy.Any(p => ReferenceEquals(p.obj, obj))) s_pendingDestroy.Add((obj, Time.s_time + t));
        }

        internal static void ProcessDestroys()
        {
            var due = s_pendingDestroy.Where(p => p.due <= Time.s_time + 1e-6f).ToList();
            s_pendingDestroy.RemoveAll(p => p.due <= Time.s_time + 1e-6f);
            foreach (var p in due) if (!p.obj.m_destroyed) DestroyNow(p.obj);
            s_objects.RemoveAll(g => g.m_destroyed);
            s_behaviours.RemoveAll(b => b.m_destroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed) return;
            if (obj is GameObject go)
            {
                if (go.IsLive && go.activeInHierarchy) DeactivateTree(go);
                DestroyTree(go);
                var p = go.transform.m_parent;
                if (p != null) p.m_children.Remove(go.transform);
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    Coroutines.Stop(mb, x => true); CancelInvoke(mb, null);
                    if (mb.m_onEnabled) { mb.m_onEnabled = false; Messages.Call(mb, Messages.Of(mb).OnDisable); }
                    if (mb.m_awoken) Messages.Call(mb, Messages.Of(mb).OnDestroy);
                }
                c.m_gameObject?.m_components.Remove(c);
                c.m_destroyed = true;
            }
            else obj.m_destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var c in go.m_components.ToArray())
                if (c is MonoBehaviour mb)
                {
                    Coroutines.Stop(mb, x => true); CancelInvoke(mb, null);
                    if (mb.m_awoken) Messages.Call(mb, Messages.Of(mb).OnDestroy);
                }
            foreach (var ch in go.transform.m_children.ToArray()) DestroyTree(ch.gameObject);
            foreach (var c in go.m_components) c.m_destroyed = true;
            go.m_destroyed = true;
        }

        class InvokeEntry { public MonoBehaviour mb; public string name; public float due, repeat; }
        internal static readonly List<object> s_invokes = new List<object>();
        internal static void AddInvoke(MonoBehaviour mb, string name, float t, float repeat) { s_invokes.Add(new InvokeEntry { mb = mb, name = name, due = Time.s_time + t, repeat = repeat }); }
        internal static void CancelInvoke(MonoBehaviour mb, string name) { s_invokes.RemoveAll(o => o is InvokeEntry e && e.mb == (object)mb && (name == null || e.name == name)); }
        internal static bool IsInvoking(MonoBehaviour mb, string name) { return s_invokes.Any(o => o is InvokeEntry e && e.mb == (object)mb && (name == null || e.name == name)); }
        internal static void RunInvokes()
        {
            foreach (InvokeEntry e in s_invokes.ToArray())
            {
                if (e.due > Time.s_time + 1e-6f || !s_invokes.Contains(e)) continue;
                if (e.mb.m_destroyed) { s_invokes.Remove(e); continue; }
                if (e.repeat > 0f) e.due += e.repeat; else s_invokes.Remove(e);
                var m = Messages.Find(e.mb.GetType(), e.name, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + e.mb.GetType().Name + "." + e.name + " couldn't be called.");
                else Messages.Call(e.mb, m);
            }
        }
    }

    internal sealed class Messages
    {
        public MethodInfo Awake, Start, Update, FixedUpdate, LateUpdate, OnGUI, OnEnable, OnDisable, OnDestroy, OnApplicationQuit;
        static readonly Dictionary<Type, Messages> s_cache = new Dictionary<Type, Messages>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_find = new Dictionary<(Type, string, int), MethodInfo>();

        internal static Messages Of(MonoBehaviour mb)
        {
            var t = mb.GetType();
            if (s_cache.TryGetValue(t, out var m)) return m;
            m = new Messages();
            foreach (var f in typeof(Messages).GetFields()) f.SetValue(m, Find(t, f.Name, 0));
            return s_cache[t] = m;
        }

        internal static MethodInfo Find(Type t, string name, int argc)
        {
            if (s_find.TryGetValue((t, name, argc), out var r)) return r;
            for (var b = t; b != null && b != typeof(MonoBehaviour) && r == null; b = b.BaseType)
                r = b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc && !x.IsGenericMethodDefinition);
            return s_find[(t, name, argc)] = r;
        }

        internal static object Call(MonoBehaviour mb, MethodInfo m, object[] args = null)
        {
            if (m == null || mb.m_destroyed) return null;
            try
            {
                var r = m.Invoke(mb, args);
                if (r is IEnumerator e && m.ReturnType == typeof(IEnumerator) && mb.m_gameObject.activeInHierarchy) Coroutines.Start(mb, e, m.Name);
                return r;
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex, mb); return null; }
        }

        internal static bool Send(MonoBehaviour mb, string name, object value)
        {
            var m = value != null ? Find(mb.GetType(), name, 1) ?? Find(mb.GetType(), name, 0) : Find(mb.GetType(), name, 0) ?? Find(mb.GetType(), name, 1);
            if (m == null) return false;
            var ps = m.GetParameters();
            Call(mb, m, ps.Length == 0 ? null : new[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
            return true;
        }
    }

    public static class Time
    {
        internal static float s_time, s_fixedTime, s_unscaledTime, s_delta, s_unscaledDelta, s_levelLoadTime;
        internal static bool s_inFixed;
        static float s_fixedDelta = 0.02f;
        public static float timeScale = 1f;
        public static float maximumDeltaTime = 0.3333333f;

        public static float time { get { return s_inFixed ? s_fixedTime : s_time; } }
        public static float deltaTime { get { return s_inFixed ? s_fixedDelta : s_delta; } }
        public static float unscaledDeltaTime { get { return s_unscaledDelta; } }
        public static float unscaledTime { get { return s_unscaledTime; } }
        public static float fixedDeltaTime { get { return s_fixedDelta; } set { s_fixedDelta = value; } }
        public static float fixedUnscaledDeltaTime { get { return s_fixedDelta; } }
        public static float fixedTime { get { return s_fixedTime; } }
        /// <summary>
        /// This is just the current deltaTime, with none of the smoothing Unity applies.
        /// </summary>
        public static float smoothDeltaTime { get { return s_delta; } }
        public static int frameCount { get; private set; }
        /// <summary>
        /// Unity reports real elapsed time here. This stub returns the sum of the fixed unscaled
        /// frame lengths, and Reset sets it back to zero.
        /// </summary>
        public static float realtimeSinceStartup { get { return s_unscaledTime; } }
        public static float timeSinceLevelLoad { get { return s_time - s_levelLoadTime; } }
        public static bool inFixedTimeStep { get { return s_inFixed; } }

        internal static void BeginFrame()
        {
            frameCount++;
            // Each frame lasts exactly 1/targetFrameRate, or 1/60 s when no target is set, instead
            // of the measured wall-clock time Unity uses. The result is never clamped to
            // maximumDeltaTime as Unity clamps it.
            s_unscaledDelta = Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 1f / 60f;
            s_delta = s_unscaledDelta * timeScale;
            s_unscaledTime += s_unscaledDelta;
            s_time += s_delta;
        }
        internal static void Reset()
        {
            s_time = s_fixedTime = s_unscaledTime = s_delta = s_unscaledDelta = s_levelLoadTime = 0f;
            s_inFixed = false; s_fixedDelta = 0.02f; timeScale = 1f; frameCount = 0;
        }
    }
}
