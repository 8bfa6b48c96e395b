/*
 * Adds fire-rate time every frame and fires at most one orb per held frame. Each shot rotates the
 * aim by a random spread scaled down by accuracyModifier and keeps any leftover time. When the
 * button is up, stored time is capped at one interval and the particle objects are switched off.
 * SpawnFlash shows only the flash object for the current sprite index.
 */
using UnityEngine;

public class TeslaWeapon : InputWeapon
{
    [SerializeField]
    private float accuracy = .1f;

    [SerializeField]
    private float fireRate;
    [SerializeField]
    private float force;

    [SerializeField]
    private int particleEmissionCount = 5;
    [SerializeField]
    private GameObject[] muzzleFlashObjects;
    [SerializeField]
    private ParticleSystem[] muzzleParticleSystems;

    public override void Initialize(NetPlayer aInputDevice)
    {
        base.Initialize(aInputDevice);

        DeactivateMuzzleFlashes();
    }

    public override bool FireWeapon(GameObject aPivot, FixedVector2 aDirection, int aSpriteIndex, out bool aIsFiring)
    {
        bool didFire = false;
        aIsFiring = false;

        // Time adds up even when the button is up, capped below, so a tap after a pause fires at
        // once.
        currentTime += fireRateModifier * NetTime.deltaTime32;

        Fixed32 rate = (Fixed32)fireRate;

        if (device.GetButton("Fire"))
        {
            aIsFiring = true;
            active = true;

            // If, not while: one shot per frame at most. For example, rate 0.2 and currentTime
            // 0.25 fire once and leave 0.05.
            if (currentTime >= rate)
            {
                IncreaseHeat();
                SpawnFlash(aSpriteIndex);
                // NetRandom.Spread picks the random rotation angle. A larger accuracyModifier
                // narrows it.
                SpawnBullet(aPivot, FixedVector2.Rotate(aDirection, NetRandom.Spread((Fixed32)accuracy / accuracyModifier)));
                didFire = true;
                currentTime -= rate;
            }
        }
        else
        {
            // Without this cap, idle time would build up into extra shots once firing resumed.
            if (currentTime > rate)
            {
                currentTime = rate;
            }

            if (active)
            {
                active = false;
                DeactivateMuzzleFlashes();
            }
        }

        return didFire;
    }

    protected void SpawnBullet(GameObject aPivot, FixedVector2 aDirection)
    {
        TeslaOrbProjectile orb = bulletObjectPool.GetObjectComponent<TeslaOrbProjectile>();
        orb.transform.rotation = mainPivot.transform.rotation;
        orb.transform.position = aPivot.transform.position;

        orb.Launch((Fixed32)force, aDirection, transform.root.gameObject, transform.root.position);

        AudioController.PlayOneShot(weaponSoundPath, transform.position);
    }

    protected void SpawnFlash(int aSpriteIndex)
    {
        if (!isOverheated)
        {
            // Only the flash object at aSpriteIndex stays active, and its matching particle system
            // emits.
            for (int i = 0; i < muzzleFlashObjects.Length; ++i)
            {
                if (i != aSpriteIndex)
                {
                    muzzleFlashObjects[i].SetActive(false);
                }
                else
                {
                    muzzleFlashObjects[i].SetActive(true);
                    ParticlesController.Emit(muzzleParticleSystems[aSpriteIndex], particleEmissionCount);
                }
            }
        }
        else
        {
            DeactivateMuzzleFlashes();
        }
    }

    public override void OnDeath()
    {
        base.OnDeath();
        DeactivateMuzzleFlashes();
    }

    public override void DeactivateMuzzleFlashes()
    {
        // Only the particle systems' GameObjects are switched off here. The muzzleFlashObjects
        // keep the state SpawnFlash last gave them.
        foreach (ParticleSystem part in muzzleParticleSystems)
        {
            part.gameObject.SetActive(false);
        }
    }

    public override void ClearEffects()
    {
    }
}
