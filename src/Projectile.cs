/*
 * An abstract base for pooled projectiles. Initialize routes the rigidbody's collision event to
 * HitCheck, which subclasses override to apply damage and effects. Each Launch overload clears
 * hitSomething, and the directional ones record the shooter and apply force. The variants that
 * take an origin first linecast from that origin to the current position. If something lies in
 * between, they call HitCheck at once instead of adding force. Damage is filtered by damageLayers,
 * and explosions come from pools looked up by prefab.
 */
using UnityEngine;
using UnityEngine.Serialization;
using Rewired;

public abstract class Projectile : PooledTimedDestroy
{
    [SerializeField, FormerlySerializedAs("collisionLayers")] protected LayerMask damageLayers = default(LayerMask);
    public int defaultDamage;
    public GameObject dotObject;
    public string dotKey;
    public Health.DamageTYPE damageType = Health.DamageTYPE.none;
    public GameObject explosionPrefab;
    [HideInInspector]
    public GameObject shooter;
    protected bool hitSomething;

    public bool HitSomething
    {
        get { return hitSomething; }
    }

    public override void Initialize()
    {
        base.Initialize();
        // Collisions reach HitCheck only after Initialize has subscribed it.
        Rigidbody.onCollision += HitCheck;
    }

    protected void AttemptToDamage(Collider2D aCollider) { AttemptToDamage(aCollider, defaultDamage); }
    protected void AttemptToDamage(Collider2D aCollider, int aDamage)
    {
        // A layer is in the mask when its bit is set: layer 8 tests 1<<8 = 256.
        if ((damageLayers.value & (1 << aCollider.gameObject.layer)) != 0)
        {
            Health otherHealth = aCollider.gameObject.GetComponent<Health>();
            if (otherHealth == null)
            {
                // When the collider has no Health of its own, the Health on its root object is
                // used, which covers child colliders.
                otherHealth = aCollider.transform.root.GetComponent<Health>();
            }
            // The Weakpoint tag flag is passed to both the hit and any damage-over-time entry.
            if(aCollider.gameObject.tag == "Weakpoint")
            {
                DealDamage(otherHealth, aDamage, true);
            }
            else
            {
                DealDamage(otherHealth, aDamage, false);
            }
        }
    }

    void DealDamage(Health otherHealth, int damage, bool isWeakpoint)
    {
        otherHealth.DoDamage(damage, shooter, damageType, isWeakpoint);
        if (dotObject != null)
        {
            // Damage over time is added only when dotObject is set, keyed by dotKey.
            otherHealth.AddToDotList(dotKey, dotObject, isWeakpoint);
        }
    } 

    protected void Explode()
    {
        PerformExplosion(explosionPrefab);
    }

    protected void ExplodeByType(GameObject aExplosionPrefab)
    {
        PerformExplosion(aExplosionPrefab);
    }

    private void PerformExplosion(GameObject aExplosionPrefab)
    {
		// The null check is on the prefab passed in, so an ExplodeByType
		// call works even when explosionPrefab is unset.
		if (aExplosionPrefab != null)
        {
            ObjectPool explosionPool = HiveManager.Instance.GetPool(aExplosionPrefab);

            // If no pool is registered for the prefab, no explosion happens.
            if (explosionPool != null)
            {
                Explosion boom = explosionPool.GetObjectComponent<Explosion>();

                boom.Setup(shooter, transform.position);
                boom.Detonate();
            }
        }
    }
    
    protected virtual void HitCheck(Collider2D aCollider) { }

    /// <summary>
    /// These shared static buffers hold up to 64 hits, so LinecastNonAlloc reports at most 64.
    /// </summary>
    static RaycastHit2D[] LaunchHits = new RaycastHit2D[64];
    static RaycastHit2D[] LaunchHits2 = new RaycastHit2D[64];

    /// <summary>
    /// These overloads only clear the hit flag and apply no force.
    /// </summary>
    public virtual void Launch()
    {
        hitSomething = false;
    }
    public virtual void Launch(float aForce, GameObject aTarget = null)
    {
        hitSomething = false;
    }

    public virtual void Launch(Fixed32 aForce, FixedVector2 aDirection, GameObject aOwner)
    {
        hitSomething = false;
        shooter = aOwner;
        Rigidbody.AddForce(aDirection * aForce);
    }

    public virtual void Launch(float aForce, Vector3 aDirection, GameObject aOwner)
    {
        Launch((Fixed32)aForce, (FixedVector2)aDirection, aOwner);
    }

    public virtual void Launch(Fixed32 aForce, FixedVector2 aDirection, GameObject aOwner, Vector2 aOrigin)
    {
        hitSomething = false;
        shooter = aOwner;
        Collider2D collider;

        // Online, all hits are gathered and NetTools chooses one; offline, the first hit Linecast
        // returns is used.
        if (NetPlayer.UseNet)
        {
            RaycastHit2D[] hits = LaunchHits;
            int count = Physics2D.LinecastNonAlloc(aOrigin, transform.position, hits, Rigidbody.CollisionLayers);
            if (count > 0)
            {
                RaycastHit2D hit = NetTools.FindBestHit(hits, count);
                collider = hit.collider;
            }
            else collider = null;
        }
        else
        {
            collider = Physics2D.Linecast(aOrigin, transform.position, Rigidbody.CollisionLayers).collider;
        }
        
        // A collider between the origin and the spawn point is hit at once rather than skipped by
        // a projectile spawned beyond it.
        if (collider != null)
        {
            NetRandom.Log("Hitting " + collider.gameObject.name);
            HitCheck(collider);
        }
        else
        {
            Rigidbody.AddForce(aDirection * aForce);
        }
    }

    public virtual void Launch(float aForce, Vector3 aDirection, GameObject aOwner, Vector2 aOrigin)
    {
        // The float overloads convert to fixed-point values and forward to the Fixed32 versions.
        Launch((Fixed32)aForce, (FixedVector2)aDirection, aOwner, aOrigin);
    }

    public virtual void Launch(float aForce, FixedVector2 aDirection, GameObject aOwner, Vector2 aOrigin)
    {
        Launch((Fixed32)aForce, aDirection, aOwner, aOrigin);
    }
}
