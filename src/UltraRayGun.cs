/*
 * Drives a continuous beam. While Fire is held, each frame raises heat, moves one reused pooled
 * beam projectile to the pivot and direction, and sets an FMOD "shoot" parameter whose values 0,
 * 0.5 and 1 mark off, on and release. Releasing the button repools the beam and plays the release.
 * OnEnable creates and starts the sound event, and OnDestroy stops it.
 */
using UnityEngine;
using FMOD.Studio;

public class UltraRayGun : InputWeapon
{
    [SerializeField]
    private float lengthOfBeam;

    private UltraRayProjectile beamProjectile;
    private EventInstance ultraShootSound;

    void OnEnable()
    {
        // The event instance is created and started only when none exists, so enabling again
        // reuses it.
        if (ultraShootSound == null)
        {
            ultraShootSound = FMODUnity.RuntimeManager.CreateInstance(weaponSoundPath);
            AudioController.Start(ultraShootSound, "shoot");
        }
    }

    public override bool FireWeapon(GameObject aPivot, FixedVector2 aDirection, int aSpriteIndex, out bool aIsFiring)
    {
        bool didFire = false;
        aIsFiring = false;

        // Transition from on to off is instant
        AudioController.SetParameterValue(ultraShootSound, "shoot", 0);

        if (device.GetButton("Fire"))
        {
            aIsFiring = true;

            didFire = true;
            active = true;
            // audio position
            AudioController.Set3DAttributes(ultraShootSound, FMODUnity.RuntimeUtils.To3DAttributes(transform.position));

            // Transition from zero to half is instant
            AudioController.SetParameterValue(ultraShootSound, "shoot", .5f);

            // Heat rises and the beam updates on every held frame. isOverheated only moves the
            // sound parameter to 1.
            IncreaseHeat();
            SpawnBullet(aPivot, aDirection);

            if (isOverheated)
            {
                // Transition from half to one has release time
                AudioController.SetParameterValue(ultraShootSound, "shoot", 1);
            }
        }
        else
        {
            if (active)
            {
                active = false;
                DeactivateMuzzleFlashes();
                // Transition from half to one has release time
                AudioController.SetParameterValue(ultraShootSound, "shoot", 1);
            }
        }

        return didFire;
    }

    protected void SpawnBullet(GameObject aPivot, FixedVector2 aDirection)
    {
        // One beam is taken from the pool per press and reused until DeactivateMuzzleFlashes or
        // OnDeath clears the reference.
        if (beamProjectile == null)
        {
            beamProjectile = bulletObjectPool.SpawnObject().GetComponent<UltraRayProjectile>();
            beamProjectile.shooter = transform.root.gameObject;
        }

        // For example, lengthOfBeam 10 and a beamLengthModifier of 1.5 give a beam of length 15.
        beamProjectile.UpdateProjectile((float)((Fixed32)lengthOfBeam * beamLengthModifier), aPivot, (Vector3)aDirection);
    }

    public override void DeactivateMuzzleFlashes()
    {
        if (beamProjectile != null)
        {
            // Clearing the reference after repooling makes the next press spawn a new beam.
            beamProjectile.RePool();
            beamProjectile = null;
            currentTime = (Fixed32)0;
        }
    }

    public override void OnDeath()
    {
        base.OnDeath();

        if (beamProjectile != null)
        {
            beamProjectile.RePool();
        }

        beamProjectile = null;
    }

    public override void ClearEffects()
    {
        AudioController.SetParameterValue(ultraShootSound, "shoot", 0);
    }

    void OnDestroy()
    {
        UnloadFMODEvent();
    }

    private void UnloadFMODEvent()
    {
        // The event is stopped and the reference cleared, so a second call does nothing.
        if (ultraShootSound != null)
        {
            AudioController.Stop(ultraShootSound, "shoot");
            ultraShootSound = null;
        }
    }
}
