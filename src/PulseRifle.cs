/*
 * An automatic weapon. While Fire is held, the time built up each frame pays for as many shots as
 * fit in fireRate steps, and each shot is rotated by a random spread and launched from the pool. A
 * shot counter flags every explodeModulo-th shot to explode on impact. A single looping sound,
 * created in OnEnable, has its "shoot" parameter set to 0.5 while firing, 1 on release or
 * overheat, and 0 in ClearEffects.
 */
using UnityEngine;
using FMODUnity;
using Rewired;

public class PulseRifle : InputWeapon
{
    [SerializeField] private float fireRate;
    [SerializeField] private float force;
    [SerializeField] private float accuracy = 0.1f;
    [SerializeField] private GameObject[] muzzleFlashObjects = default(GameObject[]);
    [SerializeField] private int explodeModulo;
    int shotsFired;

	[SerializeField]
	[EventRef]
	FMOD.Studio.EventInstance pulseShootSound;

    public override void Initialize(NetPlayer aInputDevice)
    {
        base.Initialize(aInputDevice);
        shotsFired = 0;
        DeactivateMuzzleFlashes();
    }

	private void OnEnable()
	{
		if(pulseShootSound == null)
		{
			pulseShootSound = RuntimeManager.CreateInstance(weaponSoundPath);
			AudioController.Start(pulseShootSound, "shoot");
		}
	}

	public override bool FireWeapon(GameObject aPivot, FixedVector2 aDirection, int aSpriteIndex, out bool aIsFiring)
    {
        bool fired = false;
        aIsFiring = false;
        currentTime += fireRateModifier * NetTime.deltaTime32;
        Fixed32 fireRateFixed = fireRate;
        if (device.GetButton("Fire"))
        {
            aIsFiring = true;
			AudioController.Set3DAttributes(pulseShootSound, RuntimeUtils.To3DAttributes(transform.position));
			AudioController.SetParameterValue(pulseShootSound, "shoot", 0.5f); 
			SpawnFlash(aSpriteIndex);
            // Several shots can fire in one frame. With fireRate 0.1 and currentTime 0.25, two
            // shots fire and 0.05 carries over. The loop stops as soon as the weapon overheats.
            while (currentTime >= fireRateFixed && !isOverheated)
            {
				IncreaseHeat(0f);
				// The spread is divided by accuracyModifier, so a larger modifier narrows the
				// cone.
				FixedVector2 offsetDirection = FixedVector2.Rotate(aDirection, NetRandom.Spread((Fixed32)accuracy / accuracyModifier));
                SpawnBullet(aPivot, offsetDirection);
                ++shotsFired;
                fired = true;
                currentTime -= fireRateFixed;
            }

            active = true;
            if (isOverheated)
            {
                AudioController.SetParameterValue(pulseShootSound, "shoot", 1f);
            }
        }
        else
        {
            // While Fire is not held, stored time is capped at one interval, so pressing again
            // gives at most one immediate shot rather than a burst.
            if (currentTime > fireRateFixed)
            {
                currentTime = fireRateFixed;
            }

            // active makes the release cleanup run once, on the first frame after firing stops.
            if (active)
            {
                active = false;
                DeactivateMuzzleFlashes();
                AudioController.SetParameterValue(pulseShootSound, "shoot", 1f);
            }
        }

        return fired;
    }

    protected void SpawnBullet(GameObject aPivot, FixedVector2 aDirection)
    {
        PulseRifleProjectile pew = bulletObjectPool.GetObjectComponent<PulseRifleProjectile>();

        pew.transform.rotation = mainPivot.transform.rotation;
        pew.transform.position = aPivot.transform.position;
        // shotsFired is incremented only after this call, so the first shot sees 0. With
        // explodeModulo 3, the shots counted as 1, 4, 7… explode; with 1 none do, and 0 would
        // throw a division by zero.
        pew.ShouldExplode = (shotsFired % explodeModulo) == 1;
        pew.Launch(force, aDirection, transform.root.gameObject, transform.root.position);
    }

    protected void SpawnFlash(int aSpriteIndex)
    {
        if (!isOverheated)
        {
            for (int i = 0; i < muzzleFlashObjects.Length; ++i)
            {
                if (i != aSpriteIndex)
                {
                    muzzleFlashObjects[i].SetActive(false);
                }
                else
                {
                    muzzleFlashObjects[i].SetActive(true);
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
        // The explode cycle restarts after death.
        shotsFired = 0;
        DeactivateMuzzleFlashes();
    }

    public override void DeactivateMuzzleFlashes()
    {
        foreach (GameObject flash in muzzleFlashObjects)
        {
            flash.SetActive(false);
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

	private void UnloadFMODEvent()
	{
		if(pulseShootSound != null)
		{
			AudioController.Stop(pulseShootSound, "shoot");
			pulseShootSound = null;
		}
	}
}
