// Stand-in for Steamworks.NET, not the library.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    // Results of API calls and posted callbacks wait here until SteamAPI.RunCallbacks, as with the client.
    internal static class Dispatcher
    {
        static ulong nextCall = 1;
        static readonly List<KeyValuePair<ulong, object>> results = new List<KeyValuePair<ulong, object>>();
        static readonly List<object> posted = new List<object>();
        internal static readonly Dictionary<ulong, Action<object>> waiting = new Dictionary<ulong, Action<object>>();
        internal static readonly Dictionary<Type, List<WeakReference>> listeners = new Dictionary<Type, List<WeakReference>>();

        internal static void Clear() { results.Clear(); posted.Clear(); waiting.Clear(); listeners.Clear(); }

        internal static SteamAPICall_t Call(object result)
        {
            var h = new SteamAPICall_t(nextCall++);
            results.Add(new KeyValuePair<ulong, object>(h.m_SteamAPICall, result));
            return h;
        }

        internal static void Post(object callback) { posted.Add(callback); }

        internal static void Run()
        {
            var doneCalls = results.ToArray();
            results.Clear();
            var donePosts = posted.ToArray();
            posted.Clear();
            foreach (var r in doneCalls) {
                Action<object> a;
                if (waiting.TryGetValue(r.Key, out a)) { waiting.Remove(r.Key); a(r.Value); }
            }
            foreach (object p in donePosts) {
                List<WeakReference> list;
                if (!listeners.TryGetValue(p.GetType(), out list)) continue;
                list.RemoveAll(w => !w.IsAlive);
                foreach (WeakReference w in list.ToArray()) {
                    var l = w.Target as ICallbackListener;
                    if (l != null) l.Deliver(p);
                }
            }
        }
    }

    internal interface ICallbackListener { void Deliver(object p); }

    public sealed class CallResult<T>
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);
        APIDispatchDelegate func;
        SteamAPICall_t handle;

        public CallResult(APIDispatchDelegate func = null) { this.func = func; }
        public static CallResult<T> Create(APIDispatchDelegate func = null) { return new CallResult<T>(func); }

        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
            if (func != null) this.func = func;
            Cancel();
            handle = hAPICall;
            if (hAPICall == SteamAPICall_t.Invalid) return;
            Dispatcher.waiting[hAPICall.m_SteamAPICall] = r => {
                handle = SteamAPICall_t.Invalid;
                // bIOFailure is always false here, unlike Steamworks, which passes true when the
                // call failed on I/O.
                if (this.func != null) this.func((T)r, false);
            };
        }

        public bool IsActive() { return handle != SteamAPICall_t.Invalid; }

        public void Cancel()
        {
            if (IsActive()) Dispatcher.waiting.Remove(handle.m_SteamAPICall);
            handle = SteamAPICall_t.Invalid;
        }
    }

    public sealed class Callback<T> : ICallbackListener
    {
        public delegate void DispatchDelegate(T param);
        DispatchDelegate func;
        bool registered;

        public Callback(DispatchDelegate func) { this.func = func; Register(); }
        public static Callback<T> Create(DispatchDelegate func) { return new Callback<T>(func); }

        void Register()
        {
            List<WeakReference> list;
            if (!Dispatcher.listeners.TryGetValue(typeof(T), out list)) Dispatcher.listeners[typeof(T)] = list = new List<WeakReference>();
            list.Add(new WeakReference(this));
            registered = true;
        }

        public void Unregister()
        {
            List<WeakReference> list;
            if (registered && Dispatcher.listeners.TryGetValue(typeof(T), out list)) list.RemoveAll(w => w.Target == this);
            registered = false;
        }

        void ICallbackListener.Deliver(object p) { if (registered && func != null) func((T)p); }
    }
}
