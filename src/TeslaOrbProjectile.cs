/*
 * An orb that bounces off ricochet layers up to maxRicochets times and otherwise stops, damages
 * and hides its sprite and light. It returns to the pool after effectLength, or when its collision
 * particles finish after a final hit.
 */
using UnityEngine;

public class TeslaOrbProjectile : Projectile
{
    [SerializeField]
    private ParticleSystem collisionParticles;
    [SerializeField]
    private SpriteRenderer mySprite;
    [SerializeField]
    private Light orbLight;
    [SerializeField]
    private float effectLength = 4.0f;
    [SerializeField]
    private int maxRicochets = 1;

    private float currentEffectTime;
    private float collisionParticleTime;
    /// <summary>
    /// RePool sets this to zero so each use from the pool gets its full bounce count.
    /// </summary>
    private int currentRicochets;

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
            if (collisionParticleTime >= collisionParticles.duration)
            {
                RePool();
            }
        }
    }

    protected override void HitCheck(Collider2D aCollider)
    {
        // The test is !=, so maxRicochets 0 never bounces, and 1 bounces once before the next hit
        // ends the orb.
        if (maxRicochets != currentRicochets)
        {
            // This tests the collider's layer bit in the mask. For example, layer 8 checks bit 1
            // << 8 = 256.
            if ((Rigidbody.Settings.RicochetLayerMask.value & (1 << aCollider.gameObject.layer)) != 0)
            {
                // The velocity is reflected about the normal of the rigidbody's last translation
                // raycast. The early return skips damage on a bounce.
                FixedVector2 newDir = FixedVector2.Reflect(Rigidbody.Velocity, (FixedVector2)Rigidbody.TranslationRaycast.normal);
                Rigidbody.UpdateForce(newDir);

                ParticlesController.Play(collisionParticles);
                currentRicochets++;
                return;
            }
        }

        // This point is reached on any hit that is not a bounce.
        hitSomething = true;
        Rigidbody.ResetVelocity();

        AttemptToDamage(aCollider);

        mySprite.enabled = false;
        orbLight.enabled = false;

        ParticlesController.Play(collisionParticles);
    }

    public override void RePool()
    {
        mySprite.enabled = true;
        currentEffectTime = 0;
        collisionParticleTime = 0;
        currentTime = 0;
        currentRicochets = 0;

        hitSomething = false;

        orbLight.enabled = true;

        ParticlesController.StopAndClear(collisionParticles);
        base.RePool();
    }
}
