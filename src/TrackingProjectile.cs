/*
 * A projectile that steers toward a target through its rigidbody. The target is either the one
 * given at launch or, for the player type, the live backpack or the first living player.
 * Initialize subscribes FindTarget to the rigidbody's target-lost event, so a new target is chosen
 * when the old one is lost. On a hit, or when hitAfterSeconds passes, it stops, hides, may
 * explode, and repools when its collision particle finishes.
 */
using UnityEngine;

public class TrackingProjectile : Projectile
{
    public enum TARGET_TYPE { player, enemy }

    [SerializeField]
    private ParticleSystem collisionParticle;
    [SerializeField]
    private ParticleSystem trailParticle;
    [SerializeField]
    private SpriteRenderer mySprite;
    [SerializeField]
    private TARGET_TYPE targetType = TARGET_TYPE.enemy;

    [SerializeField]
    private float trackingSpeed = 5;
    [SerializeField]
    private float trackingDelay = 1.0f;
    [SerializeField]
    private float explosionChance;
    [SerializeField]
    private float effectLength = 0.4f;
    [SerializeField]
    private float hitAfterSeconds = 3.0f;

    private float currentEffectTime;
    private float collisionParticleTime;

    public override void Initialize()
    {
        base.Initialize();
        // This subscription is added in Initialize, so it is set up once per pooled instance, not
        // on every Launch.
        Rigidbody.onTargetLost += FindTarget;
    }

    public override void Launch(float aForce, GameObject aTarget = null)
    {
        base.Launch(aForce, aTarget);
        FindTarget(aTarget);

        // Rigidbody.Target is read directly, so Launch needs FindTarget to have found a target.
        // The direction is normalized so aForce alone sets the speed.
        FixedVector2 initialForce = FixedVector2.Normalize((FixedVector2)Rigidbody.Target.transform.position - (FixedVector2)transform.position);
        Rigidbody.AddForce(initialForce * (Fixed32)aForce);
    }

    protected override void Update()
    {
        base.Update();
        currentEffectTime += NetTime.deltaTime;

        // The lifetime repool below waits for at least hitAfterSeconds, so a forced hit can
        // happen first even when effectLength is shorter, as with the defaults 0.4 and 3.0.
        if (currentEffectTime >= hitAfterSeconds && !hitSomething)
        {
            // ForcedHit sets hitSomething, which skips the lifetime check below in the same frame
            // and starts the collision timer.
            ForcedHit();
        }

        if (currentEffectTime >= Mathf.Max(effectLength, hitAfterSeconds) && !hitSomething)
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

    private void FindTarget(GameObject aTarget = null)
    {
        GameObject target = aTarget;

        if (aTarget == null)
        {
            switch (targetType)
            {
                case TARGET_TYPE.player:
                    // The backpack takes priority while it exists and is alive.
                    if (HiveManager.Instance.Backpack != null && !HiveManager.Instance.Backpack.IsDead)
                    {
                        target = HiveManager.Instance.Backpack.gameObject;
                    }
                    else
                    {
                        foreach (PlayerDescription description in GameInfoManager.Instance.AllPlayerDescriptions)
                        {
                            // This picks the first player description with health above 0.
                            if (!(description.PlayerSharedData.Health.health <= 0))
                            {
                                target = description.Player;
                                break;
                            }
                        }
                    }
                    break;
            }
        }

        // The enemy type with no aTarget passes null here.
        Rigidbody.SetTarget(target, trackingSpeed, trackingDelay);
    }

    protected override void HitCheck(Collider2D aCollider)
    {
        hitSomething = true;
        mySprite.enabled = false;
        Rigidbody.ResetVelocity();

        ParticlesController.Stop(trailParticle);

        AttemptToDamage(aCollider);

        // Higher explosionChance values make Explode more likely. Otherwise only the collision
        // particle plays.
        if (NetRandom.Range(0, 99) < explosionChance)
        {
            Explode();
        }
        else
        {
            ParticlesController.Play(collisionParticle);
        }
    }

    /// <summary>
    /// Same as HitCheck, but with no collider there is no damage.
    /// </summary>
    private void ForcedHit()
    {
        hitSomething = true;
        mySprite.enabled = false;
        Rigidbody.ResetVelocity();

        ParticlesController.Stop(trailParticle);

        if (NetRandom.Range(0, 99) < explosionChance)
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
        hitSomething = false;
        currentEffectTime = 0;
        collisionParticleTime = 0;
        currentTime = 0;

        ParticlesController.StopAndClear(collisionParticle);
        // The trail is restarted because both hit paths stopped it.
        ParticlesController.Play(trailParticle);

        base.RePool();
    }
}
