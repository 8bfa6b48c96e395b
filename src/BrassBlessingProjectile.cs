/*
 * Pooled projectile that returns to its pool after effectLength seconds of flight, or after a hit
 * once its collision particle has run for its full duration. A hit hides the sprite, stops the
 * body, applies damage and plays the particle. RePool undoes all of this so the object can be
 * reused.
 */
using UnityEngine;

public class BrassBlessingProjectile : Projectile
{
    public float effectLength = 0.4f;

    public ParticleSystem collisionParticle;    // Played on collision with an object
    public SpriteRenderer mySprite;

    private float currentEffectTime;
    private float collisionParticleTime;
    private Vector3 previousPosition;

    /// <summary>
    /// Clears the hit flag and both timers before returning to the pool, so a reused projectile
    /// starts fresh.
    /// </summary>
    public override void RePool()
    {
        mySprite.enabled = true;
        hitSomething = false;
        currentEffectTime = 0f;
        collisionParticleTime = 0f;

        currentTime = 0f;
        ParticlesController.StopAndClear(collisionParticle);

        base.RePool();
    }

    protected override void Update()
    {
        base.Update();
        currentEffectTime += NetTime.deltaTime;

        if (currentEffectTime >= effectLength)
        {
            RePool();
        }

        // After a hit, the particle's duration is a second, separate timeout that also ends the
        // projectile.
        if (hitSomething)
        {
            collisionParticleTime += NetTime.deltaTime;
            if(collisionParticleTime >= collisionParticle.duration)
            {
                RePool();
            }
        }
    }

    protected override void HitCheck(Collider2D aCollider)
    {
        hitSomething = true;
        mySprite.enabled = false;
        Rigidbody.ResetVelocity();
        AttemptToDamage(aCollider);
        ParticlesController.Play(collisionParticle);
    }
}
