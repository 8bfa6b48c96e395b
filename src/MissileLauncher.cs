/*
 * A held weapon that launches pooled missiles while Fire is held, at most one per fireRate
 * interval, and splits the latest missile when Fire is released. The accumulator currentTime grows
 * by frame time scaled by fireRateModifier and pays for each shot. Each launch direction is nudged
 * sideways by launchSpread.
 */
using UnityEngine;

public class MissileLauncher : InputWeapon
{
    public float fireRate;

    public float initialForce;

    public GameObject[] muzzleFlashObjects;

    /// <summary>
    /// The latest missile; it is cleared after splitting, so a missile splits at most once.
    /// </summary>
    private MissileLauncherProjectile currentProjectile = null;

    [SerializeField, FMODUnity.EventRef, Header("FMOD Events")]
    private string missileSplitSoundName;

    public float launchSpread = 0.1f;

    public override void Initialize(NetPlayer aInputDevice)
    {
        base.Initialize(aInputDevice);
        DeactivateMuzzleFlashes();
        // Starting the accumulator full lets the first press fire at once.
        currentTime = (Fixed32)fireRate;
    }

    public override bool FireWeapon(GameObject aPivot, FixedVector2 aDirection, int aSpriteIndex, out bool aIsFiring)
    {
        bool result = false;
        aIsFiring = false;
        currentTime += fireRateModifier * NetTime.deltaTime32;
        // A split needs the button released this frame and the latest missile still active, with
        // splits left and its force increased.
        if (device.GetButtonUp("Fire") && null != currentProjectile && currentProjectile.SplitCount > 0 && currentProjectile.gameObject.activeSelf && currentProjectile.ForceIncreased)
        {
            SplitMissile();
            AudioController.PlayOneShot(missileSplitSoundName, transform.position);
        }
        Fixed32 fireInterval = (Fixed32)fireRate;
        if (device.GetButton("Fire"))
        {
            aIsFiring = true;
            active = true;
            if (currentTime >= fireInterval)
            {
                IncreaseHeat(0f);
                SpawnFlash(aSpriteIndex);
                SpawnPrimaryBullet(aPivot, aDirection);
                AudioController.PlayOneShot(weaponSoundPath, transform.position);
                result = true;
                // Subtracting rather than zeroing carries leftover time forward; for example, an
                // interval of 0.5 and an accumulator of 0.52 leave 0.02 toward the next shot.
                currentTime -= fireInterval;
            }
            else
            {
                DeactivateMuzzleFlashes();
            }
        }
        else
        {
            if (currentTime > fireInterval)
            {
                // Caps the accumulator while Fire is not held, so idle time cannot bank several
                // rapid shots.
                currentTime = fireInterval;
            }
            if (active)
            {
                active = false;
                DeactivateMuzzleFlashes();
            }
        }
        return result;
    }

    protected void SpawnFlash(int aSpriteIndex)
    {
        if (!isOverheated)
        {
            for (int i = 0; i < muzzleFlashObjects.Length; i++)
            {
                // Only the flash matching the sprite index is shown; an index outside the array
                // shows none.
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

    private void SpawnPrimaryBullet(GameObject aPivot, FixedVector2 aDirection)
    {
        SpawnBullet(aPivot, aDirection);
        StartCoroutine(RumbleOnce());
    }

    protected void SpawnBullet(GameObject aPivot, FixedVector2 aDirection)
    {
        currentProjectile = bulletObjectPool.GetObjectComponent<MissileLauncherProjectile>();
        // The rotation is copied from the main pivot before launch, and the missile is launched
        // with the root object as its owner.
        currentProjectile.transform.rotation = mainPivot.transform.rotation;
        currentProjectile.transform.position = aPivot.transform.position;
        currentProjectile.SetDirection(aDirection);
        FixedVector2 launchDirection = ApplyOffsetToLaunch(aDirection, currentProjectile.gameObject);
        currentProjectile.Launch(initialForce, (Vector3)launchDirection, transform.root.gameObject, transform.root.position);
    }

    private void SplitMissile()
    {
        currentProjectile.SplitMissile(initialForce);
        currentProjectile = null;
    }

    private FixedVector2 ApplyOffsetToLaunch(FixedVector2 aDirection, GameObject aBullet)
    {
        // The offset is launchSpread to one side or the other along the bullet's up axis; for
        // example, direction (1, 0), up (0, 1) and spread 0.1 give (1, ±0.1), which normalizes to
        // about (0.995, ±0.0995).
        Fixed32 offset = FixedMath.Sign(NetRandom.Spread((Fixed32)launchSpread)) * (Fixed32)launchSpread;
        aDirection += offset * (FixedVector2)aBullet.transform.up;
        aDirection = FixedVector2.Normalize(aDirection);
        return aDirection;
    }

    public override void DeactivateMuzzleFlashes()
    {
        foreach (GameObject flash in muzzleFlashObjects)
        {
            flash.SetActive(false);
        }
    }
}
