/*
 * A queen head attack state that fires volleys of pooled projectiles from every origin of the
 * crown variant named by the current action. Initialize gets or creates a pool for each variant's
 * prefab and creates the FMOD attack sound instance. DoEnable picks the variant and passes its
 * index to the animators. Between StartAttack and StopAttack, DoAction fires a volley every
 * FireRate seconds, and the sound's "shoot" parameter is set to 0.5 on each volley, 1 on stop and
 * 0 on disable. "Finished" is the only transition key.
 */
using System;
using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

public class QueenHeadCrown : State
{
    [Serializable]
    private class CrownType
    {
        public GameObject Prefab
        {
            get { return prefab; }
        }

        public Transform[] Origins
        {
            get { return origins; }
        }

        public float Force
        {
            get { return force; }
        }

        public float FireRate
        {
            get { return fireRate; }
        }

        public ObjectPool Pool
        {
            get { return pool; }
            set { pool = value; }
        }

        [SerializeField]
        private GameObject prefab;
        [SerializeField]
        private Transform[] origins;
        [SerializeField]
        private float force;
        [SerializeField]
        private float fireRate;

        private ObjectPool pool;
    }

    public override List <string> SetupTransitionKeys ()
    {
        List <string> list = new List <string> ();

        list.Add ("Finished");

        return list;
    }

    public override void Initialize ()
    {
        base.Initialize ();

        extension = GetComponent <QueenExtension> ();

        // Each variant gets its own pool, reused from HiveManager when one is registered for its
        // prefab.
        foreach (var type in attackTypes)
        {
            type.Pool = HiveManager.Instance.GetPool (type.Prefab);
            if (type.Pool == null)
            {
                var poolObject = new GameObject (string.Format ("Queen {0} projectile pool", type.Prefab.name));
                type.Pool      = poolObject.AddComponent <ObjectPool> ();

                type.Pool.Initialize <Projectile> (type.Prefab, type.Prefab.GetComponent <PoolableObject> ().poolSize, false);
            }
        }

        // The sound instance is created and started once here and kept. Later steps only change
        // its "shoot" parameter.
        attackSound = RuntimeManager.CreateInstance (attackSoundName);
        AudioController.Start (attackSound, "shoot", 0, new FMOD.ATTRIBUTES_3D ());
    }

    public override void DoEnable ()
    {
        base.DoEnable ();

        // Variant indexes attackTypes and must be within the array. The animator gets the same
        // index, so the animation and the projectile set match.
        currentAttackType = attackTypes [extension.CurrentAction.Variant];

        foreach (var animator in extension.SharedData.Animators)
        {
            animator.SetInteger (extension.AnimationPrefix + "Crown-Index", extension.CurrentAction.Variant);
            animator.SetTrigger (extension.AnimationPrefix + "Crown");
        }
    }

    public void StartAttack ()
    {
        active      = true;
        // Starting at FireRate makes the first volley fire on the first DoAction after
        // StartAttack.
        currentTime = currentAttackType.FireRate;
    }

    public override void DoAction ()
    {
        base.DoAction ();

        if (active)
        {
            currentTime += NetTime.deltaTime;
            if (currentTime >= currentAttackType.FireRate)
            {
                // The sound is moved to the queen's current position before each volley.
                AudioController.Set3DAttributes(attackSound, RuntimeUtils.To3DAttributes (transform.position));
                AudioController.SetParameterValue (attackSound, "shoot", 0.5f);

                foreach (var origin in currentAttackType.Origins)
                {
                    var projectile = currentAttackType.Pool.GetObjectComponent <Projectile> ();
                    projectile.transform.position = origin.position;

                    // The x component is flipped by the sign of localScale.x, so volleys mirror
                    // when the queen is flipped. For example, right (0.8, -0.6) with scale x -1
                    // becomes (-0.8, -0.6), and the angle is about -143.1 degrees.
                    var direction = Vector3.Normalize (origin.right);
                    direction.x = direction.x * Mathf.Sign (transform.localScale.x);
                    var angle = Mathf.Atan2 (direction.y, direction.x) * Mathf.Rad2Deg;
                    // Turns the projectile about z by the direction's angle in degrees.
                    projectile.transform.Rotate (Vector3.forward, angle);

                    // Each projectile is launched along the mirrored direction, with its origin
                    // object passed as the shooter.
                    projectile.Launch (currentAttackType.Force, direction, origin.gameObject);
                }

                currentTime = 0.0f;
            }
        }
    }

    public void StopAttack ()
    {
        active      = false;
        currentTime = 0.0f;
        // Setting "shoot" to 1 marks the end of firing.
        AudioController.SetParameterValue (attackSound, "shoot", 1);
    }

    public override void DoDisable ()
    {
        base.DoDisable ();

        active = false;
        AudioController.SetParameterValue (attackSound, "shoot", 0);
    }
    
    void OnDestroy()
    {
        UnloadFMODEvent();
    }
 
    void UnloadFMODEvent()
    {
        if (attackSound != null)
        {
            // Stopped immediately rather than faded, since the object is being destroyed.
            AudioController.Stop (attackSound, "shoot", 0.0f, STOP_MODE.IMMEDIATE);
        }
    }

    [SerializeField]
    private CrownType[] attackTypes;
    
    [Header ("FMOD Events")]
    [SerializeField] [EventRef]
    private string              attackSoundName;
    private EventInstance       attackSound;

    private QueenExtension extension;

    private CrownType currentAttackType;

    private bool  active;
    private float currentTime;
}
