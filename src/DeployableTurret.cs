/*
 * Deploys a turret that scans for targets, picks one it can see and fires pooled projectiles at
 * it. InitializeUtility finds or builds an ammo pool and starts an FMOD event instance. While
 * active and not shooting, Update counts down a scan timer and then collects colliders in
 * targetLayers within scanRange. It keeps those with a clear line to the turret and hands the
 * nearest candidate from NetTools.FindBestCol to a shooting coroutine. The coroutine fires at
 * fireRate intervals for up to fireTime. It sets shootingCoroutine back to null when it ends,
 * which is what lets Update resume scanning.
 */
using System.Collections;
using UnityEngine;
using FMOD.Studio;
using FMODUnity;

public class DeployableTurret : UtilityDeployable
{
    [SerializeField]
    public LayerMask targetLayers;

    [SerializeField]
    public LayerMask blockingLayers;

    [SerializeField]
    public Transform projectileOrigin;

    [SerializeField]
    [EventRef]
    protected string shootSoundPath;

    [EventRef]
    [SerializeField]
    private EventInstance shootSound;

    private ObjectPool ammoPool;

    [SerializeField]
    public float scanRange = 1;

    [SerializeField]
    public float scanRate = 1;

    [SerializeField]
    private float fireRate = 1;

    [Tooltip("How long the turret will fire for until scanning again")]
    [SerializeField]
    private float fireTime = 3;

    [SerializeField]
    private float projectileForce = 200;

    private float currentScanRate;

    private float currentFireRate;

    private float currentFireTime;

    private GameObject target;

    private Health targetHealth;

    private Coroutine shootingCoroutine;

    private RaycastHit2D[] groundRaycasts = new RaycastHit2D[1];
    /// <summary>
    /// These arrays are static, so every turret instance shares them; each scan overwrites them, so
    /// their contents only mean anything within a single Update call.
    /// </summary>
    private static Collider2D[] scannedTargets = new Collider2D[64];
    private static Collider2D[] visibleTargets = new Collider2D[64];

    /// <summary>
    /// Turret.ActivateAbility calls this on each deployment; an existing pool for ammoType is
    /// reused, otherwise a new GameObject hosts a pool sized by the ammo prefab's
    /// PoolableObject.poolSize.
    /// </summary>
    public override void InitializeUtility()
    {
        base.InitializeUtility();

        ammoPool = HiveManager.Instance.GetPool(ammoType);

        if (ammoPool == null)
        {
            var ammoPoolObject = new GameObject("Deployable Turret Ammo Pool");
            ammoPool = ammoPoolObject.AddComponent<ObjectPool>();

            ammoPool.Initialize<Projectile>(ammoType, ammoType.GetComponent<PoolableObject>().poolSize);
        }

        shootSound = RuntimeManager.CreateInstance(shootSoundPath);
        // The "shoot" parameter starts at 0 here; BeginShooting sets it to 0.5 and the end of
        // shooting sets it to 1.
        AudioController.Start(shootSound, "shoot", 0f);
    }

    public override IEnumerator Activate()
    {
        // Update only scans while this handle is null, so clearing it lets a pooled turret start
        // scanning again after reactivation.
        shootingCoroutine = null;

        yield return StartCoroutine(base.Activate());
    }

