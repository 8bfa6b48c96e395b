/*
 * Abstract base for a boss's shared state: its target, the AI manager and spawner it was created
 * with, and its animators. Initialize must run first, because it stores the manager and spawner,
 * applies the serialized camera offset and axis locks to the main camera data, and looks up the
 * MasterAnimator that Animators and OptionalAnimators read from. Reset clears the main camera data
 * and stops all AI spawning. Subclasses extend both calls after invoking the base.
 */
using UnityEngine;

public abstract class BossSharedData : MonoBehaviour 
{
    [SerializeField]
    private BOSS_TYPE bossType;

    [SerializeField]
    [Header("Camera")]
    [Tooltip("Bound offsets for the main camera")]
    private Vector3 cameraOffset;
    [SerializeField]
    private bool lockCameraX;
    [SerializeField]
    private bool lockCameraY;

    protected MasterAnimator masterAnimator;
    protected BossSpawner bossSpawner;
    protected AIManager aiManager;

    private GameObject target;
    private Transform targetTransform;
    private bool introduced;

    public GameObject Target
    {
        get { return target; }
        set { target = value; }
    }

    public Transform TargetTransform
    {
        get { return targetTransform; }
    }

    public AIManager AIManager
    {
        get { return aiManager; }
    }

    public BossSpawner BossSpawner
    {
        get { return bossSpawner; }
    }

    public BOSS_TYPE BossType
    {
        get { return bossType; }
    }

    public bool Introduced
    {
        get { return introduced; }
        set { introduced = value; }
    }

    public Animator[] Animators 
    { 
        get { return masterAnimator.animators; } 
    }

    public Animator[] OptionalAnimators
    { 
        get { return masterAnimator.optionalAnimators; } 
    }

    public virtual void Initialize(AIManager aAIManager, BossSpawner aBossSpawner)
    {
        aiManager = aAIManager;
        bossSpawner = aBossSpawner;
        var gameInfo = Singleton<GameInfoManager>.Instance;
        var cameraData = gameInfo.MainCameraSharedData;
        // The cast keeps only the x and y of cameraOffset; its z is dropped.
        cameraData.SetOffset((Vector2)cameraOffset, 0f);
        cameraData.SetCameraLocks(lockCameraX, lockCameraY);
        masterAnimator = GetComponent<MasterAnimator>();
    }

    /// <summary>
    /// Unlike the Target setter, this also caches the transform, so TargetTransform stays null when
    /// only Target is assigned; aTarget must not be null.
    /// </summary>
    public void SetTarget(GameObject aTarget)
    {
        target = aTarget;
        targetTransform = aTarget.transform;
    }

    public virtual void Reset ()
    {
        var gameInfo = Singleton<GameInfoManager>.Instance;
        var cameraData = gameInfo.MainCameraSharedData;
        cameraData.Clear(true);
        aiManager.StopAllSpawning();
    }
}
