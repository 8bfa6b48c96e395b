/*
 * Projectile that reacts to hitting a collider: it stops, hides its sprite, plays its collision
 * particle and applies damage. It returns to its pool after collisionEffectTime seconds, and
 * RePool shows the sprite again and stops the particle.
 */
using System.Collections;
using UnityEngine;

public class DeployableTurretProjectile : Projectile
{
    [SerializeField]
    private ParticleSystem collisionParticle;    // Played on collision with an object
    [SerializeField]
    private SpriteRenderer mySprite;

    [SerializeField]
    private float collisionEffectTime = 0.4f;

    protected override void HitCheck(Collider2D aCollider)
    {
        Rigidbody.ResetVelocity();
        mySprite.enabled = false;
        // A coroutine runs up to its first yield as soon as it starts, so the particle plays
        // before damage is attempted.
        StartCoroutine(PlayCollisionEffect());
        AttemptToDamage(aCollider);
    }

    private IEnumerator PlayCollisionEffect()
    {
        ParticlesController.Play(collisionParticle);
        yield return NetWaitFor.Seconds(this, collisionEffectTime);

        RePool();
    }

    public override void RePool()
    {
        mySprite.enabled = true;
        ParticlesController.Stop(collisionParticle);
        base.RePool();
    }
}
