/*
 * A gas cloud that, on every frame, looks for damageable colliders within poisonRadius of
 * cloudCenter and tries to damage each GameObject only once in each trip out of the pool. Hitting
 * something only stops the cloud; damage comes from the overlap scan alone. Initialize has to run
 * before Update, because that is where the poisoned set is created.
 */
using System.Collections.Generic;
using UnityEngine;
using TNetSdk;

public class GasGunProjectile : Projectile
{
    [SerializeField] private Transform cloudCenter;
    [SerializeField] private float poisonRadius = 0.5f;
    private HashSet<GameObject> poisonedObjects;

    private Collider2D[] collidedObjects;

    public override void Initialize()
    {
        base.Initialize();

        poisonedObjects = new HashSet<GameObject>();
    }

    protected override void Update()
    {
        base.Update();
        collidedObjects = Physics2D.OverlapCircleAll(cloudCenter.position, poisonRadius, damageLayers);
        if (collidedObjects != null && collidedObjects.Length > 0)
        {
            foreach (var col in collidedObjects)
            {
                // Keying the set on GameObject means a target with several colliders in range is
                // only damaged once.
                if (!poisonedObjects.Contains(col.gameObject))
                {
                    poisonedObjects.Add(col.gameObject);
                    AttemptToDamage(col);
                }
            }
        }
    }

    protected override void HitCheck(Collider2D aCollider)
    {
        Rigidbody.ResetVelocity();
    }

    public override void RePool()
    {
        hitSomething = false;
        currentTime = 0;
        // Emptying the set lets a reused cloud poison the same targets again.
        poisonedObjects.Clear();
        base.RePool();
    }
}
