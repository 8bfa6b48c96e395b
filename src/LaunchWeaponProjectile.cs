/*
 * A pooled projectile that, on a hit, stops, hides its sprite and trail, plays a collision effect
 * for collisionEffectTime and then returns to the pool. RePool restores the sprite and trail for
 * reuse.
 */
using System.Collections;
using UnityEngine;

public class LaunchWeaponProjectile : Projectile
{
    [SerializeField]
    private ParticleSystem collisionParticle;

    [SerializeField]
    private ParticleSystem trailParticle;

    [SerializeField]
    private SpriteRenderer mySprite;

    [SerializeField]
    private float collisionEffectTime = 0.4f;

    public override void RePool()
    {
        mySprite.enabled = true;
        hitSomething = false;
        StopCoroutine(PlayCollisionEffect());
        ParticlesController.Stop(collisionParticle);
        ParticlesController.Play(trailParticle);
        base.RePool();
    }

    protected override void HitCheck(Collider2D aCollider)
    {
        // Halts the projectile at the hit point while the effect plays.
        Rigidbody.ResetVelocity();
        mySprite.enabled = false;
        ParticlesController.Stop(trailParticle);
        StartCoroutine(PlayCollisionEffect());
        AttemptToDamage(aCollider);
    }

    private IEnumerator PlayCollisionEffect()
    {
        ParticlesController.Play(collisionParticle);
        yield return NetWaitFor.Seconds(this, collisionEffectTime);
        RePool();
        yield break;
    }
}
