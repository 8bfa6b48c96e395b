/*
 * A grenade whose first timeout does not explode: it locks in place, turns on a light and the
 * "shoot" sound, and starts spinning while firing flame projectiles. At each FireRate interval it
 * sends one flame along each of AngleCount evenly spaced directions. When the timer runs out a
 * second time, the real explosion happens, and the light and sound are shut off. RePool stops the
 * firing coroutine and clears the triggered, locked and rotation state.
 */
using System.Collections;
using UnityEngine;
using TNetSdk;
using FMODUnity;
using FMOD.Studio;

public class GrenadeIncendiaryPinwheel : LaunchThrownWeaponProjectile
{
    [SerializeField] private PinwheelAttributes pinwheelAttributes;
    private bool triggered;

    private int angleOffset;

    [Header("FMOD Events")]
    [EventRef, SerializeField] private string weaponSoundName;
    private EventInstance flameShootSound;

    private Fixed32 rotation = 0;

    public override void Initialize()
    {
        base.Initialize();

        // Integer division: 4 angles give 90 degrees apart, while 7 give 51, which leaves a small
        // gap.
        angleOffset = 360 / pinwheelAttributes.AngleCount;
    }

    private void OnEnable()
    {
        // A new sound instance is made each time the object is enabled.
        flameShootSound = RuntimeManager.CreateInstance(weaponSoundName);
        AudioController.Start(flameShootSound, "shoot");
    }

    public override void RePool()
    {
        // This ends the endless Fire loop; nothing else in this class stops it.
        StopAllCoroutines();
        triggered = false;
        Rigidbody.Locked = false;

        rotation = 0;

        base.RePool();
    }

    protected override void Update()
    {
        base.Update();

        if (triggered)
        {
            // Rotation is kept in degrees as Fixed32 and grows by SpinSpeed × frame time; it only
            // advances after the pinwheel is triggered.
            rotation += pinwheelAttributes.SpinSpeed * NetTime.deltaTime32;
            transform.eulerAngles = new Vector3(0, 0, rotation);
        }
    }

    protected override void HandleTime()
    {
        currentTime += NetTime.deltaTime;
        if (currentTime >= timeToDestroy + timeToDestroyModifier)
        {
            // The timer is reset so that the next full timeToDestroy period runs up to the second
            // Explode, which is the real explosion.
            currentTime = 0;
            Explode();
        }
    }

    public override void Explode()
    {
        // The first call turns the grenade into a pinwheel, and a later call runs the actual
        // explosion.
        if (!triggered)
        {
            if (pinwheelAttributes.Pool == null)
            {
                pinwheelAttributes.Pool = HiveManager.Instance.GetPool(pinwheelAttributes.Prefab);
            }

            StartCoroutine(Fire());
        }
        else
        {
            base.Explode();
            AudioController.SetParameterValue(flameShootSound, "shoot", 0f);
            pinwheelAttributes.PinwheelLight.enabled = false;

            UnloadFMODEvent();
        }
    }

    private IEnumerator Fire()
    {
        // Locking keeps the pinwheel in place while it fires.
        Rigidbody.Locked = true;
        triggered = true;
        AudioController.Set3DAttributes(flameShootSound, transform.position.To3DAttributes());
        AudioController.SetParameterValue(flameShootSound, "shoot", 0.5f);
        pinwheelAttributes.PinwheelLight.enabled = true;

        while (true)
        {
            yield return NetWaitFor.Seconds(this, pinwheelAttributes.FireRate);

            for (int i = 0; i < pinwheelAttributes.AngleCount; i++)
            {
                // With rotation 30 and an offset of 90, the flames leave at 30, 120, 210 and 300
                // degrees, so the pattern turns as the pinwheel spins.
                Fixed32 angle = rotation + angleOffset * i;
                Projectile flame = pinwheelAttributes.Pool.GetObjectComponent<Projectile>();
                // Handing over the shooter passes this grenade's owner on to the spawned flames.
                flame.shooter = shooter;
                flame.gameObject.SetActive(true);
                flame.gameObject.GetComponentInChildren<Light>().enabled = false;
                flame.transform.position = transform.position;
                flame.transform.eulerAngles = new Vector3(0, 0, angle);
                NetRandom.Log("New flame at " + NetTools.ToFixed(flame.transform.position));
                // The angle is converted to radians before it is turned into a force vector of
                // size ProjectileForce.
                flame.Rigidbody.AddForce(FixedVector2.InDirection(FixedMath.Deg2Rad * angle, pinwheelAttributes.ProjectileForce));
                NetRandom.Log("New flame at " + NetTools.ToFixed(flame.transform.position) + " vel " + flame.Rigidbody.Velocity);
            }
        }
    }

    [System.Serializable]
    private class PinwheelAttributes
    {
        [SerializeField] private GameObject prefab;
        [SerializeField, Tooltip("Number of angles at which to shoot projectiles. The real angles are evenly dispersed in 360 degeres")] private int angleCount = 4;
        [SerializeField] private float projectileForce = 200;
        [SerializeField, Tooltip("Fire rate of zero (0) is once per frame")] private float fireRate;
        [SerializeField] private float spinSpeed = 6;
        [SerializeField] private Light pinwheelLight;

        private ObjectPool pool;

        public int AngleCount { get { return angleCount; } }
        public GameObject Prefab { get { return prefab; } }
        public ObjectPool Pool { get { return pool; } set { pool = value; } }
        public float ProjectileForce { get { return projectileForce; } }
        public float FireRate { get { return fireRate; } }
        public float SpinSpeed { get { return spinSpeed; } }
        public Light PinwheelLight { get { return pinwheelLight; } }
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
        }
    }
}
