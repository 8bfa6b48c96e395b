// Stand-in for UnityEngine Physics2D (geometric queries, trigger/collision messages), not the engine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public struct RaycastHit2D
    {
        internal Vector2 m_Centroid, m_Point, m_Normal; internal float m_Distance, m_Fraction; internal Collider2D m_Collider;
        public Vector2 centroid { get => m_Centroid; set => m_Centroid = value; }
        public Vector2 point { get => m_Point; set => m_Point = value; }
        public Vector2 normal { get => m_Normal; set => m_Normal = value; }
        public float distance { get => m_Distance; set => m_Distance = value; }
        public float fraction { get => m_Fraction; set => m_Fraction = value; }
        public Collider2D collider => m_Collider;
        public Rigidbody2D rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
        public Transform transform { get { var rb = rigidbody; return rb != null ? rb.transform : m_Collider != null ? m_Collider.transform : null; } }
        public static implicit operator bool(RaycastHit2D hit) => hit.m_Collider != null;
        public int CompareTo(RaycastHit2D other) => m_Collider == null ? 1 : other.m_Collider == null ? -1 : m_Distance.CompareTo(other.m_Distance);
    }

    public class Physics2D
    {
        public const int IgnoreRaycastLayer = 4, DefaultRaycastLayers = -5, AllLayers = -1;
        public static Vector2 gravity = new Vector2(0f, -9.81f);
        public static bool queriesHitTriggers = true, queriesStartInColliders = true, callbacksOnDisable = true;
        public static float defaultContactOffset = 0.01f;
        private static readonly int[] layerIgnore = new int[32];
        private static readonly HashSet<Pair> ignoredPairs = new HashSet<Pair>();
        private static Dictionary<Pair, bool> contacts = new Dictionary<Pair, bool>();
        static Physics2D() { EngineHost.Resetting += ResetState; }
        private static void ResetState()
        {
            gravity = new Vector2(0f, -9.81f); queriesHitTriggers = queriesStartInColliders = callbacksOnDisable = true;
            Array.Clear(layerIgnore, 0, 32); ignoredPairs.Clear(); contacts.Clear();
        }

        private readonly struct Pair : IEquatable<Pair>
        {
            public readonly Collider2D a, b;
            public Pair(Collider2D a, Collider2D b) { this.a = a; this.b = b; }
            public bool Equals(Pair o) => (ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b)) || (ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a));
            public override bool Equals(object o) => o is Pair p && Equals(p);
            public override int GetHashCode() => RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) { layerIgnore[layer1] |= 1 << layer2; layerIgnore[layer2] |= 1 << layer1; }
            else { layerIgnore[layer1] &= ~(1 << layer2); layerIgnore[layer2] &= ~(1 << layer1); }
        }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => (layerIgnore[layer1] & (1 << layer2)) != 0;
        public static int GetLayerCollisionMask(int layer) => ~layerIgnore[layer];
        public static void SetLayerCollisionMask(int layer, int mask) { for (int i = 0; i < 32; i++) IgnoreLayerCollision(layer, i, (mask & (1 << i)) == 0); }
        public static void IgnoreCollision(Collider2D c1, Collider2D c2, bool ignore = true) { if (ignore) ignoredPairs.Add(new Pair(c1, c2)); else ignoredPairs.Remove(new Pair(c1, c2)); }
        public static bool GetIgnoreCollision(Collider2D c1, Collider2D c2) => ignoredPairs.Contains(new Pair(c1, c2));
        internal static bool Ignored(Collider2D a, Collider2D b) => GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer) || ignoredPairs.Contains(new Pair(a, b));

        internal static Collider2D[] LiveColliders() => Object.FindObjectsOfType<Collider2D>().Where(c => c.Live).ToArray();
        private static IEnumerable<Collider2D> Candidates(int mask, float minDepth, float maxDepth)
        {
            foreach (var c in LiveColliders())
            {
                if ((mask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && !queriesHitTriggers)) continue;
                float z = c.transform.position.z;
                if (z < minDepth || z > maxDepth) continue;
                yield return c;
            }
        }

        // Casts: a ray (half = 0, rad = 0), a circle (rad) or a box (half) swept from o along unit d.
        private static bool Sweep(Shape2D s, Vector2 o, Vector2 d, float max, float rad, Vector2 half, out float t, out Vector2 n)
        {
            t = 0f; n = -d;
            if (s.circle && half == Vector2.zero) return RayCircle(s.c, s.r + rad, o, d, max, out t, out n);
            Vector2 e = half + new Vector2(rad, rad), a = s.min - e, b = s.max + e;
            if (!RayBox(a, b, o, d, max, out t, out n)) return false;
            if (rad <= 0f || t == 0f) return true;
            Vector2 p = o + d * t;
            if ((p.x >= s.min.x && p.x <= s.max.x) || (p.y >= s.min.y && p.y <= s.max.y)) return true;
            Vector2 corner = new Vector2(p.x < s.min.x ? s.min.x : s.max.x, p.y < s.min.y ? s.min.y : s.max.y);
            return RayCircle(corner, rad, o, d, max, out t, out n);
        }
        private static bool RayCircle(Vector2 c, float r, Vector2 o, Vector2 d, float max, out float t, out Vector2 n)
        {
            t = 0f; n = -d; Vector2 m = o - c;
            float cc = Vector2.Dot(m, m) - r * r;
            if (cc <= 0f) return true;
            float bb = Vector2.Dot(m, d), disc = bb * bb - cc;
            if (bb > 0f || disc < 0f) return false;
            t = -bb - (float)Math.Sqrt(disc);
            if (t > max) return false;
            n = (o + d * t - c).normalized; return true;
        }
        private static bool RayBox(Vector2 a, Vector2 b, Vector2 o, Vector2 d, float max, out float t, out Vector2 n)
        {
            t = 0f; n = -d;
            if (o.x >= a.x && o.x <= b.x && o.y >= a.y && o.y <= b.y) return true;
            float t0 = float.NegativeInfinity, t1 = float.PositiveInfinity; Vector2 nn = Vector2.zero;
            for (int i = 0; i < 2; i++)
            {
                if (Math.Abs(d[i]) < 1E-12f) { if (o[i] < a[i] || o[i] > b[i]) return false; continue; }
                float u = (a[i] - o[i]) / d[i], v = (b[i] - o[i]) / d[i]; float sgn = -1f;
                if (u > v) { (u, v) = (v, u); sgn = 1f; }
                if (u > t0) { t0 = u; nn = Vector2.zero; nn[i] = sgn; }
                t1 = Math.Min(t1, v);
            }
            if (t0 > t1 || t0 < 0f || t0 > max) return false;
            t = t0; n = nn; return true;
        }

        private static List<RaycastHit2D> Cast(Vector2 origin, Vector2 direction, float distance, float rad, Vector2 half, int mask, float minDepth, float maxDepth)
        {
            var hits = new List<RaycastHit2D>();
            Vector2 d = direction.normalized;
            if (float.IsInfinity(distance) || distance > 1E+6f) distance = 1E+6f;
            if (distance < 0f) distance = 0f;
            foreach (var c in Candidates(mask, minDepth, maxDepth))
            {
                Shape2D s = c.Shape;
                if (!Sweep(s, origin, d, distance, rad, half, out float t, out Vector2 n)) continue;
                if (t == 0f && !queriesStartInColliders) continue;
                Vector2 cen = origin + d * t;
                Vector2 p = t == 0f ? (rad > 0f || half != Vector2.zero ? s.Closest(origin) : origin) : cen - new Vector2(n.x * (rad + half.x), n.y * (rad + half.y));
                hits.Add(new RaycastHit2D { m_Centroid = cen, m_Point = p, m_Normal = n, m_Distance = t, m_Fraction = distance > 0f ? t / distance : 0f, m_Collider = c });
            }
            hits.Sort((x, y) => x.m_Distance.CompareTo(y.m_Distance));
            return hits;
        }
        private static RaycastHit2D First(List<RaycastHit2D> h) => h.Count > 0 ? h[0] : default;
        private static int Fill<T>(List<T> src, T[] dst) { int n = Math.Min(src.Count, dst.Length); for (int i = 0; i < n; i++) dst[i] = src[i]; return n; }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
            => First(Cast(origin, direction, distance, 0f, Vector2.zero, layerMask, minDepth, maxDepth));
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
            => Cast(origin, direction, distance, 0f, Vector2.zero, layerMask, minDepth, maxDepth).ToArray();
        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
            => Fill(Cast(origin, direction, distance, 0f, Vector2.zero, layerMask, minDepth, maxDepth), results);
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
            => First(Cast(start, end - start, (end - start).magnitude, 0f, Vector2.zero, layerMask, minDepth, maxDepth));
        public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
            => Cast(start, end - start, (end - start).magnitude, 0f, Vector2.zero, layerMask, minDepth, maxDepth).ToArray();
        public static int LinecastNonAlloc(Vector2 start, Vector2 end, RaycastHit2D[] results, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
            => Fill(Cast(start, end - start, (end - start).magnitude, 0f, Vector2.zero, layerMask, minDepth, maxDepth), results);
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
            => First(Cast(origin, direction, distance, radius, Vector2.zero, layerMask, minDepth, maxDepth));
        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
            => Cast(origin, direction, distance, radius, Vector2.zero, layerMask, minDepth, maxDepth).ToArray();
        public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
            => Fill(Cast(origin, direction, distance, radius, Vector2.zero, layerMask, minDepth, maxDepth), results);
        /// <summary>
        /// Unity casts and overlaps the rotated box itself, while this stub uses the axis-aligned
        /// box around it. At 45 degrees, cos and sin are both about 0.707, so a 1 by 1 box gives
        /// half extents of (0.707 + 0.707) * 0.5 = 0.707, which makes a box about 1.41 by 1.41.
        /// </summary>
        private static Vector2 BoxHalf(Vector2 size, float angle)
        {
            float r = angle * Mathf.Deg2Rad, c = Math.Abs((float)Math.Cos(r)), s = Math.Abs((float)Math.Sin(r));
            return new Vector2(c * size.x + s * size.y, s * size.x + c * size.y) * 0.5f;
        }
        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
            => First(Cast(origin, direction, distance, 0f, BoxHalf(size, angle), layerMask, minDepth, maxDepth));
        public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
            => Cast(origin, direction, distance, 0f, BoxHalf(size, angle), layerMask, minDepth, maxDepth).ToArray();
        public static int BoxCastNonAlloc(Vector2 origin, Vector2 size, float angle, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
            => Fill(Cast(origin, direction, distance, 0f, BoxHalf(size, angle), layerMask, minDepth, maxDepth), results);

        private static List<Collider2D> Overlap(Func<Shape2D, bool> test, int mask, float minDepth, float maxDepth)
        {
            var res = new List<Collider2D>();
            foreach (var c in Candidates(mask, minDepth, maxDepth)) if (test(c.Shape)) res.Add(c);
            return res;
        }
        private static Collider2D FirstOf(List<Collider2D> l) => l.Count > 0 ? l[0] : null;
        private static Func<Shape2D, bool> Area(Vector2 a, Vector2 b) { Vector2 lo = Vector2.Min(a, b), hi = Vector2.Max(a, b); return s => s.OverlapsBox(lo, hi); }
        private static Func<Shape2D, bool> Box(Vector2 p, Vector2 size, float angle) { Vector2 h = BoxHalf(size, angle); return s => s.OverlapsBox(p - h, p + h); }
        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity) => FirstOf(Overlap(s => s.Contains(point), layerMask, minDepth, maxDepth));
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity) => Overlap(s => s.Contains(point), layerMask, minDepth, maxDepth).ToArray();
        public static int OverlapPointNonAlloc(Vector2 point, Collider2D[] results, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity) => Fill(Overlap(s => s.Contains(point), layerMask, minDepth, maxDepth), results);
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity) => FirstOf(Overlap(s => s.OverlapsCircle(point, radius), layerMask, minDepth, maxDepth));
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity) => Overlap(s => s.OverlapsCircle(point, radius), layerMask, minDepth, maxDepth).ToArray();
        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity) => Fill(Overlap(s => s.OverlapsCircle(point, radius), layerMask, minDepth, maxDepth), results);
        public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity) => FirstOf(Overlap(Area(pointA, pointB), layerMask, minDepth, maxDepth));
        public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity) => Overlap(Area(pointA, pointB), layerMask, minDepth, maxDepth).ToArray();
        public static int OverlapAreaNonAlloc(Vector2 pointA, Vector2 pointB, Collider2D[] results, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity) => Fill(Overlap(Area(pointA, pointB), layerMask, minDepth, maxDepth), results);
        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity) => FirstOf(Overlap(Box(point, size, angle), layerMask, minDepth, maxDepth));
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity) => Overlap(Box(point, size, angle), layerMask, minDepth, maxDepth).ToArray();
        public static int OverlapBoxNonAlloc(Vector2 point, Vector2 size, float angle, Collider2D[] results, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity) => Fill(Overlap(Box(point, size, angle), layerMask, minDepth, maxDepth), results);

        /// <summary>
        /// Contacts here come only from shape overlaps tested after each simulated body's Step, and
        /// Enter, Stay and Exit are found by comparing the new pair set with the one saved from the
        /// previous call. Unity takes its contacts from its own physics simulation.
        /// </summary>
        public static void FixedStep(float dt)
        {
            var live = LiveColliders();
            foreach (var body in Object.FindObjectsOfType<Rigidbody2D>()) if (body.simulated) body.Step(dt, live);
            int n = live.Length; var shapes = new Shape2D[n]; var rbs = new Rigidbody2D[n]; var moving = new List<int>();
            for (int i = 0; i < n; i++) { shapes[i] = live[i].Shape; rbs[i] = live[i].attachedRigidbody; if (Moving(rbs[i])) moving.Add(i); }
            var now = new Dictionary<Pair, bool>();
            foreach (int i in moving)
                for (int j = 0; j < n; j++)
                {
                    if (j == i || (j < i && Moving(rbs[j]))) continue;
                    Collider2D a = live[i], b = live[j]; Rigidbody2D ra = rbs[i], rb = rbs[j];
                    if (ReferenceEquals(ra, rb) || Ignored(a, b)) continue;
                    bool trig = a.isTrigger || b.isTrigger;
                    if (!trig && !Dynamic(ra) && !Dynamic(rb) && !ra.useFullKinematicContacts && !(rb != null && rb.useFullKinematicContacts)) continue;
                    if (shapes[i].Overlaps(shapes[j], trig ? 0f : defaultContactOffset)) now[new Pair(a, b)] = trig;
                }
            var prev = contacts; contacts = now;
            foreach (var kv in now) Notify(kv.Key, kv.Value, prev.ContainsKey(kv.Key) ? "Stay2D" : "Enter2D");
            foreach (var kv in prev)
                if (!now.ContainsKey(kv.Key) && (callbacksOnDisable || (kv.Key.a.Live && kv.Key.b.Live))) Notify(kv.Key, kv.Value, "Exit2D");
        }
        private static bool Moving(Rigidbody2D r) => r != null && r.bodyType != RigidbodyType2D.Static;
        private static bool Dynamic(Rigidbody2D r) => r != null && r.bodyType == RigidbodyType2D.Dynamic;
        private static void Notify(Pair p, bool trig, string phase)
        {
            if (trig) { Send(p.a, "OnTrigger" + phase, p.b); Send(p.b, "OnTrigger" + phase, p.a); }
            else { Send(p.a, "OnCollision" + phase, MakeCollision(p.a, p.b)); Send(p.b, "OnCollision" + phase, MakeCollision(p.b, p.a)); }
        }
        private static Collision2D MakeCollision(Collider2D self, Collider2D other)
        {
            Vector2 vs = Vel(self), vo = Vel(other);
            var cp = new ContactPoint2D { m_Collider = self, m_OtherCollider = other, m_RelativeVelocity = vo - vs };
            if (self != null && other != null && self.Live && other.Live)
            {
                Shape2D ss = self.Shape, so = other.Shape;
                Vector2 p = so.Closest(ss.c), q = ss.Closest(p);
                cp.m_Point = p; cp.m_Separation = -(q - p).magnitude;
                Vector2 n = ss.c - p; if (n.sqrMagnitude < 1E-10f) n = ss.c - so.c;
                cp.m_Normal = n.normalized;
            }
            // Each Collision2D carries a single contact point, taken from the closest points of
            // the two shapes, where Unity can report two contact points for one pair.
            return new Collision2D { m_Collider = other, m_OtherCollider = self, m_RelativeVelocity = vo - vs, m_Contacts = new[] { cp } };
        }
        private static Vector2 Vel(Collider2D c) { var r = c != null ? c.attachedRigidbody : null; return r != null ? r.velocity : Vector2.zero; }
        private static void Send(Collider2D target, string message, object arg)
        {
            if (target == null || target.gameObject == null) return;
            GameObject go = target.gameObject;
            go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            var rb = target.attachedRigidbody;
            if (rb != null && rb.gameObject != go) rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
