/*
 * A flamethrower bullet that stops and tries to deal damage on its first hit, and clears its hit
 * flag and timer before returning to the pool.
 */
using UnityEngine;
using TNetSdk;

public class FlameThrowerProjectile : Projectile
{
    public override void RePool()
    {
        hitSomething = false;
        currentTime = 0;
        base.RePool();
    }

    protected override void Update()
    {
        base.Update();
    }

    protected override void HitCheck(Collider2D aCollider)
    {
        hitSomething = true;
        // Logs the hit through NetRandom together with the fixed-point position.
        NetRandom.LogFull("FlameThrowerProjectile:Hit " + aCollider.gameObject.name + " at " + NetTools.ToFixed(transform.position));
        Rigidbody.ResetVelocity();
        AttemptToDamage(aCollider);
    }
}
