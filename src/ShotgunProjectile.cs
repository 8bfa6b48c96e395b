/*
 * A short-lived pellet. On a hit it stops, hides, damages and plays collision particles. It
 * returns to the pool after effectLength, or once those particles' duration has passed.
 */
using UnityEngine;

public class ShotgunProjectile : Projectile
{
    [SerializeField]
    private ParticleSystem collisionParticles;
    [SerializeField]
    private SpriteRenderer mySprite;
    [SerializeField]
    private float effectLength = .4f;

    private float currentEffectTime;
    private float collisionParticleTime;

    protected override void Update()
    {
        base.Update();
        currentEffectTime += NetTime.deltaTime;

        if (currentEffectTime >= effectLength)
        {
            RePool();
        }

        if (hitSomething)
        {
            collisionParticleTime += NetTime.deltaTime;
            // collisionParticles is read here without a null check, so it must be assigned.
            if (collisionParticleTime >= collisionParticles.duration)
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
        ParticlesController.Play(collisionParticles);
    }

    public override void RePool()
    {
        mySprite.enabled = true;
        hitSomething = true;
        // The timers restart at zero, so a pellet taken from the pool gets a full effectLength.
        currentEffectTime = 0;
        collisionParticleTime = 0;
        currentTime = 0;

        ParticlesController.StopAndClear(collisionParticles);
        base.RePool();
    }
}
