/*
 * Lets a mushroom react to overlapping colliders and shoot pooled gas projectiles. Each Update
 * polls overlaps through NetTriggerHelper rather than Unity trigger callbacks. A matching collider
 * sets the animator's "Triggered" bool, raises the shoot sound parameter and starts a cooldown
 * that clears the bool after cooldown seconds. ExpelGas is public, and nothing in this file calls
 * it. It launches Projectiles from the pool at a randomized angle, then lowers the sound parameter
 * after soundStopDelay. Awake gets or builds the pool, Start sets up the overlap helper and
 * collider, and OnEnable creates the sound instance with its parameter at 0, which OnDisable and
 * OnDestroy stop.
 */
using System;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using System.Collections;

public class GasCloudMushroomHazard : MonoBehaviour
{
    [System.Serializable]
    public struct GasAttributes
    {
        [SerializeField]
        private GameObject prefab;

        [SerializeField]
        [Tooltip("Variance in each expelled gas projectile.")]
        private float angleVariance;

        [SerializeField]
        [Tooltip("Offset the base angle of the expelled gas. This is required since how the angle is retrieved may not be exactly how we want it.")]
        private float angleOffset;

        [SerializeField]
        private float force;

        /// <summary>
        /// The pool is not serialized and is filled in at runtime by Awake.
        /// </summary>
        private ObjectPool pool;

        public GameObject Prefab
        {
            get { return prefab; }
        }

        public float AngleVariance
        {
            get { return angleVariance; }
        }

        public float AngleOffset
        {
            get { return angleOffset; }
        }

        public float Force
        {
            get { return force; }
        }

        public ObjectPool Pool
        {
            get { return pool; }
            set { pool = value; }
        }
    }

    [SerializeField]
    private Animator animator;

    [SerializeField]
    private GasAttributes gasAttributes;

    [SerializeField]
    private LayerMask triggerLayers;

    private NetTriggerHelper triggerHelper;

    private Collider2D objectCollider;

    [Header("FMOD Events")]
    [EventRef]
    [SerializeField]
    private string hazSoundName;

    private EventInstance hazShootSound;

    [SerializeField]
    private float cooldown = 5;

    [SerializeField]
    private float soundStopDelay = 2;

    private void Awake()
    {
        // Obtains the pool of gas this object will expel and creates one if it has none
        this.gasAttributes.Pool = HiveManager.Instance.GetPool(this.gasAttributes.Prefab);
        // If HiveManager has no pool for this prefab, a new pool object is created and sized from
        // the prefab's Projectile.poolSize.
        if (this.gasAttributes.Pool == null)
        {
            GameObject poolObject = new GameObject(string.Format("Gas Cloud Hazard projectile pool"));
            this.gasAttributes.Pool = poolObject.AddComponent<ObjectPool>();
            this.gasAttributes.Pool.Initialize<Projectile>(this.gasAttributes.Prefab, this.gasAttributes.Prefab.GetComponent<Projectile>().poolSize, false);
        }
    }

    private void Start()
    {
        this.triggerHelper = new NetTriggerHelper(triggerLayers, 4);
        this.objectCollider = GetComponent<Collider2D>();
    }

    private void OnEnable()
    {
        hazShootSound = RuntimeManager.CreateInstance(hazSoundName);

        AudioController.Start(hazShootSound, "shoot", 0, new FMOD.ATTRIBUTES_3D());
    }

    private void Update()
    {
        // The call returns how many colliders overlap right now, and each one is checked every
        // frame it stays, not only when it enters.
        int numEntering = this.triggerHelper.UpdateFor(this.objectCollider);
        for (int i = 0; i < numEntering; i++)
        {
            this.SyncTriggerStay2D(this.triggerHelper.current[i]);
        }
    }

    private void SyncTriggerStay2D(Collider2D aCollider)
    {
        if (!animator.GetBool("Triggered"))
        {
            // The layer check shifts 1 by the layer number: a collider on layer 8 gives 256, which
            // is nonzero only if bit 8 is set in triggerLayers.
            if ((this.triggerLayers.value & 1 << aCollider.gameObject.layer) != 0)
            {
                // No retrigger happens while the base layer's current state is tagged Expel.
                if (!animator.GetCurrentAnimatorStateInfo(0).IsTag("Expel"))
                {
                    animator.SetBool("Triggered", true);
                    AudioController.Set3DAttributes(hazShootSound, base.transform.position.To3DAttributes());
                    AudioController.SetParameterValue(hazShootSound, "shoot", 0.5f);
                    // The bool stays true until the cooldown clears it, so the check above ignores
                    // every overlap for cooldown seconds.
                    StartCoroutine(HazardCooldown());
                }
            }
        }
    }

    public void ExpelGas(int aAmount)
    {
        for (int i = 0; i < aAmount; i++)
        {
            float angleVariance = NetRandom.Range(-this.gasAttributes.AngleVariance, this.gasAttributes.AngleVariance);
            // The unsigned 0 to 180 degree angle plus variance and offset gets the sign of up.y.
            // For example, 90 + 5 + 0 becomes 95, or -95 when the mushroom points downward.
            float angle = (Vector3.Angle(transform.position, transform.up) + angleVariance + this.gasAttributes.AngleOffset) * Mathf.Sign(base.transform.up.y);
            // The degrees are converted to radians in fixed point to build the launch direction.
            FixedVector2 vector = FixedVector2.InDirection((Fixed32)angle * FixedMath.Deg2Rad);
            Projectile gasProjectile = this.gasAttributes.Pool.GetObjectComponent<Projectile>();
            gasProjectile.gameObject.SetActive(true);

            gasProjectile.transform.position = transform.position;

            // The projectile is rotated about its own forward axis by the same angle in degrees,
            // relative to its current rotation.
            gasProjectile.transform.Rotate(gasProjectile.transform.forward * angle);

            gasProjectile.Launch((Fixed32)this.gasAttributes.Force, vector, gameObject);
        }

        // Each burst starts its own timer, so the shoot parameter drops soundStopDelay seconds
        // after every call.
        StartCoroutine(SoundStopper());
    }

    private IEnumerator HazardCooldown()
    {
        yield return NetWaitFor.Seconds(this, cooldown);

        animator.SetBool("Triggered", false);
    }

    private IEnumerator SoundStopper()
    {
        yield return NetWaitFor.Seconds(this, soundStopDelay);

        AudioController.SetParameterValue(hazShootSound, "shoot", 0.0f);
    }

    private void OnDisable()
    {
        UnloadFMODEvent();
    }

    private void OnDestroy()
    {
        UnloadFMODEvent();
    }

    private void UnloadFMODEvent()
    {
        if (hazShootSound != null)
        {
            // The sound stops immediately on both disable and destroy, and OnEnable creates a
            // fresh instance on each enable.
            AudioController.Stop(hazShootSound, "shoot", 0, STOP_MODE.IMMEDIATE);
        }
    }
}
