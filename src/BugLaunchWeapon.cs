/*
 * Burst-firing launcher. Time builds up until fireRate is reached, then one shot leaves every
 * burstFireTime seconds until burstFireAmount shots have fired, and the cooldown restarts from
 * zero. An optional charge animator and aperture object show the firing state, and StopChargeAnim
 * turns them off. FireWeapon always returns false.
 */
using UnityEngine;

public class BugLaunchWeapon : Weapon
{
    public float fireRate;
    public float force;

    public int burstFireAmount;
    [SerializeField]
    private GameObject apertureObject;
    [SerializeField]
    private Animator chargeAnim;
    private float currentBurstFireTime;
    private int currentBurstFireAmount;
    /// <summary>
    /// Gap between shots within one burst.
    /// </summary>
    private float burstFireTime = 0.1f;

    public override bool FireWeapon(GameObject aPivot, FixedVector2 aDirection, int aSpriteIndex, out bool aIsFiring)
    {
        // While the cooldown is complete, every call is part of the burst. For example, fireRate 2
        // with burstFireAmount 3 fires at about 0.1, 0.2 and 0.3 seconds after the cooldown ends,
        // then waits 2 seconds again.
        if (currentTime >= (Fixed32)fireRate)
        {
            aIsFiring = true;

            if (chargeAnim)
            {
                chargeAnim.SetBool("inFiringState", true);
                apertureObject.SetActive(true);
            }

            AudioController.PlayOneShot(weaponSoundPath, transform.position);

            currentBurstFireTime += NetTime.deltaTime;
            if (currentBurstFireTime > burstFireTime)
            {
                SpawnBulletAndFlash(aPivot, aDirection);
                if (chargeAnim)
                {
                    chargeAnim.SetTrigger("Fire");
                }
                currentBurstFireAmount++;
                currentBurstFireTime = 0f;
            }

            if (currentBurstFireAmount >= burstFireAmount)
            {
                currentTime = (Fixed32)0;
                currentBurstFireAmount = 0;
            }
        }
        else
        {
            // Time only builds up outside a burst.
            currentTime += NetTime.deltaTime32;
            aIsFiring = false;
        }
        return false;
    }

    protected void SpawnBulletAndFlash(GameObject aPivot, FixedVector2 aDirection)
    {
        LaunchWeaponProjectile bulletObject = bulletObjectPool.GetObjectComponent<LaunchWeaponProjectile>();
        bulletObject.transform.rotation = mainPivot.transform.rotation;
        bulletObject.transform.position = aPivot.transform.position;

        bulletObject.Launch((Fixed32)force, aDirection, transform.root.gameObject);
    }
    public void StopChargeAnim()
    {
        if (chargeAnim)
        {
            chargeAnim.SetBool("inFiringState", false);
            apertureObject.SetActive(false);
        }
    }

    /// <summary>
    /// An empty override, so the base OnDeath logic does not run for this weapon.
    /// </summary>
    public override void OnDeath()
    {
    }

    /// <summary>
    /// Lets callers set cooldown progress directly and restarts the gap between burst shots.
    /// </summary>
    public void ResetShootTime(float aTimeValue)
    {
        currentTime = (Fixed32)aTimeValue;
        currentBurstFireTime = 0f;
    }
}
