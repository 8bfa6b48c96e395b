/*
 * A rail weapon that fires at most one shot per frame while Fire is held, once the built-up time
 * reaches fireRate. Each shot takes a RailgunProjectile from the pool, launches it with railLength
 * and plays a one-shot sound. The muzzle flash stays on only on frames that fire and is hidden on
 * the held frames in between. Releasing Fire caps the stored time at one interval and clears the
 * flashes once.
 */
using UnityEngine;

public class Railgun : InputWeapon
{
    [SerializeField] public float fireRate;
    [SerializeField] private float railLength;
    [SerializeField] private GameObject[] muzzleFlashObjects = default(GameObject[]);

    public override void Initialize(NetPlayer aInputDevice)
    {
        base.Initialize(aInputDevice);
        DeactivateMuzzleFlashes();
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
            active = true;

            // Leftover time carries over: with fireRate 0.5 and currentTime 0.6, 0.1 remains for
            // the next shot.
            if (currentTime >= fireRateFixed)
            {
				IncreaseHeat(0f);
                SpawnFlash(aSpriteIndex);
                SpawnBullet(aPivot, aDirection);
				AudioController.PlayOneShot(weaponSoundPath, transform.position);
				fired = true;
                currentTime -= fireRateFixed;
            }
            else
            {
                DeactivateMuzzleFlashes();
            }
        }
        else
        {
            // The cap stops a long pause from building up more than one ready shot.
            if (currentTime > fireRateFixed)
            {
                currentTime = fireRateFixed;
            }

            if (active)
            {
                active = false;
                DeactivateMuzzleFlashes();
            }
        }

        return fired;
    }

    protected void SpawnBullet(GameObject aPivot, FixedVector2 aDirection)
    {
        RailgunProjectile pew = bulletObjectPool.GetObjectComponent<RailgunProjectile>();

        pew.transform.position = aPivot.transform.position;
        // railLength goes where the other weapons pass force, through the overload with no origin
        // linecast, and unlike them no rotation is set here.
        pew.Launch((Fixed32)railLength, aDirection, transform.root.gameObject);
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
        DeactivateMuzzleFlashes();
    }

    public override void DeactivateMuzzleFlashes()
    {
        foreach (GameObject flash in muzzleFlashObjects)
        {
            flash.SetActive(false);
        }
    }
}
