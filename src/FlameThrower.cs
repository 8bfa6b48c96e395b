/*
 * Turns held Fire input into volleys of flame projectiles, one per entry in angles, paced by an
 * accumulating timer and limited by the base weapon's heat. Each frame FireWeapon adds scaled
 * time, fires as many volleys as the timer allows, and drives a looping sound through its "shoot"
 * parameter. The parameter goes to 0 at the start of each frame, to 0.5 while firing, and to 1.5
 * on release or overheat. Every volley bumps shotsFired, which decides which flames keep their
 * light.
 */
using UnityEngine;
using TNetSdk;
using FMODUnity;

public class FlameThrower : InputWeapon
{
    public float fireRate;
    public float force;
    public float[] angles;

    [SerializeField] public int lightDivisor;
    private int shotsFired;

    [SerializeField, EventRef] private FMOD.Studio.EventInstance flameShootSound;

    public override void Initialize(NetPlayer aInputDevice)
    {
        base.Initialize(aInputDevice);
        shotsFired = 0;
    }

    /// <summary>
    /// Hides the base accuracy; FireWeapon multiplies it by accuracyModifier to get the random
    /// spread.
    /// </summary>
    new public float accuracy = 0.2f;
    private void OnEnable()
    {
        if (flameShootSound == null)
        {
            flameShootSound = RuntimeManager.CreateInstance(weaponSoundPath);
            AudioController.Start(flameShootSound, "shoot");
        }
    }

    public override bool FireWeapon(GameObject aPivot, FixedVector2 aDirection, int aSpriteIndex, out bool aIsFiring)
    {
        bool didFire = false;
        aIsFiring = false;

        //Clear out any sound param that may referenced
        AudioController.SetParameterValue(flameShootSound, "shoot", 0f);

        // Time carries over between frames, so with fireRate 0.05 and a frame of 0.12, the loop
        // below fires two volleys and leaves 0.02.
        currentTime += fireRateModifier * NetTime.deltaTime32;

        if (device.GetButton("Fire"))
        {
            aIsFiring = true;
            AudioController.Set3DAttributes(flameShootSound, transform.position.To3DAttributes());
            AudioController.SetParameterValue(flameShootSound, "shoot", 0.5f);

            // The loop can run more than once per frame so that slow frames do not lower the
            // output; overheating stops it mid-frame.
            while (currentTime >= fireRate && !isOverheated)
            {
                IncreaseHeat();
                float angle;
                for (int i1 = 0; i1 < angles.Length; i1++)
                {
                    angle = angles[i1];
                    // The configured angle is divided by accuracyModifier while the spread is
                    // multiplied by it; e.g. angle 10 with modifier 2 aims 5 degrees off, with
                    // extra spread from 0.2 × 2.
                    FixedVector2 vec = aDirection.Rotate(angle / accuracyModifier + NetRandom.Spread(accuracy * accuracyModifier));

                    SpawnFlame(aPivot, vec, angle / 2 / accuracyModifier);
                }

                shotsFired++;
                didFire = true;
                currentTime -= fireRate;
            }

            if (isOverheated)
            {
                AudioController.SetParameterValue(flameShootSound, "shoot", 1.5f);
            }
        }
        else
        {
            //Play the ending shooting sound
            AudioController.SetParameterValue(flameShootSound, "shoot", 1.5f);

            // Setting the timer to fireRate lets the next press fire a volley on its very first
            // frame.
            currentTime = fireRate;
        }
        return didFire;
    }

    private void SpawnFlame(GameObject aPivot, FixedVector2 aDirection, float aDegrees)
    {

        FlameThrowerProjectile flame = bulletObjectPool.GetObjectComponent<FlameThrowerProjectile>();
        Light light = flame.GetComponentInChildren<Light>();
        // shotsFired counts earlier volleys, so with a divisor of 3 the volleys with counts 1, 4,
        // 7 (the 2nd, 5th, 8th) get a light, and the rest are spawned dark.
        light.enabled = (shotsFired % lightDivisor) == 1;
        flame.transform.rotation = mainPivot.transform.rotation;
        flame.transform.position = aPivot.transform.position;

        // The sprite turns by half the (scaled) aim angle on top of the main pivot's rotation.
        flame.transform.Rotate(flame.transform.forward * aDegrees);

        flame.Launch(force, aDirection, transform.root.gameObject, transform.root.position);
    }

    public override void OnDeath()
    {
        base.OnDeath();

        shotsFired = 0;
    }

    public override void ClearEffects()
    {
        AudioController.SetParameterValue(flameShootSound, "shoot", 0f);
    }

    private void OnDestroy()
    {
        UnloadFMODEvent();
    }

    private void UnloadFMODEvent()
    {
        if (flameShootSound != null)
        {
            AudioController.Stop(flameShootSound, "shoot");
            flameShootSound = null;
        }
    }
}
