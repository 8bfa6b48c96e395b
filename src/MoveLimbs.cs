/*
 * Moves the caretaker one step along the wall. DoEnable selects the limbs on the current
 * connection and sets every animator to "Ready Move". BeginMovement removes those limbs'
 * platforms, sets their targets stepDistance up or down and the body's target half as far, then
 * starts a coroutine. The coroutine steps everything toward its target each frame and sends "Idle"
 * on arrival. DoDisable stops any unfinished movement, puts pooled platforms back beside the
 * active limbs, and changes direction or switches limbs for the next step. platformsMap records
 * which pooled platform belongs to which limb, so platforms can be handed back later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class MoveLimbs : State
{
    #region Editor Variables
    [SerializeField] private float stepSpeed;
    [SerializeField] private float stepDistance;
    [SerializeField] private PlatformAttributes platformAttributes;

    [Header("FMOD Events")]
    [SerializeField][EventRef]
    private string platformCreateSound;
    #endregion

    #region Private Variables
    [EventRef][SerializeField]
    private string platformDestroySound;
    private CaretakerSharedData sharedData;
    /// <summary>
    /// The limbs that move and carry platforms in the current step.
    /// </summary>
    private CaretakerLimb[] activeLimbs;
    private Coroutine movementCoroutine;
    private Dictionary<CaretakerLimb, WallPlatform> platformsMap;
    private Dictionary<GameObject, Vector3> movementTargetMap;
    #endregion

    #region Overrides
    public override List<string> SetupTransitionKeys()
    {
        List<string> transitions = new List<string>();

        transitions.Add("Idle");

        return transitions;
    }

    public override void Initialize()
    {
        base.Initialize();

        sharedData = GetComponent<CaretakerSharedData>();

        platformsMap = new Dictionary<CaretakerLimb, WallPlatform>();
        movementTargetMap = new Dictionary<GameObject, Vector3>();

        // Each limb and the body get an entry up front, so the lookups in movement and platform
        // code never hit a missing key.
        foreach (var limb in sharedData.Limbs)
        {
            platformsMap[limb] = null;
            movementTargetMap[limb.gameObject] = Vector3.zero;
        }

        movementTargetMap[sharedData.Body.gameObject] = Vector3.zero;

        platformAttributes.Pool = HiveManager.Instance.GetPool(platformAttributes.Prefab);

        if (platformAttributes.Pool == null)
        {
            GameObject poolGo = new GameObject("Caretaker Platform Pool");
            platformAttributes.Pool = poolGo.AddComponent<ObjectPool>();
            platformAttributes.Pool.Initialize<WallPlatform>(platformAttributes.Prefab, platformAttributes.Prefab.GetComponent<PoolableObject>().poolSize);
        }

        // At setup the limbs not on the current connection are chosen, so the first platforms sit
        // under those limbs; DoEnable later picks the limbs on the connection.
        activeLimbs = Array.FindAll(sharedData.Limbs, l => l.Connection != sharedData.LimbConnection);

        CreatePlatforms();
    }

    public override void DoEnable()
    {
        base.DoEnable();

        activeLimbs = Array.FindAll(sharedData.Limbs, l => l.Connection == sharedData.LimbConnection);

        foreach (var animator in sharedData.Animators)
        {
            animator.SetTrigger("Ready Move");
        }
    }
    #endregion

    #region Private Transition Methods
    /// <summary>
    /// Needs at least one active limb, since activeLimbs[0] decides the animators'
    /// "TopLeftBottomRight Active" flag.
    /// </summary>
    public void BeginMovement()
    {
        foreach (var animator in sharedData.Animators)
        {
            animator.SetBool("TopLeftBottomRight Active", activeLimbs[0].Connection == CaretakerLimb.CONNECTION.TopLeftBottomRight);
            animator.SetBool("Moving Up", sharedData.Direction == DIRECTION.up);
            animator.SetTrigger("Move");
        }

        DestroyPlatforms();
        
        // The step is vertical only: up when the direction is up, otherwise down.
        Vector3 toTarget = Vector2.up;
        toTarget *= sharedData.Direction == DIRECTION.up ? 1 : -1;

        foreach (var limb in activeLimbs)
        {
            movementTargetMap[limb.gameObject] = limb.transform.position + (toTarget * stepDistance);
        }
        // The body moves half the distance at half the speed, so it arrives with the limbs. With
        // stepDistance 2 and stepSpeed 4, limbs cover 2 at 4/s and the body 1 at 2/s, both in 0.5
        // s.
        movementTargetMap[sharedData.Body.gameObject] = sharedData.Body.position + (toTarget * (stepDistance / 2));

        movementCoroutine = StartCoroutine(ProcessMovement());
    }

    private IEnumerator ProcessMovement()
    {
        // The do-while takes at least one step before checking arrival. MoveTowards lands exactly
        // on the target once it is within one frame's step, so the exact comparison in NotAtTarget
        // ends the loop.
        do
        {
            foreach (var limb in activeLimbs) limb.transform.position = Vector3.MoveTowards(limb.transform.position, movementTargetMap[limb.gameObject], stepSpeed * NetTime.deltaTime);

            sharedData.Body.position = Vector3.MoveTowards(sharedData.Body.position, movementTargetMap[sharedData.Body.gameObject], (stepSpeed / 2) * NetTime.deltaTime);
            yield return null;
        }
        while (NotAtTarget());

        parentStateMachine.ReceiveMessage("Idle");
    }

    private bool NotAtTarget()
    {
        foreach (var limb in activeLimbs) if (movementTargetMap[limb.gameObject] != limb.transform.position) return true;
        if (movementTargetMap[sharedData.Body.gameObject] != sharedData.Body.position) return true;

        return false;
    }

    /// <summary>
    /// Stopping the coroutine here keeps an unfinished step from sending "Idle" after the state is
    /// left.
    /// </summary>
    private void EndMovement()
    {
        if (movementCoroutine != null)
        {
            StopCoroutine(movementCoroutine);
            movementCoroutine = null;
        }

        CreatePlatforms();

        // SwitchLimbs is called only when ChangeDirection returns false.
        if (!sharedData.ChangeDirection()) sharedData.SwitchLimbs();
    }

    private void CreatePlatforms()
    {
        // Platforms are placed relative to each limb. With Offset (1.5, 0.5), a top-left limb gets
        // (-1.5, 0.5) and a mirrored scale, while a bottom-right limb gets (1.5, -0.5).
        foreach (var limb in activeLimbs)
        {
            var platform = platformAttributes.Pool.GetObjectComponent<WallPlatform>();

            var actualOffset = Vector3.zero;

            // Top-level limbs get the platform above them by Offset.y, and other levels get it
            // below. Left-side limbs mirror the x offset and flip the scale on x.
            actualOffset.y = limb.Level == CaretakerLimb.LEVEL.top ? platformAttributes.Offset.y : -platformAttributes.Offset.y;

            if (limb.Side == SIDE.left)
            {
                actualOffset.x = -platformAttributes.Offset.x;
                platform.transform.localScale = new Vector3(-1, 1, 1);
            }
            else
            {
                actualOffset.x = platformAttributes.Offset.x;
                platform.transform.localScale = new Vector3(1, 1, 1);
            }

            platform.transform.position = limb.transform.position + actualOffset;

            platform.Activate();

            platformsMap[limb] = platform;
        }

        if (!string.IsNullOrEmpty(platformCreateSound))
            AudioController.PlayOneShot(platformCreateSound, this.transform.position);
    }

    private void DestroyPlatforms()
    {
        ProcessPlatformDestruction(activeLimbs);
    }

    private void DestroyAllPlatforms()
    {
        ProcessPlatformDestruction(sharedData.Limbs);
    }

    /// <summary>
    /// Returns each listed limb's platform to its pool and clears the entry, so a second call can't
    /// pool it twice. The destroy sound plays once per listed limb whether or not it had a
    /// platform.
    /// </summary>
    private void ProcessPlatformDestruction(CaretakerLimb[] aLimbs)
    {
        foreach (var limb in aLimbs)
        {
            if (platformsMap[limb] != null)
            {
                platformsMap[limb].RePool();
                platformsMap[limb] = null;
            }
            if (!string.IsNullOrEmpty(platformDestroySound))
                AudioController.PlayOneShot(platformDestroySound, this.transform.position);
        }
    }
    #endregion

    public override void DoDisable()
    {
        base.DoDisable();

        EndMovement();
    }

    /// <summary>
    /// Clears the platforms of every limb, not just the active ones.
    /// </summary>
    public void Reset()
    {
        DestroyAllPlatforms();
    }

    /// <summary>
    /// Editor settings for the wall platforms; Pool is filled in at runtime by Initialize.
    /// </summary>
    [Serializable]
    private class PlatformAttributes
    {
        [SerializeField] private GameObject prefab;
        [SerializeField][Tooltip("Offset the platforms will be placed from the limbs")] private Vector2 offset;

        private ObjectPool pool;

        public GameObject Prefab { get { return prefab; } }
        public Vector2 Offset { get { return offset; } }
        public ObjectPool Pool { get { return pool; } set { pool = value; } }
    }
}
