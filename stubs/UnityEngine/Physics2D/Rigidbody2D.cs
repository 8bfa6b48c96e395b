// Stand-in for UnityEngine Rigidbody2D and collision data, not the engine.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
    [Flags] public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }
    public enum RigidbodyInterpolation2D { None = 0, Interpolate = 1, Extrapolate = 2 }
    public enum RigidbodySleepMode2D { NeverSleep = 0, StartAwake = 1, StartAsleep = 2 }
    public enum CollisionDetectionMode2D { None = 0, Discrete = 0, Continuous = 1 }
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public sealed class Rigidbody2D : Component
    {
        [SerializeField] private Vector2 m_Velocity;
        [SerializeField] private float m_AngularVelocity, m_Mass = 1f, m_LinearDrag, m_AngularDrag = 0.05f, m_GravityScale = 1f;
        [SerializeField] private RigidbodyType2D m_BodyType;
        [SerializeField] private RigidbodyConstraints2D m_Constraints;
        [SerializeField] private RigidbodyInterpolation2D m_Interpolate;
        [SerializeField] private RigidbodySleepMode2D m_SleepingMode = RigidbodySleepMode2D.StartAwake;
        [SerializeField] private CollisionDetectionMode2D m_CollisionDetection;
        [SerializeField] private bool m_Simulated = true, m_UseFullKinematicContacts;
        private bool sleeping, asleepSet, hasMovePos, hasMoveRot;
        private Vector2 force, movePos; private float torque, moveRot;

        public Vector2 velocity { get => m_Velocity; set { m_Velocity = value; WakeUp(); } }
        public float angularVelocity { get => m_AngularVelocity; set { m_AngularVelocity = value; WakeUp(); } }
        public float mass { get => m_Mass; set => m_Mass = Math.Max(value, 0.0001f); }
        public float drag { get => m_LinearDrag; set => m_LinearDrag = value; }
        public float angularDrag { get => m_AngularDrag; set => m_AngularDrag = value; }
        public float gravityScale { get => m_GravityScale; set => m_GravityScale = value; }
        public RigidbodyType2D bodyType { get => m_BodyType; set => m_BodyType = value; }
        public bool isKinematic { get => m_BodyType == RigidbodyType2D.Kinematic; set => m_BodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        public RigidbodyConstraints2D constraints { get => m_Constraints; set => m_Constraints = value; }
        public bool freezeRotation
        {
            get => (m_Constraints & RigidbodyConstraints2D.FreezeRotation) != 0;
            set => m_Constraints = value ? m_Constraints | RigidbodyConstraints2D.FreezeRotation : m_Constraints & ~RigidbodyConstraints2D.FreezeRotation;
        }
        public RigidbodyInterpolation2D interpolation { get => m_Interpolate; set => m_Interpolate = value; }
        public RigidbodySleepMode2D sleepMode { get => m_SleepingMode; set => m_SleepingMode = value; }
        public CollisionDetectionMode2D collisionDetectionMode { get => m_CollisionDetection; set => m_CollisionDetection = value; }
        public bool simulated { get => m_Simulated; set => m_Simulated = value; }
        public bool useFullKinematicContacts { get => m_UseFullKinematicContacts; set => m_UseFullKinematicContacts = value; }
        /// <summary>
        /// The getter and setter go straight to the Transform in this stub, so a new position shows
        /// at once, unlike Unity, where the body's position reaches the Transform only after the
        /// next simulation step.
        /// </summary>
        public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }
        public float rotation { get => transform.eulerAngles.z; set => transform.rotation = Quaternion.Euler(0f, 0f, value); }
        /// <summary>
        /// This stub gives the body's position, unlike Unity, which derives the centre of mass from
        /// the attached colliders' shapes and densities.
        /// </summary>
        public Vector2 worldCenterOfMass => position;
        public void MovePosition(Vector2 p) { movePos = p; hasMovePos = true; }
        public void MoveRotation(float angle) { moveRot = angle; hasMoveRot = true; }
        public void AddForce(Vector2 f) => AddForce(f, ForceMode2D.Force);
        public void AddForce(Vector2 f, ForceMode2D mode) { if (mode == ForceMode2D.Force) force += f; else m_Velocity += f / m_Mass; WakeUp(); }
        public void AddRelativeForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force) => AddForce(transform.rotation * (Vector3)f, mode);
        public void AddTorque(float t) => AddTorque(t, ForceMode2D.Force);
        /// <summary>
        /// An impulse torque is divided by mass in this stub, and so is the per-step torque below,
        /// unlike Unity, which divides by the body's rotational inertia.
        /// </summary>
        public void AddTorque(float t, ForceMode2D mode) { if (mode == ForceMode2D.Force) torque += t; else m_AngularVelocity += t / m_Mass * Mathf.Rad2Deg; WakeUp(); }
        public void Sleep() { sleeping = true; asleepSet = true; }
        public void WakeUp() { sleeping = false; asleepSet = true; }
        /// <summary>
        /// In this stub a body sleeps only after Sleep() or when it starts in StartAsleep mode,
        /// unlike Unity, which also puts bodies to sleep once they come to rest.
        /// </summary>
        public bool IsSleeping() => asleepSet ? sleeping : m_SleepingMode == RigidbodySleepMode2D.StartAsleep;
        public bool IsAwake() => !IsSleeping();
        public bool IsTouching(Collider2D c)
        {
            foreach (var own in GetComponentsInChildren<Collider2D>()) if (own.attachedRigidbody == this && own.IsTouching(c)) return true;
            return false;
        }
        public bool OverlapPoint(Vector2 p)
        {
            foreach (var own in GetComponentsInChildren<Collider2D>()) if (own.attachedRigidbody == this && own.OverlapPoint(p)) return true;
            return false;
        }

        internal void Step(float dt, Collider2D[] live)
        {
            if (m_BodyType == RigidbodyType2D.Static) { force = Vector2.zero; torque = 0f; return; }
            if (hasMovePos) { hasMovePos = false; position = movePos; }
            if (hasMoveRot) { hasMoveRot = false; rotation = moveRot; }
            if (IsSleeping()) return;
            bool dyn = m_BodyType == RigidbodyType2D.Dynamic;
            if (dyn)
            {
                m_Velocity += (Physics2D.gravity * m_GravityScale + force / m_Mass) * dt;
                m_Velocity *= 1f / (1f + dt * m_LinearDrag);
                m_AngularVelocity += torque / m_Mass * Mathf.Rad2Deg * dt;
                m_AngularVelocity *= 1f / (1f + dt * m_AngularDrag);
            }
            force = Vector2.zero; torque = 0f;
            if ((m_Constraints & RigidbodyConstraints2D.FreezePositionX) != 0) m_Velocity.x = 0f;
            if ((m_Constraints & RigidbodyConstraints2D.FreezePositionY) != 0) m_Velocity.y = 0f;
            if (freezeRotation) m_AngularVelocity = 0f;
            Vector2 d = m_Velocity * dt;
            if (dyn && d != Vector2.zero) d = Blocked(d, live);
            if (d != Vector2.zero) transform.position += new Vector3(d.x, d.y, 0f);
            if (m_AngularVelocity != 0f) rotation += m_AngularVelocity * dt;
        }

        /// <summary>
        /// This stub stops a dynamic body's move along each axis at the edge of other non-trigger
        /// colliders and zeroes its velocity on that axis. It has no pushing, friction or bounce,
        /// unlike Unity's contact solver.
        /// </summary>
        private Vector2 Blocked(Vector2 d, Collider2D[] live)
        {
            const float eps = 1E-4f;
            var mine = live.Where(c => !c.isTrigger && c.attachedRigidbody == this);
            var others = live.Where(c => !c.isTrigger && c.attachedRigidbody != this);
            Vector2 shift = Vector2.zero;
            for (int axis = 0; axis < 2; axis++)
            {
                float m = d[axis]; if (m == 0f) continue; int o = 1 - axis;
                foreach (var a in mine)
                {
                    Shape2D sa = a.Shape; sa.min += shift; sa.max += shift;
                    foreach (var b in others)
                    {
                        if (Physics2D.Ignored(a, b)) continue;
                        Shape2D sb = b.Shape;
                        if (sa.min[o] >= sb.max[o] - eps || sa.max[o] <= sb.min[o] + eps) continue;
                        if (m > 0f && sa.max[axis] <= sb.min[axis] + eps) m = Math.Min(m, Math.Max(0f, sb.min[axis] - sa.max[axis]));
                        else if (m < 0f && sa.min[axis] >= sb.max[axis] - eps) m = Math.Max(m, Math.Min(0f, sb.max[axis] - sa.min[axis]));
                    }
                }
                if (m != d[axis]) m_Velocity[axis] = 0f;
                shift[axis] = m;
            }
            return shift;
        }
    }

    public struct ContactPoint2D
    {
        internal Vector2 m_Point, m_Normal, m_RelativeVelocity; internal float m_Separation; internal Collider2D m_Collider, m_OtherCollider;
        public Vector2 point => m_Point;
        public Vector2 normal => m_Normal;
        public Vector2 relativeVelocity => m_RelativeVelocity;
        public float separation => m_Separation;
        public Collider2D collider => m_Collider;
        public Collider2D otherCollider => m_OtherCollider;
        public Rigidbody2D rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
        public Rigidbody2D otherRigidbody => m_OtherCollider != null ? m_OtherCollider.attachedRigidbody : null;
        public bool enabled => true;
    }

    public class Collision2D
    {
        internal Collider2D m_Collider, m_OtherCollider; internal Vector2 m_RelativeVelocity; internal ContactPoint2D[] m_Contacts;
        public Collider2D collider => m_Collider;
        public Collider2D otherCollider => m_OtherCollider;
        public Rigidbody2D rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
        public Rigidbody2D otherRigidbody => m_OtherCollider != null ? m_OtherCollider.attachedRigidbody : null;
        public Transform transform => rigidbody != null ? rigidbody.transform : m_Collider != null ? m_Collider.transform : null;
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : m_Collider != null ? m_Collider.gameObject : null;
        public Vector2 relativeVelocity => m_RelativeVelocity;
        public bool enabled => true;
        /// <summary>
        /// This stub hands back its own array, so edits by the caller change this collision, unlike
        /// Unity, which returns a new copy on each call.
        /// </summary>
        public ContactPoint2D[] contacts => m_Contacts;
        public int contactCount => m_Contacts.Length;
        public ContactPoint2D GetContact(int index) => m_Contacts[index];
        public int GetContacts(ContactPoint2D[] contacts) { int n = Math.Min(contacts.Length, m_Contacts.Length); Array.Copy(m_Contacts, contacts, n); return n; }
    }
}
