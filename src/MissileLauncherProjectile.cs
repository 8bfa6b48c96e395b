/*
 * A pooled missile that first flies on its launch impulse, then, once launchDelay seconds have
 * passed, drops that velocity and thrusts along its stored direction with its own force. Each
 * launch starts a trail sound, which RePool and OnDestroy stop. SplitMissile replaces the
 * missile's flight with splitCount + 1 missiles drawn from a pool that Initialize finds or
 * creates. Each split is launched at an angle offset along the parent's up axis. A hit damages,
 * explodes and repools at once, and RePool clears the thrust timers so a reused missile waits the
 * full delay again.
 */
using UnityEngine;
using UnityEngine.Serialization;
using FMODUnity;

public class MissileLauncherProjectile : Projectile {
    [SerializeField, FormerlySerializedAs("particleSystemPrimary")] private ParticleSystem trailParticleSystem = default(ParticleSystem);
    [SerializeField] private float launchDelay = 0.4f;
    [SerializeField] private int force;
    [SerializeField] private GameObject splitMissilePrefab = default(GameObject);
    [SerializeField] private int splitCount;
    [SerializeField] private float splitSpread;
    [SerializeField] private Animator animator;

    private float currentEffectTime;
    [SerializeField] private float effectLength = 0.1f;
    private bool forceIncreased;
    private float timeToInitiateThrust;

    private FixedVector2 direction;

    private ObjectPool splitPool;

    [SerializeField]
    [EventRef]
    [Header("FMOD Events")]
    private string RocketTrailSoundName;

    private FMOD.Studio.EventInstance trailSound;

    public int SplitCount { get { return splitCount; } }
    public bool ForceIncreased { get { return forceIncreased; } }

    public override void Initialize()
    {
        base.Initialize();
        if (splitMissilePrefab != null)
        {
            // An existing pool for the split prefab is reused; only when none is registered is a
            // new pool object built, sized from the prefab's PoolableObject, which the prefab must
            // therefore carry.
            splitPool = HiveManager.Instance.GetPool(splitMissilePrefab);
            if (splitPool == null)
            {
                GameObject go = new GameObject("Split Missile pool");
                splitPool = go.AddComponent<ObjectPool>();
                splitPool.Initialize<Projectile>(splitMissilePrefab, splitMissilePrefab.GetComponent<PoolableObject>().poolSize);
            }
        }
    }

    public override void Launch(float aForce, Vector3 aDirection, GameObject aOwner)
    {
        base.Launch(aForce, aDirection, aOwner);

        // A fresh trail instance is created on every launch; UnloadFMODEvent stops it when the
        // missile is repooled or destroyed.
        trailSound = RuntimeManager.CreateInstance(RocketTrailSoundName);
        AudioController.Start(trailSound);
    }

    public override void Launch(float aForce, Vector3 aDirection, GameObject aOwner, Vector2 aOrigin)
    {
        base.Launch(aForce, aDirection, aOwner, aOrigin);

		trailSound = RuntimeManager.CreateInstance(RocketTrailSoundName);
		AudioController.Start(trailSound);
    }

    protected override void Update()
    {
        base.Update();
        TimedProjectileThrust();

        if (hitSomething)
        {
            // This timer only advances after a hit and is zeroed again by RePool.
            currentEffectTime += NetTime.deltaTime;
        }
        // The missile is repooled effectLength seconds after it has hit something.
        if (hitSomething && currentEffectTime >= effectLength)
        {
            RePool();
        }
    }

    protected override void HitCheck(Collider2D aCollider)
    {
        hitSomething = true;
        Rigidbody.ResetVelocity();
        AttemptToDamage(aCollider);
        Explode();
        RePool();
    }


    public void SetDirection(FixedVector2 aDirection)
    {
        direction = aDirection;
    }

    void TimedProjectileThrust()
    {
        // The timer runs from the last RePool, so with launchDelay 0.4 and frames of about 0.0167
        // s the thrust applies on roughly the 24th frame.
        timeToInitiateThrust += NetTime.deltaTime;

        // forceIncreased latches, so the thrust is applied once per pooled life.
        if (!forceIncreased && (timeToInitiateThrust >= launchDelay))
        {
            forceIncreased = true;
            // Velocity is cleared first so the thrust replaces the launch impulse instead of
            // adding to it; normalizing makes the thrust magnitude equal force whatever the stored
            // vector's length.
            Rigidbody.ResetVelocity();
            Rigidbody.AddForce(direction.normalized * (Fixed32)force);
        }
    }

    public void SplitMissile(float aInitialForce)
    {
        animator.SetTrigger("Split");
        int currentSplits = 0;
        float offset = 0;
        Rigidbody.ResetVelocity();
        GetComponentInChildren<Light>().enabled = false;
        // The <= bound spawns splitCount + 1 missiles.
        for (; currentSplits <= splitCount; currentSplits++)
        {
            // Offsets go 0, 0, s, -s, 2s, -2s… for splitSpread s: odd steps mirror the last
            // offset, and even steps past zero mirror it and add s. With splitCount 3, four
            // missiles fly at 0, 0, s and -s.
            offset = (currentSplits == 0 || currentSplits % 2 != 0) ? -offset : -offset + splitSpread;
            // Every split receives the parent's unrotated right vector as its thrust direction, so
            // after its own launchDelay it swings back to the parent's heading.
            SpawnSplit(gameObject, (FixedVector2)transform.right, aInitialForce, offset);
        }
    }

    private void SpawnSplit(GameObject aPivot, FixedVector2 aDirection, float aInitialForce, float aAdditionalOffset)
    {
        MissileLauncherProjectile birdie = splitPool.GetObjectComponent<MissileLauncherProjectile>();

        birdie.transform.rotation = aPivot.transform.rotation;
        birdie.transform.position = aPivot.transform.position;
        birdie.SetDirection(aDirection);

        FixedVector2 finalDirection = ApplyOffsetToLaunch(aDirection, aAdditionalOffset);
        // The three-argument launch skips the origin linecast, and passing shooter credits the
        // split's damage to the original owner.
        birdie.Launch(aInitialForce, (Vector3)finalDirection, shooter);
    }

    private FixedVector2 ApplyOffsetToLaunch(FixedVector2 aDirection, float aAdditionalOffset)
    {
        // Example: right (1,0), up (0,1), offset 0.5 gives (1,0.5), which normalizes to about
        // (0.894,0.447), roughly 26.6 degrees off axis.
        aDirection = aDirection + (Fixed32)aAdditionalOffset * (FixedVector2)transform.up;

        aDirection = FixedVector2.Normalize(aDirection);

        return aDirection;
    }

    public override void RePool()
    {
        hitSomething = true;
        currentEffectTime = 0;
        currentTime = 0;
        timeToInitiateThrust = 0;
        forceIncreased = false;
        // SplitMissile turns this light off, so it is switched back on here before the object is
        // reused.
        if (gameObject.GetComponentInChildren<Light>() != null)
        {
            gameObject.GetComponentInChildren<Light>().enabled = true;
        }
		UnloadFMODEvent();
        base.RePool();
    }

	private void OnDestroy()
	{
		UnloadFMODEvent();
	}

	private void UnloadFMODEvent()
	{
		if(trailSound != null)
		{
			AudioController.Stop(trailSound);
		}
	}
}
