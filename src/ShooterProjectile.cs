/*
 * A pooled projectile that plays launch and movement particles and an optional "Fire" animator
 * trigger, then hands motion to the base Projectile. On a hit it stops and locks its rigidbody,
 * hides its sprite, swaps the movement particles for collision particles, applies damage and may
 * explode. Update repools it after effectLength, or once the collision particles have run. RePool
 * undoes each visual change and resets the animator, so the pooled instance starts again from its
 * launch state.
 */
using UnityEngine;

public class ShooterProjectile : Projectile
{
    [SerializeField]
    private ParticleSystem launchParticles;
    [SerializeField]
    private ParticleSystem movementParticles;
    [SerializeField]
    private ParticleSystem collisionParticles;
    [SerializeField]
    private SpriteRenderer mySprite;

    [SerializeField]
    private float effectLength = .4f;
    [SerializeField]
    private bool doesExplode = false;

    private float currentEffectTime;
    private float collisionParticleTime;
    /// <summary>
    /// Optional. When no Animator is attached, the triggers are skipped.
    /// </summary>
    private Animator launchAnimator;

    public override void Initialize()
    {
        base.Initialize();
        launchAnimator = GetComponent<Animator>();
    }

    /// <summary>
    /// This overload and the fixed-point one below do the same effect work and differ only in the
    /// Launch they forward to.
    /// </summary>
    public override void Launch(float aForce, Vector3 aDirection, GameObject aOwner)
    {
        if (launchAnimator != null)
        {
            launchAnimator.SetTrigger("Fire");
        }

        ParticlesController.Play(launchParticles);
        ParticlesController.Play(movementParticles);
        base.Launch(aForce, aDirection, aOwner);
    }

    public override void Launch(Fixed32 aForce, FixedVector2 aDirection, GameObject aOwner)
    {
        if (launchAnimator != null)
        {
            launchAnimator.SetTrigger("Fire");
        }

        ParticlesController.Play(launchParticles);
        ParticlesController.Play(movementParticles);
        base.Launch(aForce, aDirection, aOwner);
    }

    protected override void Update()
    {
        base.Update();
        currentEffectTime += NetTime.deltaTime;

        // There are two separate exits: total lifetime, or the end of the collision effect after a
        // hit.
        if (currentEffectTime >= effectLength)
        {
            RePool();
        }

        if (hitSomething)
        {
            collisionParticleTime += NetTime.deltaTime;
            // With no collisionParticles assigned, the projectile repools on the first frame after
            // the hit.
            if (collisionParticles == null || collisionParticleTime >= collisionParticles.duration)
            {
                RePool();
            }
        }
    }

    protected override void HitCheck(Collider2D aCollider)
    {
        Rigidbody.ResetVelocity();
        // Locking keeps the stopped projectile in place while the collision particles play.
        Rigidbody.Locked = true;
        mySprite.enabled = false;
        hitSomething = true;

        ParticlesController.Play(collisionParticles);
        // Movement particles are cleared, not just stopped, so no trail stays behind at the hit
        // point.
        ParticlesController.StopAndClear(movementParticles);

        AttemptToDamage(aCollider);

        if (doesExplode)
        {
            Explode();
        }
    }

    public override void RePool()
    {
        hitSomething = false;
        mySprite.enabled = true;
        currentEffectTime = 0;
        collisionParticleTime = 0;
        currentTime = 0;

        if (launchAnimator != null)
        {
            // "Reset" returns the animator from the fired state before the object goes back to the
            // pool.
            launchAnimator.SetTrigger("Reset");
        }

        ParticlesController.StopAndClear(launchParticles);
        ParticlesController.StopAndClear(collisionParticles);
        ParticlesController.StopAndClear(movementParticles);

        base.RePool();
    }
}
