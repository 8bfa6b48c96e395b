/*
 * Moves a 2D object with its own fixed-point velocity instead of Unity's physics, advancing it by
 * NetTime's step each time Translate is called. For each step, Move picks one collision strategy:
 * directional probes with gravity and friction when a Phys2dCollision component is present,
 * otherwise a homing path while a target is set, otherwise a straight path with a circle cast and
 * an optional ricochet linecast. Whatever collider a strategy hits is kept in onCollisionCollider
 * and raised through onCollision after the new position is written. Movement settings are copied
 * from PhysicsAttributes on Awake, and AddForce or UpdateForce change velocity within the terminal
 * velocity cap.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System;

using Random = UnityEngine.Random;

[System.Serializable]
public class Rigidbody2DExtended : MonoBehaviour
{
    /// <summary>
    /// Serialized body properties; of these, the movement code in this class reads only Mass and
    /// GravityScale.
    /// </summary>
    [System.Serializable]
    private class RigidbodyAttributes
    {
        [FormerlySerializedAs("drag")]
        [SerializeField]
        private float linearDrag;
        [SerializeField]
        private float linearDragWiiU;
        [SerializeField]
        private float angularDrag;
        [SerializeField]
        private float gravityScale;
        [SerializeField]
        private float mass = 1f;
        [SerializeField]
        private bool isKinematic = true;
        [SerializeField]
        private bool isKinematicWiiU = true;
        [SerializeField]
        private RigidbodyInterpolation2D interpolate = RigidbodyInterpolation2D.None;
        [SerializeField]
        private RigidbodySleepMode2D sleepingMode = RigidbodySleepMode2D.StartAwake;
        [SerializeField]
        private CollisionDetectionMode2D collisionDetection = CollisionDetectionMode2D.None;

        [Tooltip("Position")]
        [SerializeField]
        private bool freezeX;
        [SerializeField]
        [Tooltip("Position")]
        private bool freezeY;
        [Tooltip("Rotation")]
        [SerializeField]
        private bool freezeZ = true;

        public float Mass
        {
            get
            {
                return mass;
            }
        }

        public float LinearDrag
        {
            get
            {
                return linearDrag;
            }
        }

        public float AngularDrag
        {
            get
            {
                return angularDrag;
            }
        }

        public float GravityScale
        {
            get
            {
                return gravityScale;
            }
        }

        public bool IsKinematic
        {
            get
            {
                return isKinematic;
            }
        }

        public RigidbodyInterpolation2D Interpolate
        {
            get
            {
                return interpolate;
            }
        }

        public RigidbodySleepMode2D SleepingMode
        {
            get
            {
                return sleepingMode;
            }
        }

        public CollisionDetectionMode2D CollisionDetection
        {
            get
            {
                return collisionDetection;
            }
        }

        public bool FreezeX
        {
            get
            {
                return freezeX;
            }
        }

        public bool FreezeY
        {
            get
            {
                return freezeY;
            }
        }

        public bool FreezeZ
        {
            get
            {
                return freezeZ;
            }
        }
    }

    public delegate void CollisionEvent(Collider2D aCollider);

    /// <summary>
    /// Move invokes target-loss handlers with no argument, so aTarget arrives as null.
    /// </summary>
    public delegate void TrackingEvent(GameObject aTarget = null);

    [SerializeField]
    private RigidbodyAttributes attributes;
    [SerializeField]
    private LayerMask collisionLayers;

    [ReadOnly]
    [SerializeField]
    private Collider2D onCollisionCollider; // Cache variable for event invocation when netnodes are present.

    /// <summary>
    /// While true, Translate does nothing; PooledTimedDestroy clears it on repool.
    /// </summary>
    private bool locked;
    /// <summary>
    /// Held in units per second; Move scales it by NetTime.deltaTime32 to get the step.
    /// </summary>
    private FixedVector2 velocity = FixedVector2.zero;

    private Phys2dCollision phys2dCollision;

    private PhysicsAttributes.Settings settings;

    /// <summary>
    /// Holds the instance ID of the last collider reported by the ricochet and tracking checks, so
    /// the same collider isn't reported on consecutive steps; -1 after ResetVelocity means none.
    /// </summary>
    private int lastHitColliderId;

    // Seeking tracking.
    private float trackingTime;
    private float trackingSpeed;
    /// <summary>
    /// Seconds of accumulated step time before homing begins; trackingTime counts up to it.
    /// </summary>
    private float trackingDelay;
    private GameObject target;
    private Health targetHealth;
    private Transform targetTransform;
    private bool tracking;

    private bool initialized;

    /// <summary>
    /// Allocated with one slot only when there is no Phys2dCollision, so it holds at most the
    /// single ricochet hit kept for TranslationRaycast.
    /// </summary>
    private RaycastHit2D[] translationRaycast;
    /// <summary>
    /// Shared by every instance as a no-allocation buffer for circle casts; hits beyond 64 are not
    /// returned.
    /// </summary>
    private static RaycastHit2D[] raycastHitArray = new RaycastHit2D[64];

    public event CollisionEvent onCollision;
    public event TrackingEvent onTargetLost;

    public LayerMask CollisionLayers
    {
        get
        {
            return collisionLayers;
        }
        set
        {
            collisionLayers = value;
        }
    }

    public PhysicsAttributes.Settings Settings
    {
        get
        {
            return settings;
        }
    }

    /// <summary>
    /// Probes 1.5 times the requested distance, e.g. 2 becomes 3. Without a Phys2dCollision the
    /// result stays the default hit, whose collider is null, so the method returns false.
    /// </summary>
    public bool CheckDirection(DIRECTION aDirection, float aDistance, out RaycastHit2D aRaycastCollision)
    {
        RaycastHit2D collision = new RaycastHit2D();
        aRaycastCollision = collision;

        if(phys2dCollision != null)
        {
            switch(aDirection)
            {
                case DIRECTION.up:
                    aRaycastCollision = phys2dCollision.CheckDirection(aDistance * 1.5f, (int)collisionLayers, phys2dCollision.TopPacket);
                    break;

                case DIRECTION.left:
                    aRaycastCollision = phys2dCollision.CheckDirection(aDistance * 1.5f, (int)collisionLayers, phys2dCollision.LeftPacket);
                    break;

                case DIRECTION.right:
                    aRaycastCollision = phys2dCollision.CheckDirection(aDistance * 1.5f, (int)collisionLayers, phys2dCollision.RightPacket);
                    break;

                case DIRECTION.down:
                    aRaycastCollision = phys2dCollision.CheckDirection(aDistance * 1.5f, (int)collisionLayers, phys2dCollision.BottomPacket);
                    break;
            }
        }

        return aRaycastCollision.collider != null;
    }

    public Phys2dCollision Phys2d
    {
        get
        {
            return phys2dCollision;
        }
    }

    public FixedVector2 Velocity
    {
        get
        {
            return velocity;
        }
    }

    public bool Locked
    {
        set
        {
            locked = value;
        }
        get
        {
            return locked;
        }
    }

    /// <summary>
    /// Valid only on bodies without a Phys2dCollision, since the array exists only then.
    /// </summary>
    public RaycastHit2D TranslationRaycast
    {
        get
        {
            return translationRaycast[0];
        }
    }

    public GameObject Target
    {
        get
        {
            return target;
        }
    }

    void Awake()
    {
        Initialize();
    }

    private void Initialize()
    {
        // Whether a Phys2dCollision is found here decides which collision path Move uses, since
        // phys2dCollision is set nowhere else.
        if(!initialized)
        {
            phys2dCollision = GetComponent<Phys2dCollision>();

            if(phys2dCollision != null)
            {
                phys2dCollision.Initialize(gameObject);
            }
            else
            {
                // Initialize a fall back raycast for ricochet path based collision.
                translationRaycast = new RaycastHit2D[1];
            }

            // Starts from defaults and copies the component's values when one exists, so a body
            // without PhysicsAttributes still has a radius, friction and cap.
            settings = new PhysicsAttributes.Settings();
            var attribs = GetComponent<PhysicsAttributes>();

            if(attribs != null)
            {
                settings.Copy(attribs.settings);
            }
        }
    }

    /// <summary>
    /// Sets this rigidbody 2dExtended to track a target.
    /// </summary>
    /// <param name="aObject">A object.</param>
    /// <param name="aTrackingSpeed">Tracking speed. Not used in physics based collision.</param>
    public void SetTarget(GameObject aObject, float aTrackingSpeed = 1.0f, float aTrackingDelay = 0.0f, System.Action<GameObject> aTrackingAction = null)
    {
        tracking = true;
        target = aObject;
        // The target needs a Health component, because the tracking check reads isDead without a
        // null check.
        targetHealth = aObject.GetComponent<Health>();
        targetTransform = aObject.transform;
        trackingSpeed = aTrackingSpeed;
        trackingDelay = aTrackingDelay;

        if(aTrackingAction != null)
        {
            // Each call with an action subscribes it again, so handlers accumulate across calls.
            onTargetLost += aTrackingAction.Invoke;
        }
    }

    public void AddForce(FixedVector2 aVelocityForce)
    {
        if(attributes != null)
        {
            // The force is divided by the frame rate and by mass; e.g. with FrameRate 60 and mass
            // 2, a force of (60, 0) adds 0.5 to velocity.x. Nothing happens when attributes is
            // null.
            velocity += aVelocityForce / NetControllerImpl.FrameRate / attributes.Mass;

            // Cap at terminal velocity.
            FixedVector2 terminalVelocity = settings.TerminalVelocity;
            // Each axis is clamped separately, so with the default cap of 25 a velocity of (30,
            // -40) becomes (25, -25).
            velocity.x = FixedMath.Clamp(velocity.x, -terminalVelocity.x, terminalVelocity.x);
            velocity.y = FixedMath.Clamp(velocity.y, -terminalVelocity.y, terminalVelocity.y);
        }
    }

    public void UpdateForce(FixedVector2 aVelocityForce)
    {
        if(attributes != null)
        {
            // Replaces velocity outright rather than adding to it, still under the same per-axis
            // cap.
            velocity = aVelocityForce;

            // Cap at terminal velocity.
            FixedVector2 terminalVelocity = settings.TerminalVelocity;
            velocity.x = FixedMath.Clamp(velocity.x, -terminalVelocity.x, terminalVelocity.x);
            velocity.y = FixedMath.Clamp(velocity.y, -terminalVelocity.y, terminalVelocity.y);
        }
    }

    public void ResetVelocity()
    {
        velocity = FixedVector2.zero;

        if(translationRaycast != null)
        {
            translationRaycast[0] = new RaycastHit2D();
        }

        // Resetting these lets the next hit on the same collider be reported again and restarts
        // the tracking delay; the target and the onTargetLost handlers are kept.
        lastHitColliderId = -1;
        tracking = false;
        trackingTime = 0;
    }

    public void Translate()
    {
        if(!locked)
        {
            // A body with a Phys2dCollision moves even at zero velocity so that gravity and ground
            // checks keep running; a path-based body at rest skips all work.
            if(velocity != FixedVector2.zero || phys2dCollision != null)
            {
                Move();
            }
        }
    }

    private void Move()
    {
        FixedVector2 currentPosition = transform.position;
        // E.g. velocity (10, 0) and a step of 0.02 seconds put newPosition 0.2 units to the right.
        FixedVector2 newPosition = currentPosition + velocity * NetTime.deltaTime32;

        // Re-acquire objects
        if(tracking && target == null)
        {
            // Handlers may call SetTarget to pick a new target; only if none did is tracking
            // turned off below.
            if(onTargetLost != null)
            {
                onTargetLost.Invoke();
            }

            if(target == null)
            {
                tracking = false;
            }
        }

        // Phys2dCollision takes priority over tracking, so a body with one never takes the homing
        // path.
        if(phys2dCollision != null)
        {
            transform.position = (Vector3)CheckPhys2dBasedCollision(currentPosition, newPosition);
        }
        else if(tracking)
        {
            transform.position = (Vector3)CheckTrackingPathBasedCollision(currentPosition, newPosition);
        }
        else
        {
            transform.position = (Vector3)CheckPathBasedCollision(currentPosition, newPosition);
        }

        // Handle cached/delayed on collision invocation for netnodes.
        if(onCollisionCollider != null && onCollision != null)
        {
            // Fired only after the new position is written, so handlers see the moved body.
            onCollision(onCollisionCollider);
            onCollisionCollider = null;
        }
    }

    /// <summary>
    /// Resolves x and then y against Phys2dCollision probes, snapping to contacts and adjusting
    /// velocity. It then applies either ground friction, if the y probe hit, or gravity and air
    /// drag. When both axes hit, onCollisionCollider ends up as the y collider.
    /// </summary>
    private FixedVector2 CheckPhys2dBasedCollision(FixedVector2 aCurrentPosition, FixedVector2 aNewPosition)
    {
        FixedVector2 checkPosition = aNewPosition;
        onCollisionCollider = null;

        RaycastHit2D collision = new RaycastHit2D();

        // Velocity X
        Fixed32 xDistance = FixedMath.Abs(aNewPosition.x - aCurrentPosition.x);
        // Small horizontal steps still look ahead a minimum of 5 units per second of frame time, so
        // contacts are caught when barely moving.
        float lookDistance = xDistance < 1.0f ? 5.0f * NetTime.deltaTime32 : (float)xDistance;

        // With zero horizontal velocity no horizontal probe is made, and collision stays the empty
        // default.
        if(velocity.x > 0)
        {
            collision = phys2dCollision.CheckDirection(lookDistance, (int)collisionLayers, phys2dCollision.RightPacket);
        }
        else if(velocity.x < 0)
        {
            collision = phys2dCollision.CheckDirection(lookDistance, (int)collisionLayers, phys2dCollision.LeftPacket);
        }

        if(collision.collider != null)
        {
            onCollisionCollider = collision.collider;
            // Compares the hit point to the current position so that only contacts ahead in the
            // direction of travel stop the body.
            Fixed32 sign = FixedMath.Sign((Fixed32)(collision.point.x - transform.position.x));

            // When positioned close enough to a collider, the direction check doesn't seem to work.
            // If that case happens, automatically use the velocity as a sign and keep colliding if need be.
            if(sign == 0)
            {
                sign = FixedMath.Sign(velocity.x);
            }

            if(sign == FixedMath.Sign(velocity.x))
            {
                // A face whose normal is plus or minus 1 on x is a wall, so the body snaps flush
                // against it and stops; e.g. moving right with a hit at x 10 and extents.x 0.5
                // puts x at 9.5. Any other normal reflects velocity and keeps half of its x
                // component.
                if(Mathf.Approximately(collision.normal.x, 1.0f) || Mathf.Approximately(collision.normal.x, -1.0f))
                {
                    checkPosition.x = (Fixed32)collision.point.x + -sign * (Fixed32)phys2dCollision.Extents.x;
                    velocity.x = 0.0f;
                }
                else
                {
                    // Bounce?
                    FixedVector2 reflect = FixedVector2.Reflect(velocity, collision.normal);
                    velocity.x = reflect.x / 2;
                }
            }
        }

        // Velocity Y
        Fixed32 yDistance = FixedMath.Abs(aNewPosition.y - aCurrentPosition.y);
        lookDistance = yDistance < 1.0f ? 5.0f * NetTime.deltaTime32 : (float)yDistance;

        // Zero vertical velocity falls through to the downward probe, so a resting body keeps
        // detecting the ground under it.
        if(velocity.y > 0)
        {
            collision = phys2dCollision.CheckDirection(lookDistance, (int)collisionLayers, phys2dCollision.TopPacket);
        }
        else
        {
            collision = phys2dCollision.CheckDirection(lookDistance, (int)collisionLayers, phys2dCollision.BottomPacket);
        }

        if(collision.collider != null)
        {
            onCollisionCollider = collision.collider;
            Fixed32 sign = FixedMath.Sign((Fixed32)(collision.point.y - transform.position.y));

            if(sign == 0)
            {
                sign = FixedMath.Sign(velocity.y);
            }

            if(sign == FixedMath.Sign(velocity.y))
            {
                // Unlike x, y always snaps to the contact before the normal is examined.
                checkPosition.y = (Fixed32)collision.point.y + -sign * (Fixed32)phys2dCollision.Extents.y;

                if(Mathf.Approximately(collision.normal.y, 1.0f) || Mathf.Approximately(collision.normal.y, -1.0f))
                {
                    // On a flat face, hitting a ceiling while rising sets a small downward speed
                    // so the body starts falling; landing or resting zeroes it.
                    velocity.y = velocity.y > 0 ? -0.100f : 0;
                }
                else
                {
                    FixedVector2 reflect = FixedVector2.Reflect(velocity, collision.normal);
                    velocity.y = reflect.y / 2;
                }
            }

            // Handle ground friction.
            if(velocity.x > 0)
            {
                // Friction runs on any vertical contact, ahead or not, and reduces speed toward
                // zero without crossing it; e.g. friction 9 and a 0.02 s step remove 0.18 per
                // step.
                velocity.x = FixedMath.Clamp(velocity.x - (Fixed32)settings.Friction * NetTime.deltaTime32, 0, velocity.x);
            }
            else if(velocity.x < 0)
            {
                velocity.x = FixedMath.Clamp(velocity.x + (Fixed32)settings.Friction * NetTime.deltaTime32, velocity.x, 0);
            }
        }
        else
        {
            // Airborne gravity per step is mass times gravityScale / 2 times the step times 30;
            // e.g. mass 1, scale 2 and a 0.02 s step give -0.6, clamped to the vertical cap.
            velocity.y = FixedMath.Clamp
            (
                velocity.y - (Fixed32)attributes.Mass * ((Fixed32)attributes.GravityScale / 2) * NetTime.deltaTime32 * 30.0f,
                -settings.TerminalVelocity.y,
                settings.TerminalVelocity.y
            );

            if(velocity.x > 0)
            {
                // Air drag lowers horizontal speed toward zero by mass times the step, e.g. 0.02
                // per step at mass 1 and 0.02 s.
                velocity.x = FixedMath.Clamp(velocity.x - (Fixed32)attributes.Mass * NetTime.deltaTime32, 0, velocity.x);
            }
            else if(velocity.x < 0)
            {
                velocity.x = FixedMath.Clamp(velocity.x + (Fixed32)attributes.Mass * NetTime.deltaTime32, velocity.x, 0);
            }
        }

        return checkPosition;
    }

    /// <summary>
    /// Used for untracked bodies without a Phys2dCollision. The circle cast runs after the ricochet
    /// linecast and, when it hits, overrides the linecast's position and collider.
    /// </summary>
    private FixedVector2 CheckPathBasedCollision(FixedVector2 aCurrentPosition, FixedVector2 aNewPosition)
    {
        FixedVector2 checkPosition = aNewPosition;
        onCollisionCollider = null;
        RaycastHit2D[] rayHits = translationRaycast;

        if(settings.Ricochets)
        {
            // Linecast for 2D Ricochet systems
            int length = Physics2D.LinecastNonAlloc(aCurrentPosition, aNewPosition, rayHits, settings.RicochetLayerMask);

            // The one-slot buffer holds at most one hit, and a collider already reported on the
            // previous hit is ignored so a ricochet against the same surface isn't raised again.
            if(length > 0)
            {
                RaycastHit2D bestHit = NetTools.FindBestHit(rayHits, length);
                int id = bestHit.collider.GetInstanceID();

                if(id != lastHitColliderId)
                {
                    lastHitColliderId = id;
                    onCollisionCollider = bestHit.collider;
                    checkPosition = (FixedVector2)bestHit.point;
                    // Stored so that TranslationRaycast exposes the accepted ricochet hit.
                    rayHits[0] = bestHit;
                }
            }
        }

        // Circlecast.
        int count = Physics2D.CircleCastNonAlloc(aCurrentPosition, settings.Radius, velocity.normalized, raycastHitArray, (float)FixedVector2.Distance(aCurrentPosition, aNewPosition), collisionLayers);

        // The cast sweeps a circle of settings.Radius along the velocity direction, for the length
        // of this step, on collisionLayers; unlike the linecast, it reports repeat colliders too.
        if(count > 0)
        {
            RaycastHit2D hit = NetTools.FindBestHit(raycastHitArray, count);
            onCollisionCollider = hit.collider;
            checkPosition = (FixedVector2)hit.point;
        }

        return checkPosition;
    }

    private FixedVector2 CheckTrackingPathBasedCollision(FixedVector2 aCurrentPosition, FixedVector2 aNewPosition)
    {
        FixedVector2 checkPosition = aNewPosition;
        onCollisionCollider = null;

        // Until trackingDelay elapses the body keeps its straight step. After that it moves from
        // its current position toward the target at trackingSpeed per second, e.g. speed 5 and a
        // 0.02 s step give 0.1 units. With a dead target the straight step becomes the goal, still
        // capped by that speed.
        if(trackingTime >= trackingDelay)
        {
            if(!targetHealth.isDead)
            {
                checkPosition = (FixedVector2)targetTransform.position;
            }
            
            checkPosition = FixedVector2.MoveTowards((FixedVector2)transform.position, checkPosition, (Fixed32)trackingSpeed * NetTime.deltaTime32);
        }
        else
        {
            trackingTime += (float)NetTime.deltaTime32;
        }

        // The cast still follows velocity's direction and the straight-step length, not the homing
        // move, and it skips a collider reported on the previous hit.
        int count = Physics2D.CircleCastNonAlloc(aCurrentPosition, settings.Radius, velocity.normalized, raycastHitArray, (float)FixedVector2.Distance(aCurrentPosition, aNewPosition), collisionLayers);

        if(count > 0)
        {
            RaycastHit2D hit = NetTools.FindBestHit(raycastHitArray, count);
            int id = hit.collider.GetInstanceID();

            if(id != lastHitColliderId)
            {
                lastHitColliderId = id;
                onCollisionCollider = hit.collider;
                checkPosition = (FixedVector2)hit.point;
            }
        }

        return checkPosition;
    }

    private void OnDrawGizmos()
    {
        // Fetch default info from component when in the editor.
        if(settings == null)
        {
            // Awake has not run in the editor, so the component's settings object is used directly
            // instead of a copy.
            PhysicsAttributes attribs = GetComponent<PhysicsAttributes>();

            if(attribs != null)
            {
                settings = attribs.settings;
            }
        }

        if(settings != null)
        {
            Gizmos.DrawWireSphere(transform.position, settings.Radius);
        }
    }
}
