/*
 * Spawns enemy leaders on a timer from a node that can be damaged and destroyed. Start applies
 * optional BugSpawnerCustomValues, and Initialize scales health and caches components after the
 * base node setup. A caller polls CanSpawn, which advances the timer, then calls SpawnLeader. The
 * spawning coroutine takes a leader from the enemy's pool, registers it with the AI manager and
 * starts InitiatePathing, which applies any spawn displacement, starts the leader's state machine
 * and gives it a target and path. spawningCoroutine doubles as the busy flag that pauses the
 * timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

/// <summary>  
/// Class for nodes that are spawned
/// </summary>
public class BugSpawner : BugNode
{
    [SerializeField]
    private ENEMY_TYPE defaultEnemyType = ENEMY_TYPE.Any;
    [SerializeField]
    private ENEMY_RANK defaultEnemyRank = ENEMY_RANK.Any;
    [SerializeField]
    private float baseTime;

    [SerializeField]
    private Probabilities spawningProbabilities;
    /// <summary>
    /// Percentages set in the inspector; the shown code reads only FlyingProbability.
    /// </summary>
    [Serializable]
    public class Probabilities
    {
        [SerializeField][Range(-1f, 100f)][Tooltip("Probability that a flying type leader will be spawned")]
        private float flyingTypeProbaility;
        public float FlyingProbability{ get{ return flyingTypeProbaility; } }

        [SerializeField][Range(-1f, 100f)][Tooltip("Probability if a flying type leader is spawned that it will be a Gasbag Floater")]
        private float gasbagProbability;
        public float GasbagProbablity { get { return gasbagProbability; } }

        [SerializeField][Range(-1f, 100f)][Tooltip("Probability if a flying type leader is spawned that it will be a Healer")]
        private float healerProbability;
        public float HealerProbability { get { return healerProbability; } }
    }

    [SerializeField]
    private Sprite DamagedSprite;
    [SerializeField]
    private Sprite DestroyedSprite;

    [SerializeField]
    private int numOfLoots;
    [SerializeField]
    private GameObject itemToDrop;
    [SerializeField]
    private float lootSpawnOffsetY;

    // When spawner is damaged
    [SerializeField]
    private ParticleSystem particleSystem;
    [SerializeField]
    private GameObject particleObject;

    [SerializeField][EventRef]
    private string spawnSoundName;

    [SerializeField]
    private bool viewPath = false;

    // Spawning
    private Fixed32 currentTime = 0;
    private Coroutine spawningCoroutine;
    /// <summary>
    /// Static, so one counter numbers leaders across all spawners, starting with Leader 0.
    /// </summary>
    private static int leaderID = 0;

    private SpriteRenderer spriteRenderer;
    private Collider2D spawnerCollider;
    private Animator animator;

    public ENEMY_TYPE EnemyType
    {
        get
        {
            // Each read while the type is Any consumes a NetRandom draw, so reading the property
            // advances the random sequence.
            if (defaultEnemyType != ENEMY_TYPE.Any) {
                return defaultEnemyType;
            }

            return GetRandomEnemyType();
        }
        set{ defaultEnemyType = value; }
    }

    public float BaseTime
    {
        get { return baseTime; }
    }

    public bool IsSpawning
    {
        get { return spawningCoroutine != null; }
    }

    void Start()
    {
        BugSpawnerCustomValues customValues = GetComponent<BugSpawnerCustomValues>();
        if (customValues != null) {
            customValues.SetupAllValues();
            customValues.SetupGameObject();

            // Get custom values for spawning
            if (!string.IsNullOrEmpty(customValues.SpawnType)) {
                // Enum.Parse matches member names case-sensitively and throws if the string names
                // no member.
                defaultEnemyType = (ENEMY_TYPE)System.Enum.Parse(typeof(ENEMY_TYPE), customValues.SpawnType);
            }
            if (!string.IsNullOrEmpty(customValues.SpawnRank)) {
                defaultEnemyRank = (ENEMY_RANK)System.Enum.Parse(typeof(ENEMY_RANK), customValues.SpawnRank);
            }
        }

        if (particleObject != null) {
            // A particle system found under particleObject replaces the one set in the inspector.
            particleSystem = particleObject.GetComponentInChildren<ParticleSystem>();
        }
    }

    public override void Initialize(AIManager aiManager)
    {
        base.Initialize(aiManager);

        // Starting one second short of baseTime brings the first spawn about one second after
        // initialization. Example: baseTime 10 starts the timer at 9, so CanSpawn with modifier 0
        // turns true after one second.
        currentTime = baseTime - 1f;

        health = GetComponent<Health>();
        if (health != null) {
            // Scales maxHealth by the manager's HealthModifier, rounded and kept at 1 or more.
            // Example: 100 with 0.5 gives 50; 3 with 0.1 rounds to 0 and is raised to 1.
            health.maxHealth = Mathf.Clamp(Mathf.RoundToInt(health.maxHealth * aiManager.HealthModifier), 1, int.MaxValue);
        }

        animator = GetComponent<Animator>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        spawnerCollider = GetComponent<Collider2D>();
    }

    /// <summary>
    /// Does nothing without Health. Every call plays the damage particles. When destroyed, it marks
    /// the Health dead so IsDestroyed turns true and lets the AI manager treat the spawner as a
    /// node. It then disables the collider and asks LootDropper for numOfLoots of itemToDrop at a
    /// point lootSpawnOffsetY above the spawner.
    /// </summary>
    public void DamageUpdate(bool aDestroyed)
    {
        if (health != null) {
            ParticlesController.Play(particleSystem);
            if (aDestroyed) {
                spriteRenderer.sprite = DestroyedSprite;
                health.isDead = true;

                aiManager.TransformSpawnerToNode(this);
                spawnerCollider.enabled = false;

                var position = transform.position;
                var newPosition = new Vector3(position.x, transform.position.y + lootSpawnOffsetY, transform.position.z);
                Singleton<LootDropper>.Instance.DropObjects(newPosition, numOfLoots, itemToDrop);
            }
            else {
                spriteRenderer.sprite = DamagedSprite;
            }
        }
    }

    public bool CanSpawn(float aTimeModifier)
    {
        // The timer advances only while the spawner is alive and idle, and it keeps counting on
        // calls that return true until a spawn resets it. Each call adds one tick's delta, so
        // extra calls per tick make it run faster. Example: baseTime 5 with modifier -1 returns
        // true once currentTime reaches 4.
        if(IsDestroyed == false && spawningCoroutine == null) {
            currentTime += NetTime.deltaTime32;
            if (currentTime >= baseTime + aTimeModifier) {
                return true;
            }
        }

        return false;
    }

    public void SpawnLeader(Enemy aEnemy, int aOverridingBugCount = -1)
    {
        if (animator != null) {
            // Storing the handle keeps the spawner busy for the one second the Spawn animation
            // gets before the leader appears.
            spawningCoroutine = StartCoroutine(ProcessSpawningLeader(1f, aEnemy, aOverridingBugCount));
        }
        else {
            // With no delay the coroutine completes inside StartCoroutine and clears the handle itself.
            StartCoroutine(ProcessSpawningLeader(0f, aEnemy, aOverridingBugCount));
        }
    }

    private IEnumerator ProcessSpawningLeader(float aDelay, Enemy aEnemy, int aOverridingBugCount = -1)
    {
        if (animator != null) {
            animator.SetTrigger("Spawn");
        }

        if (aDelay > 0f) {
            yield return NetWaitFor.Seconds(this, aDelay);
        }

        // The leader is placed at the spawner and raised by its runner's VerticalDisplacement when
        // it has a runner. It is then initialized, registered and added to the bug count before
        // pathing starts.
        LeaderSharedData newLeaderData = aEnemy.LeaderPool.GetObjectComponent<LeaderSharedData>();
        newLeaderData.transform.position = transform.position;
        newLeaderData.name = string.Format("Leader {0}", leaderID++);

        if (newLeaderData.PathRunner != null) {
            newLeaderData.transform.position += Vector3.up * newLeaderData.PathRunner.VerticalDisplacement;
        }

        newLeaderData.InitializeLeader(aiManager, HiveManager.Instance.InitLevel, aOverridingBugCount);
        aiManager.AddPathLeader(newLeaderData);
        aiManager.IncrementBugCount(newLeaderData.BugCount);
        AudioController.PlayOneShot(spawnSoundName, transform.position);

        // Pathing runs in its own coroutine and may span frames, while the timer and busy flag are
        // cleared at once, so the next countdown can begin while this leader is still moving.
        StartCoroutine(InitiatePathing(newLeaderData));

        currentTime = 0f;
        spawningCoroutine = null;
    }

    public void StopSpawning()
    {
        // StopAllCoroutines also halts any InitiatePathing or displacement coroutine still running
        // for earlier leaders.
        StopAllCoroutines();
        spawningCoroutine = null;
    }

    /// <summary>
    /// If the closest node with a path to the target is this spawner, the leader copies the
    /// spawner's current path for its type and is sent Tracking. Otherwise it searches from the
    /// spawner to that node and is sent Rails on success. Despawning is cleared only in those two
    /// outcomes, while Active is set in every case, including when there is no target.
    /// </summary>
    private IEnumerator InitiatePathing(LeaderSharedData aCurrentLeader)
    {
        if(aCurrentLeader.PathRunner.SpawningDisplacement != Vector3.zero) {
            yield return StartCoroutine(ProcessInitialDisplacement(aCurrentLeader));
        }

        StateMachine leaderStateMachine = aCurrentLeader.GetComponent<StateMachine>();
        leaderStateMachine.InitializeStateMachine();

        GameObject newTarget = aiManager.RequestNewTarget(aCurrentLeader.gameObject, aCurrentLeader.TargetingMode, aCurrentLeader.TargetingType);
        aCurrentLeader.SetTarget(newTarget);
        if (newTarget != null) {
            BugNode targetNode = aiManager.FindClosestNodeWithPath<BugNode>(newTarget, aCurrentLeader.EnemyType);
            if (targetNode != null) {
                if (this == targetNode) {
                    aCurrentLeader.PathRunner.SetPath(GetPathRunner(aCurrentLeader.EnemyType).DuplicatedCurrentPath);
                    leaderStateMachine.ReceiveMessage("Tracking");
                    aCurrentLeader.Despawning = false;
                }
                else {
                    PATH_RESULT pathResult = aCurrentLeader.PathRunner.FindPath(transform.position, aCurrentLeader.GetTargetPosition(targetNode.NodeTransform));
                    if(pathResult == PATH_RESULT.Success) {
                        leaderStateMachine.ReceiveMessage("Rails");
                        aCurrentLeader.Despawning = false;
                    }
                }
            }
        }

        aCurrentLeader.Active = true;
    }

    private IEnumerator ProcessInitialDisplacement(LeaderSharedData aCurrentLeader)
    {
        // The displacement stops at the first collider on the leader's CheckAgainst mask. The loop
        // then moves the leader with MoveTowards each frame until it sits exactly on that point,
        // which MoveTowards reaches once the point is within one step.
        Vector3 targetPosition = aCurrentLeader.LeaderTransform.position + aCurrentLeader.PathRunner.SpawningDisplacement;
        RaycastHit2D groundRaycast = Physics2D.Linecast(aCurrentLeader.LeaderTransform.position, targetPosition, (int)aCurrentLeader.CheckAgainst);
        if (groundRaycast.collider != null) {
            targetPosition = groundRaycast.point;
        }

        while (targetPosition != aCurrentLeader.LeaderTransform.position) {
            aCurrentLeader.LeaderTransform.position = Vector3.MoveTowards(aCurrentLeader.LeaderTransform.position, targetPosition, aCurrentLeader.PathRunner.SpawningDisplacementSpeed * NetTime.deltaTime);
            yield return null;
        }
    }

    private ENEMY_TYPE GetRandomEnemyType(bool aIsFlyer = false)
    {
        if(aIsFlyer == false) {
            NetRandom.LogFull("GetRandomEnemyType(false)");
        }

        // Passing true forces Flying and, through the short-circuit, skips the random draw.
        // Example: with FlyingProbability 30, a roll of 30 or lower gives Flying.
        bool isFlyer = aIsFlyer || NetRandom.Range(0, 100)  <= spawningProbabilities.FlyingProbability;
        return (isFlyer) ? ENEMY_TYPE.Flying : ENEMY_TYPE.Ground;
    }

    private void OnDrawGizmos()
    {
        // viewPath draws the cached flying paths in red and the ground paths in yellow; the path
        // environment's gizmos are drawn whenever an environment exists.
        if(viewPath) {
            DrawPathGizmo(ENEMY_TYPE.Flying, Color.red);
            DrawPathGizmo(ENEMY_TYPE.Ground, Color.yellow);
        }

        HiveManager hiveManager = HiveManager.Instance;
        if (hiveManager.AIManager != null && hiveManager.AIManager.CurrentPathEnvironment != null) {
            hiveManager.AIManager.CurrentPathEnvironment.DrawGizmos();
        }
    }

    private void DrawPathGizmo(ENEMY_TYPE aPathType, Color aArrowColor)
    {
        PathEnvironment pathEnvironment = HiveManager.Instance.AIManager.CurrentPathEnvironment;

        // Draw a path
        MultiDictionary<PathNode, CachedPath> pathsFromSource;
        List<CachedPath> paths;
        // Looks up the paths of this type cached from the environment node under the spawner, and
        // draws an arrow between each pair of consecutive nodes.
        if (HiveManager.Instance.AIManager.CurrentPathEnvironment.CachedPaths.TryGetValue(aPathType, out pathsFromSource) &&
            pathsFromSource.TryGetValue(pathEnvironment.GetNode(transform.position), out paths)) {
            foreach (CachedPath path in paths) {
                for (int i = 0; i < path.Path.Count - 1; i++) {
                    DebugUtilities.DrawArrow(true, path.Path[i].Location, (path.Path[i + 1].Location - path.Path[i].Location), aArrowColor);
                }
            }
        }
    }
}
