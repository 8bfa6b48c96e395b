/*
 * Beam weapon that keeps one CryoCannonProjectile alive while Fire is held. Each frame it updates
 * the beam to the pivot, the direction and the modified beam length, and it returns the beam to
 * the pool on release or death. The looping FMOD event's "shoot" parameter is set to 0 at the
 * start of each call, 0.5 while firing, and 1 when overheated or on release.
 */
using UnityEngine;
using FMOD;
using FMOD.Studio;
using FMODUnity;

public class CryoCannonWeapon : InputWeapon
{
    [SerializeField]
    private float lengthOfBeam;

    /// <summary>
    /// Null whenever no beam is out. SpawnBullet takes one from the pool when needed and stores it
    /// here.
    /// </summary>
    private CryoCannonProjectile beamProjectile;
    private EventInstance cryoShootSound;

    private void OnEnable()
    {
        if (cryoShootSound == null)
        {
            cryoShootSound = RuntimeManager.CreateInstance(weaponSoundPath);
            AudioController.Start(cryoShootSound, "shoot", 0f, new ATTRIBUTES_3D());
        }
    }

    public override bool FireWeapon(GameObject aPivot, FixedVector2 aDirection, int aSpriteIndex, out bool aIsFiring)
    {
        bool fired = false;
        aIsFiring = false;

        // Reset every call, so the parameter stays above zero only while one of the branches below
        // raises it.
        AudioController.SetParameterValue(cryoShootSound, "shoot", 0f);

        if (device.GetButton("Fire"))
        {
            aIsFiring = true;
            fired = true;

            active = true;

            AudioController.Set3DAttributes(cryoShootSound, this.transform.position.To3DAttributes());
            AudioController.SetParameterValue(cryoShootSound, "shoot", 0.5f);

            IncreaseHeat(0f);
            SpawnBullet(aPivot, aDirection);

            if (isOverheated)
            {
                AudioController.SetParameterValue(cryoShootSound, "shoot", 1f);
            }
        }
        else if (active)
        {
            active = false;
            DeactivateMuzzleFlashes();
            AudioController.SetParameterValue(cryoShootSound, "shoot", 1f);
        }

        return fired;
    }

    protected void SpawnBullet(GameObject aPivot, FixedVector2 aDirection)
    {
        if (beamProjectile == null)
        {
            beamProjectile = bulletObjectPool.SpawnObject().GetComponent<CryoCannonProjectile>();
            beamProjectile.shooter = transform.root.gameObject;
        }

        // The maximum length is lengthOfBeam times beamLengthModifier, worked out in fixed point
        // and converted back to float for the projectile.
        beamProjectile.UpdateProjectile((float)((Fixed32)lengthOfBeam * beamLengthModifier), aPivot, (Vector3)aDirection);
    }

    public override void DeactivateMuzzleFlashes()
    {
        if (beamProjectile != null)
        {
            // Repooling restarts the beam's growth, and currentTime is zeroed along with it.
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

        // Cleared even if it was already null. Unlike DeactivateMuzzleFlashes, this leaves
        // currentTime unchanged.
        beamProjectile = null;
    }


    public override void ClearEffects()
    {
        AudioController.SetParameterValue(cryoShootSound, "shoot", 0f);
    }

    private void OnDestroy()
    {
        UnloadFMODEvent();
    }

    private void UnloadFMODEvent()
    {
        if (cryoShootSound != null)
        {
            AudioController.Stop(cryoShootSound, "shoot", 0f, STOP_MODE.IMMEDIATE);
            cryoShootSound = null;
        }
    }
}
