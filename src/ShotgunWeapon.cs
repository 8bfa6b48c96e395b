/*
 * Reads the Fire button each frame and adds fixed-point time scaled by fireRateModifier. It fires
 * as many volleys as that time covers while not overheated. Each volley fans numberOfProjectiles +
 * 1 pooled pellets around the aim direction, emits muzzle particles and lights the flare for the
 * current sprite index. Releasing the button refills the timer and turns the flashes off.
 */
using UnityEngine;

public class ShotgunWeapon : InputWeapon
{
    public float spread = .2f;

    public float fireRate;
    public float force;
    public int numberOfProjectiles;

    public int particleEmissionCount = 5;
    public ParticleSystem[] muzzleParticleSystems;
    public GameObject[] muzzleFlareLights;

    public override void Initialize(NetPlayer aInputDevice)
    {
        base.Initialize(aInputDevice);

        DeactivateMuzzleFlashes();
    }

    public override bool FireWeapon(GameObject aPivot, FixedVector2 aDirection, int aSpriteIndex, out bool aIsFiring)
    {
        bool didFire = false;
        aIsFiring = false;

        if (device.GetButton("Fire"))
        {
            currentTime += fireRateModifier * NetTime.deltaTime32;
            active = true;

            // While catches up several volleys in one frame. For example, fireRate 0.1 and
            // currentTime 0.25 fire two volleys and keep 0.05.
            while (currentTime >= (Fixed32)fireRate && !isOverheated)
            {
                IncreaseHeat();
                SpawnFlash(aSpriteIndex);
                LaunchProjectiles(aPivot, aDirection);
                didFire = true;

                AudioController.PlayOneShot(weaponSoundPath, transform.position);

                currentTime -= (Fixed32)fireRate;
            }

            aIsFiring = true;
        }
        else
        {
            // Setting the timer to a full interval makes the first held frame after a release fire
            // at once.
            currentTime = (Fixed32)fireRate;

            if (active)
            {
                active = false;
                DeactivateMuzzleFlashes();
            }
        }

        return didFire;
    }

    private void LaunchProjectiles(GameObject aPivot, FixedVector2 aDirection)
    {
        Fixed32 offset = (Fixed32)0;
        // The loop is inclusive, so it spawns numberOfProjectiles + 1 pellets. With s = spread /
        // accuracyModifier, the offsets run 0, 0, s, -s, 2s, -2s and so on, so numberOfProjectiles
        // 4 gives 0, 0, s, -s, 2s.
        for (int i = 0; i <= numberOfProjectiles; i++)
        {
            offset = (i == 0 || (i % 2) != 0) ? -offset : -offset + ((Fixed32)spread / accuracyModifier);
            SpawnBullet(aPivot, aDirection, offset);
        }
    }

    protected void SpawnBullet(GameObject aPivot, FixedVector2 aDirection, Fixed32 additionalOffset)
    {
        ShotgunProjectile bullet = bulletObjectPool.GetObjectComponent<ShotgunProjectile>();

        bullet.transform.rotation = mainPivot.transform.rotation;
        bullet.transform.position = aPivot.transform.position;

        // The bullet's rotation is copied from mainPivot first, so the offset pushes along that
        // pivot's up axis. The sum is normalized before launch, so only force sets the speed.
        aDirection += additionalOffset * (FixedVector2)bullet.transform.up;

        bullet.Launch((Fixed32)force, FixedVector2.Normalize(aDirection), transform.root.gameObject, transform.root.position);
    }

    protected void SpawnFlash(int aSpriteIndex)
    {
        if (!isOverheated)
        {
            // muzzleParticleSystems and muzzleFlareLights are both indexed by aSpriteIndex.
            ParticlesController.Emit(muzzleParticleSystems[aSpriteIndex], particleEmissionCount);
            muzzleFlareLights[aSpriteIndex].SetActive(true);
        }
        else
        {
            DeactivateMuzzleFlashes();
        }
    }

    public override void ClearEffects()
    {
        base.OnDeath();
        DeactivateMuzzleFlashes();
    }

    public override void OnDeath()
    {
        base.OnDeath();
        DeactivateMuzzleFlashes();
    }

    public override void DeactivateMuzzleFlashes()
    {
        // The loop runs over the lights' length and indexes the particle array with the same i, so
        // muzzleParticleSystems needs at least as many entries.
        for (int i = 0; i < muzzleFlareLights.Length; ++i)
        {
            // Make sure their is no animiation left, emit(0) can prevent this, but its not always being called
            if (muzzleParticleSystems[i].isStopped)
            {
                // Only stopped systems are turned off, so a burst still playing can finish.
                muzzleParticleSystems[i].gameObject.SetActive(false);
            }

            muzzleFlareLights[i].SetActive(false);
        }
    }
}
