/*
 * A charge weapon. While Fire is held and the cooldown has elapsed, it takes one projectile from
 * the pool and keeps it at the muzzle as its charge rises. Releasing Fire adds heat in proportion
 * to the charge level, shows a level-specific flash and plays a level-specific sound, then
 * launches the projectile. A single looping charge sound, created in OnEnable, has its "charge"
 * parameter raised with the level and reset to 0 on launch or in ClearEffects. currentProjectile
 * is the only shot held at a time; OnDeath and ClearEffects return it to the pool.
 */
using UnityEngine;
using FMODUnity;

public class PlasmaCharger : InputWeapon
{
    public float fireRate;
    public float force;
	public float muzzleFlashLengh;
	public float levelOverheatMultiplier;
    public GameObject[] muzzleFlashObjects = default(GameObject[]);

    private PlasmaChargerProjectile currentProjectile;

    private float muzzleFlashTimer;

	[Header("FMOD Events")]
	[SerializeField]
	[EventRef]
	string level1ShootSoundName;
	[SerializeField]
	[EventRef]
	string level2ShootSoundName;
	[SerializeField]
	[EventRef]
	string level3ShootSoundName;

	FMOD.Studio.EventInstance chargeSound;

	public override void Initialize(NetPlayer aInputDevice)
	{
		base.Initialize(aInputDevice);
		DeactivateMuzzleFlashes();
	}

	void OnEnable()
	{
		// The instance is created only once and survives disable and re-enable until OnDestroy
		// stops it.
		if(chargeSound == null)
		{
			chargeSound = RuntimeManager.CreateInstance(weaponSoundPath);
			AudioController.Start(chargeSound, "charge");
		}
	}

	public override bool FireWeapon(GameObject aPivot, FixedVector2 aDirection, int aSpriteIndex, out bool aIsFiring)
	{
		bool fired = false;
		aIsFiring = false;
		// currentTime keeps counting while a shot is held; it only gates the spawning of a new
		// projectile.
		currentTime += fireRateModifier * NetTime.deltaTime32;
		muzzleFlashTimer += NetTime.deltaTime;

		Fixed32 fireRateFixed = fireRate;

		if (device.GetButton("Fire"))
		{
            aIsFiring = true;
			AudioController.Set3DAttributes(chargeSound, RuntimeUtils.To3DAttributes(transform.position));
			if (currentProjectile == null)
			{ 
		        // After a launch currentTime is zeroed, so the next charge can begin only fireRate
		        // seconds, scaled by fireRateModifier, later.
		        if (currentTime >= fireRate)
		        {
		            muzzleFlashObjects[aSpriteIndex].SetActive(false);
                    SpawnBullet(aPivot);
		        }
            }
            else
            {
                currentProjectile.UpdateCharge(fireRateModifier);
				int level = currentProjectile.GetChargeLevel;
				// Levels map to parameter values 0→0.2, 1→0.4, 2 and above→0.6.
				if (level == 0)
				{
					AudioController.SetParameterValue(chargeSound, "charge", 0.2f);
				}
				else if (level == 1)
				{
					AudioController.SetParameterValue(chargeSound, "charge", 0.4f);
				}
				else if (level >= 2)
				{
					AudioController.SetParameterValue(chargeSound, "charge", 0.6f);
				}
            }
		}
		else if (device.GetButtonUp("Fire"))
		{
		    DeactivateMuzzleFlashes();

		    // This cap only takes effect when Fire is released with no projectile held; otherwise
		    // currentTime is set to 0 below. It stops idle time from building up beyond one
		    // cooldown.
		    if (currentTime > fireRateFixed)
		    {
		        currentTime = fireRateFixed;
		    }

		    if (currentProjectile != null)
		    {
				// Heat is the level times the multiplier: level 2 with a multiplier of 5 adds 10,
				// and level 0 adds nothing.
				IncreaseHeat(currentProjectile.GetChargeLevel * levelOverheatMultiplier);
				ShowFlash(aSpriteIndex);
                LaunchBullet(aDirection, aSpriteIndex);
                muzzleFlashTimer = 0;
		        fired = true;
		        currentTime = 0;
            }

		    aIsFiring = false;
		}

		// This runs after the release branch, where currentProjectile was already cleared, so
		// holdHeat stays set only on frames that are still charging.
		if (currentProjectile != null)
		{
            holdHeat = true;
			// The held shot follows aPivot's position but mainPivot's rotation, matching
			// SpawnBullet.
			currentProjectile.transform.position = aPivot.transform.position;
			currentProjectile.transform.rotation = mainPivot.transform.rotation;
		}

		// muzzleFlashTimer is reset at each launch, so the flash is shown for muzzleFlashLengh
		// seconds.
		if (muzzleFlashTimer >= muzzleFlashLengh)
		{
		    DeactivateMuzzleFlashes();
		}

		return fired;
	}

	protected void SpawnBullet(GameObject aPivot)
	{
	    currentProjectile = bulletObjectPool.GetObjectComponent<PlasmaChargerProjectile>();

        currentProjectile.transform.rotation = mainPivot.transform.rotation;
        currentProjectile.transform.position = aPivot.transform.position;
	}

	protected void LaunchBullet(FixedVector2 aDirection, int aSpirteIndex)
	{
		int level = currentProjectile.GetChargeLevel;
		if (level == 0)
		{
			AudioController.PlayOneShot(level1ShootSoundName, transform.position);
		}
		else if (level == 1)
		{
			AudioController.PlayOneShot(level2ShootSoundName, transform.position);
		}
		else if (level >= 2)
		{
			AudioController.PlayOneShot(level3ShootSoundName, transform.position);
			// Only the top charge level triggers a controller rumble.
			StartCoroutine(RumbleOnce());
		}
		AudioController.SetParameterValue(chargeSound, "charge", 0f);

		// The owner root's position is passed as the origin, so the base linecast from there to
		// the muzzle hits anything standing in between.
		currentProjectile.Launch(force, aDirection, transform.root.gameObject, transform.root.position);
		// The reference is cleared so that continuing to hold Fire starts a new charge instead of
		// moving the launched shot.
		currentProjectile = null;
        holdHeat = false;
	}

	protected void ShowFlash(int aSpriteIndex)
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
				// The level is clamped to 0–2 for the animator.
				muzzleFlashObjects[i].GetComponent<Animator>().SetInteger("ChargeLevel", Mathf.Clamp(currentProjectile.GetChargeLevel, 0, 2));
			}
		}
        
	}
    public override void DeactivateMuzzleFlashes()
    {
        foreach (GameObject flash in muzzleFlashObjects)
	    {
		    flash.SetActive(false); 
	    }
    }

    public override void OnDeath()
    {
        if (currentProjectile != null)
        {
            // A shot still being charged is returned to the pool so it isn't left parked at the
            // muzzle.
            currentProjectile.RePool();
            currentProjectile = null;
        }
        
        base.OnDeath();
    }

    public override void ClearEffects()
    {
        if (currentProjectile != null)
        {
            currentProjectile.RePool();
            currentProjectile = null;
        }
		AudioController.SetParameterValue(chargeSound, "charge", 0f);
    }

	private void OnDestroy()
	{
		UnloadFMODEvent();
	}

	private void UnloadFMODEvent()
	{
		if(chargeSound != null)
		{
			AudioController.Stop(chargeSound, "charge");
			chargeSound = null;
		}
	}
}
