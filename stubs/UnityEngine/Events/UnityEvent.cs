// Stand-in for UnityEngine.Events, not the engine.
using System;
using System.Collections.Generic;
namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    // Persistent listeners stand for the ones wired in the editor; a host adds them with AddPersistentListener.
    [Serializable]
    public abstract class UnityEventBase
    {
        readonly List<Delegate> persistent = new List<Delegate>(), calls = new List<Delegate>();
        protected void Add(Delegate d) { if (d != null) calls.Add(d); }
        /// <summary>
        /// Only the first matching delegate is removed, so a listener added twice stays subscribed
        /// once. Unity removes every matching runtime call.
        /// </summary>
        protected void Remove(Delegate d) { calls.Remove(d); }
        protected void AddPersistent(Delegate d) { if (d != null) persistent.Add(d); }
        protected List<Delegate> All() { var l = new List<Delegate>(persistent); l.AddRange(calls); return l; }
        public void RemoveAllListeners() { calls.Clear(); }
        public int GetPersistentEventCount() => persistent.Count;
        public string GetPersistentMethodName(int index) => persistent[index].Method.Name;
        public Object GetPersistentTarget(int index) => persistent[index].Target as Object;
        // Instantiate's copy keeps the persistent calls, pointed at the clone's own objects where they point inside it.
        internal void CopyPersistent(UnityEventBase from, Func<object, object> remap)
        {
            foreach (Delegate d in from.persistent) persistent.Add(d.Target == null ? d : Delegate.CreateDelegate(d.GetType(), remap(d.Target), d.Method));
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void AddPersistentListener(UnityAction call) { AddPersistent(call); }
        public void Invoke() { foreach (UnityAction a in All()) a(); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void AddPersistentListener(UnityAction<T0> call) { AddPersistent(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in All()) a(arg0); }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { Remove(call); }
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> a in All()) a(arg0, arg1); }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { Remove(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (UnityAction<T0, T1, T2> a in All()) a(arg0, arg1, arg2); }
    }
}