    protected override void Update()
    {
        base.Update();

        // currentScanRate is a countdown in seconds; it starts at 0, so the first scan runs on the
        // first active frame, then with scanRate 1 roughly once per second.
        if (active && shootingCoroutine == null)
        {
            if (currentScanRate <= 0)
            {
                int scannedMax;
                // The returned array is stored back into the static field, so the next scan uses
                // whatever array NetPhysics handed back.
                scannedTargets = NetPhysics.OverlapCircleNonAlloc(transform.position, scanRange, scannedTargets, out scannedMax, targetLayers);

                // Growing the buffer keeps the filter loop below from writing past its end; e.g.
                // 70 hits replaces the 64-slot array with one of 70.
                if (scannedMax > visibleTargets.Length)
                    visibleTargets = new Collider2D[scannedMax]; // grow the visibleTargets array if we scanned more than it can hold

                int max = 0;
                for (int i = 0; i < scannedMax; i++)
                {
                    var foundTarget = scannedTargets[i];
                    if (IsTargetInLineOfSight(foundTarget.gameObject))
                        visibleTargets[max++] = foundTarget;
                }

                // Passing max limits the search to entries written this scan; stale entries from
                // earlier scans beyond max are ignored.
                var closestTarget = NetTools.FindBestCol(visibleTargets, max, transform.position);
                if (closestTarget != null)
                {
                    target = closestTarget.gameObject;
                    targetHealth = target.GetComponent<Health>();
                    BeginShooting();
                }

                // The timer restarts whether or not a target was found, and it is not decremented
                // while shooting, so after a burst the next scan waits a full scanRate.
                currentScanRate = scanRate;
            }
            else
            {
                currentScanRate -= NetTime.deltaTime;
            }
        }
    }

    private bool IsTargetInLineOfSight(GameObject aTarget)
    {
        // Any hit on blockingLayers along the segment counts as blocked; only the hit count
        // matters, so a one-slot buffer is enough.
        return Physics2D.LinecastNonAlloc(transform.position, aTarget.transform.position, groundRaycasts, blockingLayers) == 0;
    }

    private void BeginShooting()
    {
        spriteAnimator.SetTrigger("Fire");
        AudioController.SetParameterValue(shootSound, "shoot", 0.5f);

        AudioController.Set3DAttributes(shootSound, RuntimeUtils.To3DAttributes(transform.position));

        currentFireTime = 0;
        // Starting at fireRate makes the first loop pass reach the threshold at once, so the first
        // shot leaves on the first frame.
        currentFireRate = fireRate;
        shootingCoroutine = StartCoroutine(ProcessShooting());
    }

    private IEnumerator ProcessShooting()
    {
        do
        {
            currentFireTime += NetTime.deltaTime;
            currentFireRate += NetTime.deltaTime;

            if (!IsTargetInLineOfSight(target))
                break;

            if (currentFireRate >= fireRate)
            {
                // Resetting to 0 drops leftover time, so with fireRate 1 shots come about every
                // second plus part of a frame.
                currentFireRate = 0;
                var projectile = ammoPool.GetObjectComponent<Projectile>();

                projectile.transform.position = projectileOrigin.position;

                Vector2 direction = (target.transform.position - projectileOrigin.position).normalized;
                // Angle in degrees from the x axis; e.g. direction (0, 1) gives 90.
                float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
                projectile.transform.Rotate(Vector3.forward, angle);

                projectile.Launch(projectileForce, direction, owningPlayer);
            }

            yield return null;

            // Checked after the yield because the target can be destroyed or killed during the
            // frame in between; a destroyed Unity object compares equal to null.
            if (target == null || (targetHealth != null && targetHealth.isDead))
                break;
        }
        while (fireTime > currentFireTime && target.activeSelf);

        AudioController.SetParameterValue(shootSound, "shoot", 1f);
        spriteAnimator.SetTrigger("Idle");
        // Clearing the handle here is what lets Update resume scanning.
        shootingCoroutine = null;
    }

    /// <summary>
    /// Used from outside the coroutine; unlike the coroutine's own end, it does not touch the
    /// animator.
    /// </summary>
    private void EndShooting()
    {
        if (shootingCoroutine != null)
        {
            StopCoroutine(shootingCoroutine);
            AudioController.SetParameterValue(shootSound, "shoot", 1f);
            shootingCoroutine = null;
        }
    }

    public override void HandleDeactivation(bool aLifespanEnded = false)
    {
        // Shooting is stopped before the base deactivation runs, so no shot is fired from a
        // deactivated turret.
        EndShooting();
        base.HandleDeactivation(aLifespanEnded);
    }

    private void UnloadFMODEvent()
    {
        if (shootSound != null)
        {
            AudioController.Stop(shootSound, "shoot", 0f, STOP_MODE.IMMEDIATE);
        }
    }

    void OnDestroy()
    {
        UnloadFMODEvent();
        StopAllCoroutines();
    }
}
