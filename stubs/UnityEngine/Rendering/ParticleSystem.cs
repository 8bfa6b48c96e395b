// Stand-in for UnityEngine ParticleSystem, not the engine. Particle counts are worked out lazily from Time.time.
using System.Collections.Generic;
namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
    public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }
    public enum ParticleSystemGradientMode { Color, Gradient, TwoColors, TwoGradients, RandomColor }
    public enum ParticleSystemShapeType { Sphere, Hemisphere, Cone, Box, Mesh, ConeShell, ConeVolume, ConeVolumeShell, Circle, CircleEdge, SingleSidedEdge }

    public struct MinMaxCurve
    {
        public ParticleSystemCurveMode mode;
        public float constantMin, constantMax, curveMultiplier;
        public float constant { get => constantMax; set { constantMax = constantMin = value; mode = ParticleSystemCurveMode.Constant; } }
        public MinMaxCurve(float c) { mode = ParticleSystemCurveMode.Constant; constantMin = constantMax = c; curveMultiplier = 1f; }
        public MinMaxCurve(float min, float max) { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; curveMultiplier = 1f; }
        /// <summary>
        /// Curve and TwoCurves modes return constantMax here with no curve sampled, unlike Unity,
        /// which evaluates the curve at t.
        /// </summary>
        public float Evaluate(float t) => mode == ParticleSystemCurveMode.TwoConstants ? Mathf.Lerp(constantMin, constantMax, t) : constantMax;
        internal float Mean => mode == ParticleSystemCurveMode.TwoConstants ? (constantMin + constantMax) * 0.5f : constantMax;
        public static implicit operator MinMaxCurve(float c) => new MinMaxCurve(c);
    }

    public struct MinMaxGradient
    {
        public ParticleSystemGradientMode mode;
        public Color colorMin, colorMax;
        public Color color { get => colorMax; set { colorMin = colorMax = value; mode = ParticleSystemGradientMode.Color; } }
        public MinMaxGradient(Color c) { mode = ParticleSystemGradientMode.Color; colorMin = colorMax = c; }
        public MinMaxGradient(Color min, Color max) { mode = ParticleSystemGradientMode.TwoColors; colorMin = min; colorMax = max; }
        public Color Evaluate(float t) => mode == ParticleSystemGradientMode.TwoColors ? Color.Lerp(colorMin, colorMax, t) : colorMax;
        public static implicit operator MinMaxGradient(Color c) => new MinMaxGradient(c);
    }

    public class ParticleSystemRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        // Settings, read and written through the module structs.
        float dur = 5f, lifetime = 5f, simSpeed = 1f, rate = 10f, radius = 1f, angle = 25f;
        MinMaxCurve size = 1f, speed = 5f;
        MinMaxGradient col = Color.white;
        bool looping = true, emitOn = true, shapeOn = true;
        int maxP = 1000;
        ParticleSystemShapeType shapeType = ParticleSystemShapeType.Cone;

        // Play state on the system's own clock (T), which stands still while paused.
        [System.NonSerialized] bool playing, paused;
        [System.NonSerialized] float shift, pauseT, playStart, segStart = -1f;
        readonly List<(float start, float end, float rate, float life)> segs = new List<(float, float, float, float)>();
        readonly List<(float death, int n)> bursts = new List<(float, int)>();

        float Now => Time.time * simSpeed;
        float T => paused ? pauseT : Now - shift;
        float EmitEnd => looping ? float.MaxValue : playStart + dur;
        bool Running => playing && T < EmitEnd;
        void Open() { if (playing && !paused && emitOn && segStart < 0f) segStart = Mathf.Min(T, EmitEnd); }
        void Close(float at)
        {
            if (segStart < 0f) return;
            float end = Mathf.Min(at, EmitEnd);
            if (end > segStart) segs.Add((segStart, end, rate, lifetime));
            segStart = -1f;
        }
        void Reseg() { if (segStart >= 0f) { Close(T); Open(); } }

        public int particleCount
        {
            get
            {
                float t = T, n = 0f;
                bursts.RemoveAll(b => b.death <= t);
                foreach (var b in bursts) n += b.n;
                segs.RemoveAll(s => s.end + s.life <= t);
                foreach (var s in segs) n += s.rate * Mathf.Max(0f, Mathf.Min(s.end, t) - Mathf.Max(s.start, t - s.life));
                if (segStart >= 0f) n += rate * Mathf.Max(0f, Mathf.Min(EmitEnd, t) - Mathf.Max(segStart, t - lifetime));
                return Mathf.Min(maxP, (int)n);
            }
        }
        /// <summary>
        /// withChildren is ignored here, so only this system counts; Unity also reports true while
        /// any child system is alive.
        /// </summary>
        public bool IsAlive(bool withChildren = true) => Running || particleCount > 0;
        public bool isPlaying => !paused && (Running || particleCount > 0);
        public bool isEmitting => !paused && Running && emitOn;
        public bool isPaused => paused;
        public bool isStopped => !paused && !Running && particleCount == 0;
        public float time
        {
            get { if (!playing) return 0f; float e = T - playStart; return looping ? e % dur : Mathf.Min(e, dur); }
            set { float t = T; Close(t); playStart = t - value; Open(); }
        }

        IEnumerable<ParticleSystem> Sys(bool children) => children ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        public void Play(bool withChildren = true) { foreach (var p in Sys(withChildren)) p.PlaySelf(); }
        void PlaySelf()
        {
            if (paused) { shift = Now - pauseT; paused = false; if (!playing) { playing = true; playStart = T; } Open(); return; }
            if (Running) return;
            Close(T); playing = true; playStart = T; Open();
        }
        public void Pause(bool withChildren = true) { foreach (var p in Sys(withChildren)) if (!p.paused) { p.pauseT = p.T; p.Close(p.pauseT); p.paused = true; } }
        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (var p in Sys(withChildren))
            {
                p.Close(p.T); p.playing = false;
                if (p.paused) { p.shift = p.Now - p.pauseT; p.paused = false; }
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) p.ClearSelf();
            }
        }
        public void Clear(bool withChildren = true) { foreach (var p in Sys(withChildren)) p.ClearSelf(); }
        void ClearSelf() { bursts.Clear(); segs.Clear(); if (segStart >= 0f) segStart = T; }
        public void Emit(int count) { if (count > 0) bursts.Add((T + lifetime, count)); }
        public void Simulate(float t, bool withChildren = true, bool restart = true)
        {
            foreach (var p in Sys(withChildren))
            {
                if (restart) { p.bursts.Clear(); p.segs.Clear(); p.segStart = -1f; p.paused = true; p.pauseT = 0f; p.playing = true; p.playStart = 0f; }
                else if (!p.paused) { p.pauseT = p.T; p.Close(p.pauseT); p.paused = true; }
                float from = p.pauseT, to = from + t;
                if (p.playing && p.emitOn) { p.segStart = from; p.Close(to); }
                p.pauseT = to;
            }
        }

        // Legacy (Unity 5) accessors.
        public float duration { get => dur; set => dur = value; }
        public bool loop { get => looping; set { Close(T); looping = value; Open(); } }
        public Color startColor { get => col.color; set => col = value; }
        public float startLifetime { get => lifetime; set { lifetime = value; Reseg(); } }
        public float startSize { get => size.constant; set => size = value; }
        public float startSpeed { get => speed.constant; set => speed = value; }
        public int maxParticles { get => maxP; set => maxP = value; }
        public float emissionRate { get => rate; set { rate = value; Reseg(); } }
        public bool enableEmission { get => emitOn; set => emission.SetOn(value); }
        public float playbackSpeed { get => simSpeed; set => main.SetSpeed(value); }

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);

        public struct MainModule
        {
            readonly ParticleSystem p;
            internal MainModule(ParticleSystem p) { this.p = p; }
            public float duration { get => p.dur; set => p.dur = value; }
            public bool loop { get => p.loop; set => p.loop = value; }
            /// <summary>
            /// Stores only the mean of a two-constant range, so every particle gets the same
            /// lifetime, unlike Unity, which picks a random value per particle within the range.
            /// </summary>
            public MinMaxCurve startLifetime { get => p.lifetime; set { p.lifetime = value.Mean; p.Reseg(); } }
            public MinMaxCurve startSize { get => p.size; set => p.size = value; }
            public MinMaxCurve startSpeed { get => p.speed; set => p.speed = value; }
            public MinMaxGradient startColor { get => p.col; set => p.col = value; }
            public int maxParticles { get => p.maxP; set => p.maxP = value; }
            /// <summary>
            /// Kept on the module struct itself, and each read of main makes a new struct, so a
            /// value set here is lost; Unity stores it on the system.
            /// </summary>
            public bool playOnAwake { get; set; }
            public float simulationSpeed { get => p.simSpeed; set => SetSpeed(value); }
            internal void SetSpeed(float s) { float t = p.T; p.simSpeed = s; if (!p.paused) p.shift = p.Now - t; }
        }
        public struct EmissionModule
        {
            readonly ParticleSystem p;
            internal EmissionModule(ParticleSystem p) { this.p = p; }
            public bool enabled { get => p.emitOn; set => SetOn(value); }
            internal void SetOn(bool on) { if (on == p.emitOn) return; p.Close(p.T); p.emitOn = on; p.Open(); }
            /// <summary>
            /// Only the mean rate is kept, and curves are reduced to constantMax, unlike Unity,
            /// which samples the rate curve over the system's duration.
            /// </summary>
            public MinMaxCurve rateOverTime { get => p.rate; set { p.rate = value.Mean; p.Reseg(); } }
            public MinMaxCurve rate { get => rateOverTime; set => rateOverTime = value; }
        }
        public struct ShapeModule
        {
            readonly ParticleSystem p;
            internal ShapeModule(ParticleSystem p) { this.p = p; }
            public bool enabled { get => p.shapeOn; set => p.shapeOn = value; }
            public ParticleSystemShapeType shapeType { get => p.shapeType; set => p.shapeType = value; }
            public float radius { get => p.radius; set => p.radius = value; }
            public float angle { get => p.angle; set => p.angle = value; }
        }
    }
}
