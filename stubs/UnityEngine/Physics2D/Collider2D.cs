// Stand-in for UnityEngine 2D colliders, not the engine.
using System;

namespace UnityEngine
{
    public sealed class PhysicsMaterial2D : Object
    {
        public float friction = 0.4f, bounciness;
        public PhysicsMaterial2D() { }
        public PhysicsMaterial2D(string name) { this.name = name; }
    }

    internal struct Shape2D
    {
        public Vector2 min, max, c; public float r; public bool circle;
        public static Shape2D Box(Vector2 min, Vector2 max) => new Shape2D { min = min, max = max, c = (min + max) * 0.5f };
        public static Shape2D Circle(Vector2 c, float r) => new Shape2D { min = c - new Vector2(r, r), max = c + new Vector2(r, r), c = c, r = r, circle = true };
        public Vector2 Closest(Vector2 p) => circle ? ((p - c).sqrMagnitude <= r * r ? p : c + (p - c).normalized * r) : Vector2.Max(min, Vector2.Min(max, p));
        public bool Contains(Vector2 p) => circle ? (p - c).sqrMagnitude <= r * r : p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y;
        public bool OverlapsCircle(Vector2 q, float qr) => circle ? (q - c).sqrMagnitude <= (r + qr) * (r + qr) : (Vector2.Max(min, Vector2.Min(max, q)) - q).sqrMagnitude <= qr * qr;
        public bool OverlapsBox(Vector2 a, Vector2 b) => circle ? (Vector2.Max(a, Vector2.Min(b, c)) - c).sqrMagnitude <= r * r : min.x <= b.x && max.x >= a.x && min.y <= b.y && max.y >= a.y;
        public bool Overlaps(Shape2D o, float slop) => o.circle ? OverlapsCircle(o.c, o.r + slop) : OverlapsBox(o.min - new Vector2(slop, slop), o.max + new Vector2(slop, slop));
    }

    public class Collider2D : Behaviour
    {
        [SerializeField] private bool m_IsTrigger;
        [SerializeField] private Vector2 m_Offset;
        [SerializeField] private PhysicsMaterial2D m_Material;
        [SerializeField] private float m_Density = 1f;
        [SerializeField] private bool m_UsedByEffector;
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        public Vector2 offset { get => m_Offset; set => m_Offset = value; }
        public PhysicsMaterial2D sharedMaterial { get => m_Material; set => m_Material = value; }
        public float density { get => m_Density; set => m_Density = value; }
        public bool usedByEffector { get => m_UsedByEffector; set => m_UsedByEffector = value; }
        public Rigidbody2D attachedRigidbody => gameObject != null ? GetComponentInParent<Rigidbody2D>() : null;
        internal virtual Shape2D Shape => Shape2D.Box((Vector2)transform.position + offset, (Vector2)transform.position + offset);
        public Bounds bounds
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy) return new Bounds();
                Shape2D s = Shape; var b = new Bounds(); float z = transform.position.z;
                b.SetMinMax(new Vector3(s.min.x, s.min.y, z), new Vector3(s.max.x, s.max.y, z));
                return b;
            }
        }
        internal bool Live
        {
            get
            {
                if (this == null || !enabled || gameObject == null || !gameObject.activeInHierarchy) return false;
                var rb = attachedRigidbody; return rb == null || rb.simulated;
            }
        }
        public bool OverlapPoint(Vector2 point) => Live && Shape.Contains(point);
        /// <summary>
        /// Unity answers from the contacts found at the last physics update, while this stub tests
        /// the two shapes as they are now, widened by defaultContactOffset, and ignores the layer
        /// matrix and IgnoreCollision pairs.
        /// </summary>
        public bool IsTouching(Collider2D other) => other != null && Live && other.Live && Shape.Overlaps(other.Shape, Physics2D.defaultContactOffset);
        public bool IsTouchingLayers() => IsTouchingLayers(Physics2D.AllLayers);
        public bool IsTouchingLayers(int layerMask)
        {
            if (!Live) return false;
            foreach (var c in Physics2D.LiveColliders())
                if (c != this && (layerMask & (1 << c.gameObject.layer)) != 0 && Shape.Overlaps(c.Shape, Physics2D.defaultContactOffset)) return true;
            return false;
        }
        internal Vector2 WorldPoint(Vector2 local) => transform.TransformPoint(new Vector3(local.x, local.y, 0f));
        internal Shape2D BoxOf(Vector2 center, Vector2 half)
        {
            Vector2 a = WorldPoint(center - half), b = WorldPoint(center + half), c = WorldPoint(new Vector2(center.x - half.x, center.y + half.y)), d = WorldPoint(new Vector2(center.x + half.x, center.y - half.y));
            return Shape2D.Box(Vector2.Min(Vector2.Min(a, b), Vector2.Min(c, d)), Vector2.Max(Vector2.Max(a, b), Vector2.Max(c, d)));
        }
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] private Vector2 m_Size = Vector2.one;
        [SerializeField] private float m_EdgeRadius;
        [SerializeField] private bool m_AutoTiling;
        public Vector2 size { get => m_Size; set => m_Size = value; }
        public float edgeRadius { get => m_EdgeRadius; set => m_EdgeRadius = value; }
        /// <summary>
        /// autoTiling is only stored here; in Unity it makes the collider follow the tiled size of
        /// the sprite.
        /// </summary>
        public bool autoTiling { get => m_AutoTiling; set => m_AutoTiling = value; }
        /// <summary>
        /// The box becomes the world-axis bounding box of its four transformed corners, so a
        /// rotated box covers more area than Unity's oriented box, and edgeRadius only widens it
        /// with square corners, where Unity rounds them.
        /// </summary>
        internal override Shape2D Shape => BoxOf(offset, m_Size * 0.5f + new Vector2(m_EdgeRadius, m_EdgeRadius));
    }

    public class CircleCollider2D : Collider2D
    {
        [SerializeField] private float m_Radius = 0.5f;
        public float radius { get => m_Radius; set => m_Radius = value; }
        internal override Shape2D Shape
        {
            get { Vector3 s = transform.lossyScale; return Shape2D.Circle(WorldPoint(offset), m_Radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y))); }
        }
    }

    public class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private bool m_IsTrigger;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
    }
}
