/*
 * A short-lived pulse shot. On impact it damages, hides its sprite and stops, then either explodes
 * if flagged by the rifle or plays collision particles. Update repools it after effectLength
 * seconds whether it hit or not, or once the collision particles' duration has passed after a hit.
 */
using UnityEngine;

public class PulseRifleProjectile : Projectile
{
    [SerializeField] private ParticleSystem collisionParticle;
    [SerializeField] private SpriteRenderer mySprite;
    [SerializeField] private float effectLength = 0.4f;

    bool shouldExplode;
    float currentEffectTime;
    float collisionParticleTime;

    public bool ShouldExplode { get { return shouldExplode; } set { shouldExplode = value; } }

    protected override void Update()
    {
        base.Update();
        // This timer runs from the last RePool whether or not anything was hit.
        currentEffectTime += NetTime.deltaTime;
        if (currentEffectTime >= effectLength)
        {
            RePool();
        }

        if (hitSomething)
        {
            collisionParticleTime += NetTime.deltaTime;
            if (collisionParticleTime >= collisionParticle.duration)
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
        if (shouldExplode)
        {
            Explode();
        }
        else
        {
            ParticlesController.Play(collisionParticle);
        }
    }

    public override void RePool()
    {
        mySprite.enabled = true;
        // hitSomething is left true while pooled; every base Launch overload clears it before the
        // next flight.
        hitSomething = true;
        currentEffectTime = 0;
        collisionParticleTime = 0;
        currentTime = 0;
        ParticlesController.StopAndClear(collisionParticle);
        base.RePool();
    }
}
