/*
 * Drives a heat-based automatic weapon that fires pooled projectiles while the Fire button is
 * held. Each FireWeapon call adds elapsed time, works out a shot interval that shrinks as heat
 * rises, and fires as many shots as that time covers, adding heat with each shot until the weapon
 * overheats. The heat ratio also drives the "shoot" parameter of a looping FMOD event. Muzzle
 * flash objects show only the sprite index in use. The event instance is created in OnEnable and
 * stopped in OnDestroy, so FireWeapon relies on OnEnable having run first.
 */
using FMOD;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

public class BrassBlessing : InputWeapon
{
    /// <summary>
    /// Designer-set firing values and muzzle flash objects, exposed read-only through the nested
    /// WeaponAttributes class.
    /// </summary>
    [SerializeField] private WeaponAttributes weaponAttributes;

    private EventInstance pulseShootSound;
    private float soundSpeed;
    /// <summary>
    /// Heat added per shot. FireWeapon picks it from heat bands, and it gets smaller as heat rises.
    /// </summary>
    private float overheatCompensator;

    public override void Initialize(NetPlayer aInputDevice)
    {
        base.Initialize(aInputDevice);
        DeactivateMuzzleFlashes();
    }

    private void OnEnable()
    {
        if (pulseShootSound == null)
        {
            pulseShootSound = RuntimeManager.CreateInstance(weaponSoundPath);
            AudioController.Start(pulseShootSound, "shoot", 0f, new ATTRIBUTES_3D());
        }
    }

    public override bool FireWeapon(GameObject aPivot, FixedVector2 aDirection, int aSpriteIndex, out bool aIsFiring)
    {
        bool fired = false;
        aIsFiring = false;

        // Time is scaled by fireRateModifier and spent below in steps of one interval, so leftover
        // time carries over to the next frame.
        currentTime += fireRateModifier * NetTime.deltaTime32;

        // Heat ratio clamped to 0.1..0.9. For example, heat 40 of capacity 100 gives 0.4, which
        // sets the sound parameter and picks the per-shot heat below.
        soundSpeed = Mathf.Clamp(currentHeatAmount / overheatCapacity, 0.1f, 0.9f);

        // Above 0.7 each shot adds nothing, above 0.5 it adds 0.025, above 0.3 it adds 0.05, and
        // otherwise 0.075. The 0.4 example lands on 0.05.
        if (soundSpeed > 0.7f)
        {
            overheatCompensator = 0f;
        }
        else if (soundSpeed > 0.5f)
        {
            overheatCompensator = 0.025f;
        }
        else if (soundSpeed > 0.3f)
        {
            overheatCompensator = 0.05f;
        }
        else if (soundSpeed > 0f)
        {
            overheatCompensator = 0.075f;
        }

        // The shot interval falls linearly with heat. For example, FireRate 0.2,
        // FireRateHeatModifier 0.001 and heat 40 give 0.16 seconds.
        Fixed32 fireRate = (Fixed32)weaponAttributes.FireRate - (Fixed32)weaponAttributes.FireRateHeatModifier * (Fixed32)currentHeatAmount;
        // A floor of one sixtieth of a second keeps the interval positive, so the while loop below
        // ends.
        fireRate = FixedMath.Max(fireRate, Fixed32.Fraction(1L, 60));

        if (device.GetButton("Fire"))
        {
            aIsFiring = true;
            AudioController.Set3DAttributes(pulseShootSound, this.transform.position.To3DAttributes());
            AudioController.SetParameterValue(pulseShootSound, "shoot", soundSpeed);
            SpawnFlash(aSpriteIndex);
            // Fires once per whole interval covered. For example, currentTime 0.35 with interval
            // 0.16 gives two shots and leaves 0.03. The loop stops early once the weapon
            // overheats.
            while (currentTime >= fireRate && !isOverheated)
            {
                IncreaseHeat(overheatCompensator);
                SpawnBullet(aPivot, FixedVector2.Rotate(aDirection, NetRandom.Spread((Fixed32)weaponAttributes.Accuracy / accuracyModifier)));
                fired = true;

                currentTime -= fireRate;
            }
            // Records that the weapon is firing, so the release branch clears flashes and sound
            // only once.
            active = !isOverheated;
        }
        else
        {
            // Caps stored time at one interval, so pressing again fires at once but never releases
            // several banked shots together.
            if (currentTime >= fireRate)
            {
                currentTime = fireRate;
            }
            
            if (active)
            {
                active = false;
                DeactivateMuzzleFlashes();
                AudioController.SetParameterValue(pulseShootSound, "shoot", 0f);
            }
        }

        // Silences the loop whenever the weapon is overheated, whatever the button state.
        if (Overheated)
        {
            AudioController.SetParameterValue(pulseShootSound, "shoot", 0f);
        }

        return fired;
    }

    protected void SpawnBullet(GameObject aPivot, FixedVector2 aDirection)
    {
        BrassBlessingProjectile bulletObject = bulletObjectPool.GetObjectComponent<BrassBlessingProjectile>();
        bulletObject.gameObject.transform.rotation = mainPivot.transform.rotation;
        bulletObject.gameObject.transform.position = aPivot.transform.position;

        bulletObject.Launch((Fixed32)weaponAttributes.Force, aDirection, transform.root.gameObject, (Vector2)transform.root.position);
    }

    protected void SpawnFlash(int aSpriteIndex)
    {
        // Lights only the flash at aSpriteIndex and hides the rest. An index outside the array
        // hides them all.
        if (!isOverheated)
        {
            for (int i = 0; i < weaponAttributes.MuzzleFlashObjects.Length; i++)
            {
                if (i != aSpriteIndex)
                {
                    weaponAttributes.MuzzleFlashObjects[i].SetActive(false);
                }
                else
                {
                    weaponAttributes.MuzzleFlashObjects[i].SetActive(true);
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
        foreach (var t in weaponAttributes.MuzzleFlashObjects)
        {
            t.SetActive(false);
        }
    }

    public override void ClearEffects()
    {
        AudioController.SetParameterValue(pulseShootSound, "shoot", 0f);
    }

    private void OnDestroy()
    {
        UnloadFMODEvent();
    }

    private void UnloadFMODEvent(bool releaseEvent = true)
    {
        if (pulseShootSound != null)
        {
            AudioController.Stop(pulseShootSound, "shoot", 0f, STOP_MODE.IMMEDIATE);
            pulseShootSound = null;
        }
    }

    [System.Serializable]
    private class WeaponAttributes
    {
        [SerializeField] private float fireRate;
        [Tooltip("Increase fire rate based the closer the gun is to overheating")]
        [SerializeField] private float fireRateHeatModifier;
        [SerializeField] private float force;
        [SerializeField] private float accuracy = 0.1f;
        [SerializeField] private GameObject[] muzzleFlashObjects;

        public float FireRate { get { return fireRate; } }
        public float FireRateHeatModifier { get { return fireRateHeatModifier; } }
        public float Force { get { return force; } }
        public float Accuracy { get { return accuracy; } }
        public GameObject[] MuzzleFlashObjects { get { return muzzleFlashObjects; } }
    }
}
