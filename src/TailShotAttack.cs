/*
 * Drives the harvester's tail shot. DoEnable reads the shot type from the current action variant
 * and triggers the tail shot animation. BeginShooting then picks the matching settings and starts
 * a coroutine that fires a burst, waits Rate seconds and repeats. That loop runs until EndShooting
 * stops it, and both DoDisable and Cleanup call EndShooting. Two looping sound instances are
 * created up front and driven by a parameter, set to 0.5 while shooting and 1 on end; the big ball
 * type plays a one-shot instead, and both instances are stopped on destroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TailShotAttack : State 
{
    /// <summary>
    /// Values 1 to 5 match the action variant and map to shotTypes entries 0 to 4.
    /// </summary>
    public enum SHOT_TYPE
    {
        one = 1,
        two = 2,
        three = 3,
        four = 4, 
        five = 5
    };

    // -- Tail shot type attributes
    [System.Serializable]
    public struct ShotType
    {
        [SerializeField] private string key;
        [SerializeField] private GameObject prefab;
        [SerializeField] private float force;
        [SerializeField] private float rate;
        /// <summary>
        /// Compared with an int counter, so a fractional count rounds up.
        /// </summary>
        [SerializeField] private float burstAmount;
        /// <summary>
        /// Sideways step between burst projectiles, as a multiple of the opening's up vector added
        /// to its backward direction.
        /// </summary>
        [SerializeField] private float burstOffset;

        private ObjectPool pool;

        public string Key { get { return key; } }
        public GameObject Prefab { get { return prefab; } }
        public float Force { get { return force; } }
        public float Rate { get { return rate; } }
        public float BurstAmount { get { return burstAmount; } }
        public float BurstOffset { get { return burstOffset; } }
        public ObjectPool Pool { get { return pool; } set { pool = value; } }
    }

    [SerializeField] private Transform tailOpening;
    [SerializeField] private ShotType[] shotTypes;

    private HarvesterSharedData sharedData;
    private MasterAnimator masterAnimator;

    private SHOT_TYPE currentShotType = SHOT_TYPE.one;

	/// <summary>
	/// Handle kept so EndShooting can stop the firing loop.
	/// </summary>
	private Coroutine shootingCoroutine;

    private FMOD.Studio.EventInstance tailShootSpreadSound;
    private FMOD.Studio.EventInstance tailShootRapidSound;

    public override List<string> SetupTransitionKeys()
    {
        List<string> returnValue = new List<string>();

        returnValue.Add("Idle");
        returnValue.Add("Died");

        return returnValue;
    }

    public override void Initialize()
    {
        base.Initialize();

        sharedData = GetComponent<HarvesterSharedData>();
        masterAnimator = GetComponent<MasterAnimator>();

        tailShootSpreadSound = FMODUnity.RuntimeManager.CreateInstance("event:/Aliens/ALIEN_HARVESTER_TAILSHOT_SWEEP");
        AudioController.Start(tailShootSpreadSound, "shoot");
        tailShootRapidSound = FMODUnity.RuntimeManager.CreateInstance("event:/Aliens/ALIEN_HARVESTER_TAILSHOT_RAPID");
        AudioController.Start(tailShootRapidSound, "shoot");

        for (int i = 0; i < shotTypes.Length; i++)
        {
            // ShotType is a struct, so this is a copy; without the store back below, the new pool
            // would be lost.
            ShotType shotType = shotTypes[i];

            GameObject poolObject = new GameObject(string.Format("Harvester {0} projectile pool", shotType.Key));
            shotType.Pool = poolObject.AddComponent<ObjectPool>();
            shotType.Pool.Initialize<Projectile>(shotType.Prefab, shotType.Prefab.GetComponent<PoolableObject>().poolSize);

            shotTypes[i] = shotType;
        }
    }

    public override void DoEnable()
    {
        base.DoEnable();

        // The same variant is cast again in BeginShooting; this field is what the loop checks for
        // the big ball sound.
        currentShotType = (SHOT_TYPE)sharedData.CurrentAction.Variant;

        if (masterAnimator.animators != null)
        {
            foreach (Animator animator in masterAnimator.animators)
            {
                animator.SetInteger("TailShotType", (int)currentShotType);
                animator.SetTrigger("TailShot");
            }
        }
    }

    public override void DoAction()
    {
        base.DoAction();
	}

    public void BeginShooting()
    {
        ShotType shotType = new ShotType();

        // Type four sets neither looping sound, because its sound plays per projectile in
        // Shooting. An unknown variant logs an error and keeps the default value.
        switch ((SHOT_TYPE)sharedData.CurrentAction.Variant)
        {
            case SHOT_TYPE.one:
                shotType = shotTypes[0];
                PlaySpreadSound();
                break;
            case SHOT_TYPE.two:
                shotType = shotTypes[1];
                PlaySpreadSound();
                break;
            case SHOT_TYPE.three:
                shotType = shotTypes[2];
                PlaySpreadSound();
                break;
            case SHOT_TYPE.four:
                shotType = shotTypes[3];
                break;
            case SHOT_TYPE.five:
                shotType = shotTypes[4];
                PlayRapidSound();
                break;
            default:
                Debug.LogError("NO SUCH SHOT TYPE");
                break;
        }

        shootingCoroutine = StartCoroutine(Shooting(shotType));
    }
    

	private IEnumerator Shooting(ShotType aShotType)
	{
		// Loops forever; only StopCoroutine in EndShooting ends it.
		while(true)
		{
            float offset = 0.0f;

		    for(int burstAmount = 0; burstAmount < aShotType.BurstAmount; burstAmount++)
            {
                Projectile projectile = aShotType.Pool.GetObjectComponent<Projectile>();
                projectile.transform.position = tailOpening.position;
                //                                                                   \/ supports even and odd amount
                if(burstAmount != 0) offset = burstAmount % 2 != 0 ? (-offset + aShotType.BurstOffset) : -offset;

                // Aims along the opening's negative right axis, bent by the offset along its up
                // axis, then normalized so every shot gets the same force.
                Vector3 direction = (-tailOpening.right + (offset * tailOpening.up)).normalized;
                // The opening object is passed in as the shooter.
                projectile.Launch((Fixed32)aShotType.Force, (FixedVector2)direction, tailOpening.gameObject);

                //NOTE: Hack to get shot 4 sound to work.
                if(currentShotType == SHOT_TYPE.four)
                {
                    PlayBigBallSound();
                }
            }

			// Rate is the pause between whole bursts, not between single shots.
			yield return NetWaitFor.Seconds(this, aShotType.Rate);
		}
	}

	private void EndShooting()
	{
        if(shootingCoroutine != null)
        {
            StopCoroutine(shootingCoroutine);
        }

        // Setting 1 on both instances ends the shooting sound, whichever one was started.
        AudioController.SetParameterValue(tailShootSpreadSound, "shoot", 1f) ;
        AudioController.SetParameterValue(tailShootRapidSound, "shoot", 1f);

        shootingCoroutine = null;
	}

    public void PlaySpreadSound()
    {
        AudioController.SetParameterValue(tailShootSpreadSound, "shoot", 0.5f);
    }

    public void PlayBigBallSound()
    {
        AudioController.PlayOneShot("event:/Aliens/ALIEN_HARVESTER_TAILSHOT_BIG", transform.position);
    }

    public void PlayRapidSound()
    {
        AudioController.SetParameterValue(tailShootRapidSound, "shoot", 0.5f);
    }

    public override void DoDisable()
    {
        base.DoDisable();

        EndShooting();
    }

    public void Cleanup()
    {
        EndShooting();

        // Each pool is made in Initialize, so Cleanup has to run after it.
        foreach(ShotType shotType in shotTypes)
        {
            shotType.Pool.Cleanup();
        }
    }

    private void OnDestroy()
    {
        UnloadFMODEvents();
    }

    private void UnloadFMODEvents()
    {
        if (tailShootSpreadSound != null)
        {
            AudioController.Stop(tailShootSpreadSound, "shoot");
        }

        if (tailShootRapidSound != null)
        {
            AudioController.Stop(tailShootRapidSound, "shoot");
        }
    }
}
