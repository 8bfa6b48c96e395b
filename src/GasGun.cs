/*
 * Fires spreads of gas clouds while Fire is held, using the same accumulating timer, heat limit
 * and "shoot" parameter pattern as the flamethrower, with a value of 1 for release or overheat.
 * Each spawned cloud gets a damage-over-time key taken from a counter that cycles, so clouds in a
 * row carry different keys. shotsFired counts frames with Fire held, and is reset along with the
 * key counter on Initialize and OnDeath.
 */
using FMOD.Studio;
using UnityEngine;
using TNetSdk;
using FMODUnity;

public class GasGun : InputWeapon
{
    public float fireRate;
    public float force;
    public float[] angles;

    private int shotsFired;
    private int dotStack;

    private EventInstance gasShootSound;

    public override void Initialize(NetPlayer aInputDevice)
    {
        base.Initialize(aInputDevice);
        shotsFired = 0;
        dotStack = 0;
    }

    new public float accuracy = 0.2f;

    private void OnEnable()
    {
        if (gasShootSound == null)
        {
            gasShootSound = RuntimeManager.CreateInstance(weaponSoundPath);
            AudioController.Start(gasShootSound, "shoot");
        }
    }

    public override bool FireWeapon(GameObject aPivot, FixedVector2 aDirection, int aSpriteIndex, out bool aIsFiring)
    {
        bool didFire = false;
        aIsFiring = false;

        //Clear out any sound param that may referenced
        AudioController.SetParameterValue(gasShootSound, "shoot", 0f);

        currentTime += fireRateModifier * NetTime.deltaTime32;

        if (device.GetButton("Fire"))
        {
            aIsFiring = true;

            shotsFired++;

            AudioController.Set3DAttributes(gasShootSound, transform.position.To3DAttributes());
            AudioController.SetParameterValue(gasShootSound, "shoot", 0.5f);

            while (currentTime >= fireRate && !isOverheated)
            {
                IncreaseHeat();
                float angle;
                for (int i1 = 0; i1 < angles.Length; i1++)
                {
                    angle = angles[i1];
                    // Unlike the flamethrower, the spread is accuracy divided by accuracyModifier,
                    // and the angle itself is not scaled.
                    FixedVector2 vec = aDirection.Rotate(angle + NetRandom.Spread(accuracy / accuracyModifier));

                    // The cloud sprite is rotated by twice the aim angle.
                    SpawnGas(aPivot, vec, angle * 2);
                }

                didFire = true;
                currentTime -= fireRate;
            }

            if (isOverheated)
            {
                AudioController.SetParameterValue(gasShootSound, "shoot", 1f);
            }
        }
        else
        {
            //Play the ending shooting sound
            AudioController.SetParameterValue(gasShootSound, "shoot", 1f);

            currentTime = fireRate;
        }
        return didFire;
    }

    private void SpawnGas(GameObject aPivot, FixedVector2 aDirection, float aDegrees)
    {
        GasGunProjectile gas = bulletObjectPool.GetObjectComponent<GasGunProjectile>();
        //For each dot key we pre cache a DOT request
        gas.dotKey = "Gas" + dotStack;
        if (dotStack > 4)
            dotStack = 0;
        else
            dotStack += 1;

        gas.transform.rotation = mainPivot.transform.rotation;
        gas.transform.position = aPivot.transform.position;

        gas.transform.Rotate(gas.transform.forward * aDegrees);

        gas.Launch(force, aDirection, transform.root.gameObject, transform.root.position);
    }

    public override void OnDeath()
    {
        base.OnDeath();

        shotsFired = 0;
        dotStack = 0;
    }

    public override void ClearEffects()
    {
        AudioController.SetParameterValue(gasShootSound, "shoot", 0f);
    }

    private void OnDestroy()
    {
        UnloadFMODEvent();
    }

    private void UnloadFMODEvent()
    {
        if (gasShootSound != null)
        {
            AudioController.Stop(gasShootSound, "shoot");
            gasShootSound = null;
        }
    }
}
