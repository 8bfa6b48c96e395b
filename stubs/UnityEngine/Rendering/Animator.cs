// Stand-in for UnityEngine Animator and animation assets, not the engine.
// No clips are played: parameters are stored, and each layer has a current state whose
// normalizedTime advances with Time.time. A host declares states (length, tag, exit-time
// successor) and trigger transitions on the controller; Play/CrossFade enter states directly.
using System.Collections.Generic;
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
        public float frameRate { get; set; } = 60f;
        public bool isLooping { get; set; }
    }

    public struct AnimatorClipInfo
    {
        internal AnimationClip c; internal float w;
        public AnimationClip clip => c;
        public float weight => w;
    }

    public class RuntimeAnimatorController : Object
    {
        internal class State { public string name, tag = "", next; public float length = 1f; public bool loop; }
        internal readonly Dictionary<string, State> states = new Dictionary<string, State>();
        internal readonly Dictionary<string, string> triggers = new Dictionary<string, string>();
        readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
        public string defaultState { get; set; } = "";
        public AnimationClip[] animationClips => new List<AnimationClip>(clips.Values).ToArray();
        // Host-facing: declare a state; "next" is entered when the state passes normalizedTime 1.
        public void SetState(string name, float length = 1f, string tag = "", string next = null, bool loop = false)
        {
            states[name] = new State { name = name, length = length > 0f ? length : 1f, tag = tag ?? "", next = next, loop = loop };
            if (!clips.TryGetValue(name, out var c) || c == null) clips[name] = c = new AnimationClip { name = name };
            c.length = length; c.isLooping = loop;
        }
        // Host-facing: SetTrigger(name), or SetBool(name, true) on a change, moves every layer to "state".
        public void AddTransition(string trigger, string state) { triggers[trigger] = state; }
        internal State Get(string n) => n != null && states.TryGetValue(n, out var s) ? s : null;
        internal AnimationClip Clip(string n) => n != null && clips.TryGetValue(n, out var c) ? c : null;
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        readonly Dictionary<string, AnimationClip> over = new Dictionary<string, AnimationClip>();
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        /// <summary>
        /// This stub stores the overrides but never uses them: clips and state lengths still come
        /// from the controller's own states, unlike Unity, which swaps in the override clips.
        /// </summary>
        public AnimationClip this[string name] { get => over.TryGetValue(name, out var c) ? c : null; set => over[name] = value; }
    }

    public struct AnimatorStateInfo
    {
        internal string name, tag, path; internal float norm, len, spd; internal bool lp;
        public bool IsName(string n) => n == name || n == path;
        public bool IsTag(string t) => t == tag;
        public float normalizedTime => norm;
        public float length => len;
        public float speed => spd;
        public float speedMultiplier => 1f;
        public bool loop => lp;
        public int fullPathHash => Animator.StringToHash(path ?? "");
        public int shortNameHash => Animator.StringToHash(name ?? "");
        public int nameHash => fullPathHash;
        public int tagHash => Animator.StringToHash(tag ?? "");
    }

    public class Animator : Behaviour
    {
        class Layer { public string state; public float entered, norm0, weight; public bool started; }
        readonly Dictionary<int, object> prm = new Dictionary<int, object>();
        readonly List<Layer> layers = new List<Layer>();
        RuntimeAnimatorController ctl;
        [System.NonSerialized] float spd = 1f, extra, born = Time.time;

        public RuntimeAnimatorController runtimeAnimatorController { get => ctl; set { ctl = value; layers.Clear(); } }
        public bool applyRootMotion { get; set; }
        public bool keepAnimatorControllerStateOnDisable { get; set; }
        public bool isInitialized => ctl != null;
        public bool hasBoundPlayables => ctl != null;
        /// <summary>
        /// In this stub layers are created whenever an index is first used, so the count grows with
        /// the indices queried, unlike Unity, which reports the controller's declared layers.
        /// </summary>
        public int layerCount { get => System.Math.Max(1, layers.Count); }
        public float speed { get => spd; set { for (int i = 0; i < layers.Count; i++) Rebase(layers[i]); spd = value; } }

        // Host-facing shortcuts onto the controller.
        RuntimeAnimatorController Ctl => ctl ?? (ctl = new RuntimeAnimatorController { name = "" });
        public void SetStateInfo(string name, float length, string tag = "", string next = null) { Ctl.SetState(name, length, tag, next); }
        public void AddTransition(string trigger, string state) { Ctl.AddTransition(trigger, state); }

        float Now => Time.time + extra;
        Layer L(int i)
        {
            if (i < 0) i = 0;
            while (layers.Count <= i) layers.Add(new Layer { state = ctl != null ? ctl.defaultState : "", weight = layers.Count == 0 ? 1f : 0f });
            var l = layers[i];
            if (!l.started) { l.started = true; l.entered = born; }
            Advance(l);
            return l;
        }
        RuntimeAnimatorController.State Def(string n) => ctl?.Get(n);
        float Len(string n) => Def(n)?.length ?? 1f;
        float Norm(Layer l) => l.norm0 + (Now - l.entered) * spd / Len(l.state);
        void Rebase(Layer l) { if (!l.started) return; Advance(l); l.norm0 = Norm(l); l.entered = Now; }
        void Advance(Layer l)
        {
            for (int guard = 0; guard < 64; guard++)
            {
                var d = Def(l.state);
                if (d == null || string.IsNullOrEmpty(d.next) || spd <= 0f || Norm(l) < 1f) return;
                l.entered += (1f - l.norm0) * d.length / spd; l.norm0 = 0f; l.state = d.next;
            }
        }
        void Enter(Layer l, string state, float norm)
        {
            l.state = state; l.started = true; l.entered = Now;
            l.norm0 = float.IsNegativeInfinity(norm) || float.IsNaN(norm) ? 0f : norm;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { Enter(L(layer), stateName, normalizedTime); }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(Unhash(stateNameHash), layer, normalizedTime); }
        /// <summary>
        /// This stub ignores the duration and enters the state at once, with no blend, unlike
        /// Unity, which fades between states over the given time.
        /// </summary>
        public void CrossFade(string stateName, float duration, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(stateName, layer, normalizedTime); }
        public void CrossFade(int hash, float duration, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(hash, layer, normalizedTime); }
        public void CrossFadeInFixedTime(string stateName, float duration, int layer = -1, float fixedTime = 0f) { Play(stateName, layer, fixedTime / Len(stateName)); }
        public void Update(float deltaTime) { for (int i = 0; i < layers.Count; i++) Rebase(layers[i]); extra += deltaTime; }
        public void Rebind() { layers.Clear(); }

        AnimatorStateInfo Info(int layer)
        {
            var l = L(layer); var d = Def(l.state);
            return new AnimatorStateInfo
            {
                name = l.state, tag = d?.tag ?? "", path = (layer <= 0 ? "Base Layer." : "Layer" + layer + ".") + l.state,
                norm = Norm(l), len = Len(l.state), spd = spd, lp = d != null && d.loop
            };
        }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => Info(layerIndex);
        /// <summary>
        /// In this stub there is never a next state or a transition in progress, unlike Unity
        /// during a crossfade or transition.
        /// </summary>
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => default;
        public bool IsInTransition(int layerIndex) => false;
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            var c = ctl?.Clip(L(layerIndex).state);
            return c == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { c = c, w = 1f } };
        }
        public AnimatorClipInfo[] GetNextAnimatorClipInfo(int layerIndex) => new AnimatorClipInfo[0];
        /// <summary>
        /// This stub ignores layerIndex and looks the state up across the whole controller, unlike
        /// Unity, which checks only the given layer.
        /// </summary>
        public bool HasState(int layerIndex, int stateID) => ctl != null && ctl.Get(Unhash(stateID)) != null;
        public float GetLayerWeight(int i) => L(i).weight;
        public void SetLayerWeight(int i, float w) { L(i).weight = w; }
        /// <summary>
        /// This stub always gives -1, unlike Unity, which returns the index of the named layer.
        /// </summary>
        public int GetLayerIndex(string name) => -1;
        public string GetLayerName(int i) => i == 0 ? "Base Layer" : "Layer" + i;

        // Parameters.
        object P(int id) => prm.TryGetValue(id, out var o) ? o : null;
        public void SetBool(string n, bool v) { SetBool(StringToHash(n), v); }
        public void SetBool(int id, bool v)
        {
            bool was = GetBool(id);
            prm[id] = v;
            if (v && !was && ctl != null && ctl.triggers.TryGetValue(Unhash(id), out var to)) for (int i = 0; i < layerCount; i++) Enter(L(i), to, 0f);
        }
        public bool GetBool(string n) => GetBool(StringToHash(n));
        public bool GetBool(int id) => P(id) is bool b && b;
        /// <summary>
        /// This stub creates a parameter for any name that is set, unlike Unity, which logs a
        /// warning when the parameter does not exist.
        /// </summary>
        public void SetFloat(string n, float v) { prm[StringToHash(n)] = v; }
        public void SetFloat(int id, float v) { prm[id] = v; }
        /// <summary>
        /// This stub stores the target at once and ignores dampTime and deltaTime, unlike Unity,
        /// which moves the value toward the target over time.
        /// </summary>
        public void SetFloat(string n, float v, float dampTime, float deltaTime) { SetFloat(n, v); }
        public float GetFloat(string n) => GetFloat(StringToHash(n));
        public float GetFloat(int id) => P(id) is float f ? f : 0f;
        public void SetInteger(string n, int v) { prm[StringToHash(n)] = v; }
        public void SetInteger(int id, int v) { prm[id] = v; }
        public int GetInteger(string n) => GetInteger(StringToHash(n));
        public int GetInteger(int id) => P(id) is int i ? i : 0;
        public void SetTrigger(string n) { SetTrigger(StringToHash(n)); }
        public void SetTrigger(int id)
        {
            string name = Unhash(id);
            if (ctl != null && ctl.triggers.TryGetValue(name, out var to)) { for (int i = 0; i < layerCount; i++) Enter(L(i), to, 0f); prm[id] = false; }
            else prm[id] = true;
        }
        public void ResetTrigger(string n) { prm[StringToHash(n)] = false; }
        public void ResetTrigger(int id) { prm[id] = false; }
        public bool IsParameterTrigger(string n) => P(StringToHash(n)) is bool;

        static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        static string Unhash(int h) { lock (names) return names.TryGetValue(h, out var s) ? s : h.ToString(); }
        static uint[] crc;
        public static int StringToHash(string name)
        {
            if (crc == null)
            {
                var t = new uint[256];
                for (uint i = 0; i < 256; i++) { uint c = i; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; t[i] = c; }
                crc = t;
            }
            uint h = 0xFFFFFFFFu;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? "")) h = crc[(h ^ b) & 0xFF] ^ (h >> 8);
            int r = (int)~h;
            lock (names) names[r] = name;
            return r;
        }
    }
}
