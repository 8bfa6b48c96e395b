/*
 * A projectile that charges at the weapon's muzzle. UpdateCharge raises chargeLevel from 0 to at
 * most 2, one step every timeToIncreaseCharge seconds. The level chooses the damage, the collider
 * radius at launch and the impact effect. Once launched, Update repools it after effectLength
 * seconds, or after the collision particles' duration once it has hit something. RePool restores
 * the sprite, light and counters so the pooled object starts uncharged.
 */
using UnityEngine;

public class PlasmaChargerProjectile : Projectile
{
    /// <summary>
    /// These arrays are indexed by chargeLevel, so each needs at least three entries.
    /// </summary>
    [SerializeField] private int[] damageLevels = new int[3];
    [SerializeField] private float[] radiusLevels = new float[3];
    [SerializeField] private float timeToIncreaseCharge;
    [SerializeField] private float effectLength = 0.4f;
    [SerializeField] private SpriteRenderer mySprite;
    [SerializeField] private ParticleSystem collisionParticles;
    [SerializeField] private bool doesExplode;
    [SerializeField] private GameObject lightObject;
    [SerializeField] private GameObject explosionMiniPrefab;

    private Animator currentAnimator;

    private float currentChargeTime;
    private float currentEffectTime;
    private float collisionParticleTime;
    private int chargeLevel;
    private bool hasFired;

    public int GetChargeLevel { get { return chargeLevel; } }

    public override void Initialize()
    {
        base.Initialize();
        // The animator must be on the first child of this object.
        currentAnimator = gameObject.transform.GetChild(0).gameObject.GetComponent<Animator>();
    }

    public override void Launch(float aForce, FixedVector2 aDirection, GameObject aOwner, Vector2 aOrigin)
    {
        base.Launch(aForce, aDirection, aOwner, aOrigin);
        hasFired = true;
        currentAnimator.SetTrigger("Fire");
        // The radius is fixed at launch from the level reached while charging.
        Rigidbody.Settings.UpdateRadius(radiusLevels[chargeLevel]);
    }

    protected override void Update()
    {
        base.Update();
        // Before launch no timers run, so a shot that is still charging is never repooled by
        // effect time.
        if (hasFired)
        {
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
    }

    public void UpdateCharge(Fixed32 aRateModifier)
    {
        // currentTime is zeroed on every charging frame, so it counts only from launch.
        currentTime = 0;

        if (chargeLevel != 2)
        {
            // The level is checked before time is added, so it rises one call after the threshold
            // is crossed. With timeToIncreaseCharge 0.5 and 0.1 s frames, about the sixth call
            // reaches level 1.
            if (currentChargeTime >= timeToIncreaseCharge)
            {
                chargeLevel++;
                currentAnimator.SetInteger("ChargeLevel", chargeLevel);
                currentChargeTime = 0;
            }

            currentChargeTime += (float)(aRateModifier * NetTime.deltaTime32);
        }
    }
    protected override void HitCheck(Collider2D aCollider)
    {
        hitSomething = true;
        mySprite.enabled = false;
        Rigidbody.ResetVelocity();
        AttemptToDamage(aCollider, damageLevels[chargeLevel]);
		// Level 2 or above with doesExplode uses the full explosion, and level 1 uses the mini
		// one; without doesExplode, or at level 0, particles play and the light turns off instead.
		if (doesExplode && chargeLevel >= 2)
        {
			ExplodeByType(explosionPrefab);
        }
        else if (doesExplode && chargeLevel == 1)
        {
			ExplodeByType(explosionMiniPrefab);
		}
		else
		{
			ParticlesController.Play(collisionParticles);
			lightObject.SetActive(false);
		}
    }

    public override void RePool()
    {
        mySprite.enabled = true;
        lightObject.SetActive(true);
        // Unlike the other projectiles, hitSomething is cleared here rather than set.
        hitSomething = false;
        currentChargeTime = 0;
        currentEffectTime = 0;
        collisionParticleTime = 0;
        currentTime = 0;
        chargeLevel = 0;
        hasFired = false;
        ParticlesController.StopAndClear(collisionParticles);
        base.RePool();
    }
}
