/*
 * Fires pooled projectiles on a cycle driven by outside calls to IncrementInterval. That method
 * counts idle steps and a starting sequence delay, then sets the animator's Shoot trigger. Shoot
 * is meant to run once per projectile while that state plays. Each call spawns from the pool,
 * places the projectile at the rotated offset, plays the hazard sound, and launches it either
 * along transform.up or at a randomized angle and force. currentShotCount is shared state:
 * IncrementInterval sets it and Shoot counts it down, clearing Repeat on the last shot. Start must
 * run first, since it resolves the pool, applies overrides and orients the offset.
 */
using FMODUnity;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ShooterHazard : MonoBehaviour
{
    [SerializeField]
    private bool randomizeTrajectory;

    [SerializeField]
    private bool scrambleShotIndex;

    [SerializeField]
    private ShooterAttributes shooterAttributes;

    [EventRef]
    [SerializeField]
    private string hazardSoundPath;

    [SerializeField]
    protected Animator spriteAnimator;

    // Variables to determine which shot is being called.
    private int currentIdleLoopCount;

    /// <summary>
    /// Idle cycles spent before the first shot, compared against ShotSequenceIndex.
    /// </summary>
    private int currentShotSequence;
    /// <summary>
    /// Projectiles left in the current burst after the one in progress; IncrementInterval sets it,
    /// Shoot decrements it, and it ends at -1.
    /// </summary>
    private int currentShotCount;

    private ShooterCustomValues customValues;

    private EditorSharedData editorSharedData;

    // Do the first shot manually
    private bool firstShot = true;

    /// <summary>
    /// Rotated into the shooter's orientation once in Start; later rotations of the object do not
    /// update it.
    /// </summary>
    private Vector3 offsetVector = new Vector3(0, .5f, .5f);

    /// <summary>
    /// Because this struct is held in a field, the setters used in Start change that field in
    /// place. Pool is not serialized and is filled in Start.
    /// </summary>
    [System.Serializable]
    public struct ShooterAttributes
    {
        [SerializeField]
        private GameObject prefab;

        [SerializeField]
        [Tooltip("Variance in each shot projectile.")]
        private float angleVariance;

        [SerializeField]
        [Tooltip("Offset the base angle of the expelled gas. This is required since how the angle is retrieved may not be exactly how we want it.")]
        private float angleOffset;

        [SerializeField]
        private float force;

        [SerializeField]
        private int idleLoopCount;

        [SerializeField]
        private int shotSequenceIndex;

        [SerializeField]
        private int shotCount;

        private ObjectPool pool;

        public GameObject Prefab
        {
            get
            {
                return prefab;
            }
        }

        public int IdleLoopCount
        {
            get
            {
                return idleLoopCount;
            }

            set
            {
                idleLoopCount = value;
            }
        }

        public int ShotSequenceIndex
        {
            get
            {
                return shotSequenceIndex;
            }

            set
            {
                shotSequenceIndex = value;
            }
        }

        public int ShotCount
        {
            get
            {
                return shotCount;
            }

            set
            {
                shotCount = value;
            }
        }

        public float AngleVariance
        {
            get
            {
                return angleVariance;
            }

            set
            {
                angleVariance = value;
            }
        }

        public float AngleOffset
        {
            get
            {
                return angleOffset;
            }

            set
            {
                angleOffset = value;
            }
        }

        public float Force
        {
            get
            {
                return force;
            }

            set
            {
                force = value;
            }
        }

        public ObjectPool Pool
        {
            get
            {
                return pool;
            }

            set
            {
                pool = value;
            }
        }
    }

    protected virtual void Start()
    {
        // Reuse a pool found for this prefab; otherwise build a new one sized by the prefab's
        // Projectile.poolSize.
        shooterAttributes.Pool = HiveManager.Instance.GetPool(shooterAttributes.Prefab.gameObject);
        if (shooterAttributes.Pool == null)
        {
            GameObject poolObject = new GameObject("Shooter projectile pool");
            shooterAttributes.Pool = poolObject.AddComponent<ObjectPool>();
            shooterAttributes.Pool.Initialize<Projectile>(shooterAttributes.Prefab.gameObject, shooterAttributes.Prefab.GetComponent<Projectile>().poolSize, false);
        }

        customValues = GetComponent<ShooterCustomValues>();
        if (customValues != null)
        {
            customValues.SetupAllValues();
            customValues.SetupGameObject();
            // Force and ShotCount keep their inspector values when the override is zero; the other
            // four values are always overwritten, zero included.
            shooterAttributes.Force = (customValues.projectileForce == 0 ? shooterAttributes.Force : customValues.projectileForce);
            shooterAttributes.ShotCount = (customValues.shotCount == 0 ? shooterAttributes.ShotCount : customValues.shotCount);
            shooterAttributes.IdleLoopCount = customValues.idleLoopCount;
            shooterAttributes.ShotSequenceIndex = customValues.shotSequenceIndex;
            shooterAttributes.AngleOffset = customValues.angleOffset;
            shooterAttributes.AngleVariance = customValues.angleVariance;
        }

        if (scrambleShotIndex)
        {
            shooterAttributes.ShotSequenceIndex = NetRandom.Range(0, 3);
        }

        offsetVector = transform.rotation * offsetVector;
    }

    /// <summary>
    /// Advances the cycle one step. With IdleLoopCount 2 and ShotSequenceIndex 1, call 1 raises the
    /// sequence counter to 1 and call 2 shoots. Calls 3 and 4 count idle up to 2, call 5 shoots,
    /// and then every third call shoots. With both at 0, every call shoots.
    /// </summary>
    public void IncrementInterval()
    {
        // Do the first shot manually
        if (firstShot)
        {
            // Starting with a full idle count lets the first call skip the idle wait.
            currentIdleLoopCount = shooterAttributes.IdleLoopCount;
            firstShot = false;
        }
        if (currentIdleLoopCount >= shooterAttributes.IdleLoopCount)
        {
            // Check to see if we have to increment the shot sequence, else just reform the shot sequence.
            if (currentShotSequence >= shooterAttributes.ShotSequenceIndex)
            {
                currentIdleLoopCount = 0;

                // Call the shoot() function
                spriteAnimator.SetTrigger("Shoot");
                currentShotCount = shooterAttributes.ShotCount - 1; //Since we shoot initially before decrementing the count, we subtract by 1 to adjust.

                // Setup an end flag to exit the current state.
                if (currentShotCount != 0)
                {
                    // ShotCount 3 leaves 2 here, so Repeat is set; Shoot then sees 2, 1 and 0 and
                    // clears Repeat on the third call. ShotCount 1 leaves 0, so Repeat is never
                    // set.
                    spriteAnimator.SetBool("Repeat", true);
                }
            }
            else
            {
                // Nothing resets this counter, so once it reaches ShotSequenceIndex this branch is
                // not taken again.
                currentShotSequence += 1;
            }

        }
        else
        {
            currentIdleLoopCount += 1;
        }
    }

    /// <summary>
    /// Spawns and launches one projectile per call. In the scene named EditorScene it does nothing
    /// and leaves the count untouched.
    /// </summary>
    public void Shoot()
    {
        //Dummy check if the current scene is the editor scene. Notifies us that there's an animation calling shoot function incorrectly.
        if (SceneManager.GetActiveScene().name != "EditorScene")
        {
            //Check if we're done shooting
            if (currentShotCount == 0)
            {
                spriteAnimator.SetBool("Repeat", false);
            }

            GameObject projectileObj = shooterAttributes.Pool.SpawnObject();
            ShooterProjectile projectile = projectileObj.GetComponent<ShooterProjectile>();

            projectile.shooter = transform.root.gameObject;
            projectileObj.transform.position = transform.position + offsetVector;
            AudioController.PlayOneShot(hazardSoundPath, transform.position);
            if (randomizeTrajectory)
            {
                // Force is scaled by a factor from 1 to 1.6, and the angle is AngleOffset plus a
                // random spread; offset 90 with variance 10 aims between 80 and 100 degrees,
                // converted to radians.
                Fixed32 force = NetRandom.Range((Fixed32)1, (Fixed32)1.6f);
                float variance = NetRandom.Range(-shooterAttributes.AngleVariance, shooterAttributes.AngleVariance);
                float angle = shooterAttributes.AngleOffset + variance;

                FixedVector2 direction = FixedVector2.InDirection(angle * FixedMath.Deg2Rad);

                // Client will update the projectile force and launch direction.
                projectile.Launch(shooterAttributes.Force * force, direction, gameObject);
            }
            else
            {
                // Without randomizing, the base force is used along transform.up and the angle
                // settings are ignored.
                projectile.Launch(shooterAttributes.Force, transform.up, gameObject);
            }

            currentShotCount -= 1;
        }
    }

    private void RunEditorCode()
    {
    }
}
