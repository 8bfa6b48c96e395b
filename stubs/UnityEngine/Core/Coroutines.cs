// Stand-in for the engine's coroutine scheduler and yield instructions (and WWW over file:// only), not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    internal enum Wake { Update, FixedUpdate, EndOfFrame }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Root;
        internal string MethodName;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal bool Done;
        internal int Kind, Frame, Seq; // Kind: 0 null, 1 seconds, 2 realtime, 3 end of frame, 4 fixed, 5 custom, 6 async, 7 coroutine
        internal float Until;
        internal object WaitOn;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction { internal float m_Seconds; public WaitForSeconds(float seconds) { m_Seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime { get; set; }
        float m_until = -1f;
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_until < 0f) m_until = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < m_until) return true;
                m_until = -1f; return false;
            }
        }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_p;
        public WaitUntil(Func<bool> predicate) { m_p = predicate; }
        public override bool keepWaiting { get { return !m_p(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_p;
        public WaitWhile(Func<bool> predicate) { m_p = predicate; }
        public override bool keepWaiting { get { return m_p(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        bool m_done;
        public bool isDone { get { return m_done; } }
        public float progress { get; internal set; }
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;
        /// <summary>
        /// This is a plain event, so a handler added after Complete has run is never called; Unity
        /// instead invokes a handler at once if it is added when the operation is already done.
        /// </summary>
        public event Action<AsyncOperation> completed;
        internal void Complete() { if (m_done) return; m_done = true; progress = 1f; completed?.Invoke(this); }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        public string url { get; }
        public byte[] bytes { get; }
        public string error { get; }
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public override bool keepWaiting { get { return false; } }
        public string text { get { return bytes == null ? "" : new UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF'); } }
        public WWW(string url)
        {
            this.url = url;
            if (url != null && url.StartsWith("file://"))
            {
                var path = Uri.UnescapeDataString(url.Substring(7));
                try { bytes = File.ReadAllBytes(path); } catch (Exception e) { error = "Couldn't open file " + path + ": " + e.Message; }
            }
            else error = "Cannot connect to destination host";
        }
        public void Dispose() { }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> s_all = new List<Coroutine>();
        static int s_seq, s_fixedSteps;
        static bool s_inEof;

        internal static void Clear() { s_all.Clear(); s_seq = 0; s_fixedSteps = 0; s_inEof = false; }

        internal static Coroutine Start(MonoBehaviour mb, IEnumerator routine, string method)
        {
            if (routine == null) return null;
            if (mb.m_destroyed || !mb.m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { Owner = mb, Root = routine, MethodName = method };
            co.Stack.Push(routine);
            s_all.Add(co);
            Step(co);
            return co;
        }

        internal static void Stop(MonoBehaviour mb, Func<Coroutine, bool> which)
        {
            foreach (var co in s_all.ToArray())
                if (co.Owner == (object)mb && which(co)) { co.Done = true; s_all.Remove(co); }
        }

        static void Finish(Coroutine co, bool natural)
        {
            co.Done = true; s_all.Remove(co);
            if (!natural) return;
            foreach (var w in s_all.ToArray()) if (!w.Done && w.Kind == 7 && w.WaitOn == co) Step(w);
        }

        static void Step(Coroutine co)
        {
            while (!co.Done)
            {
                var mb = co.Owner;
                if (mb.m_destroyed || !mb.m_gameObject.activeInHierarchy) { Finish(co, false); return; }
                var top = co.Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, mb); Finish(co, false); return; }
                // Stopped during this step (its object deactivated): one that ended here still resumes its waiters.
                if (co.Done) { if (!moved && co.Stack.Count == 1) Finish(co, true); return; }
                if (!moved) { co.Stack.Pop(); if (co.Stack.Count == 0) { Finish(co, true); return; } continue; }
                var v = top.Current;
                if (v is IEnumerator ie && !(v is CustomYieldInstruction)) { co.Stack.Push(ie); continue; }
                co.Frame = Time.frameCount; co.Seq = ++s_seq; co.WaitOn = v; co.Kind = 0;
                switch (v)
                {
                    case WaitForSeconds s: co.Kind = 1; co.Until = Time.s_time + s.m_Seconds; break;
                    case WaitForEndOfFrame _: co.Kind = 3; co.Frame = s_inEof ? Time.frameCount + 1 : Time.frameCount; break;
                    case WaitForFixedUpdate _: co.Kind = 4; co.Frame = s_fixedSteps; break;
                    case CustomYieldInstruction c: co.Kind = 5; break;
                    case AsyncOperation a: co.Kind = 6; break;
                    case Coroutine c: if (!c.Done) co.Kind = 7; break;
                }
                return;
            }
        }

        static bool Ready(Coroutine co, Wake phase)
        {
            switch (co.Kind)
            {
                case 0: return phase == Wake.Update && Time.frameCount > co.Frame;
                case 1: return phase == Wake.Update && Time.frameCount > co.Frame && Time.s_time + 1e-5f >= co.Until;
                case 3: return phase == Wake.EndOfFrame && Time.frameCount >= co.Frame;
                case 4: return phase == Wake.FixedUpdate && s_fixedSteps > co.Frame;
                case 5: return phase == Wake.Update && Time.frameCount > co.Frame && !((CustomYieldInstruction)co.WaitOn).keepWaiting;
                case 6: return phase == Wake.Update && ((AsyncOperation)co.WaitOn).isDone;
                default: return false;
            }
        }

        internal static void Resume(Wake phase)
        {
            if (phase == Wake.FixedUpdate) s_fixedSteps++;
            s_inEof = phase == Wake.EndOfFrame;
            IEnumerable<Coroutine> list = s_all.ToArray();
            if (s_inEof) list = list.OrderBy(c => c.Seq);
            foreach (var co in list.ToArray()) if (!co.Done && Ready(co, phase)) Step(co);
            s_inEof = false;
        }
    }
}
