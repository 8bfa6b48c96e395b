/*
 * Runs enemy spawning, rush waves and target selection for a level. Initialize loads the rush-wave
 * text asset that matches the player count and parses it into RushWave and RushEntity values.
 * Setup then builds the object pools once, links the level's bug nodes, starts crawler spawners
 * and stationary enemies, and spawns bosses or possibly the Laughing Stalker. Update uses that
 * state each frame, and currentBugCount, changed by IncrementBugCount and DecrementBugCount, caps
 * how many bugs the spawners add. Initialize must run before Setup, because it creates allLeaders
 * and allBosses, and SetPathEnvironment must run before Setup or Setup stops after the pools.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public struct RushWave
{
    /// <summary>
    /// Filled by the constructor and never reassigned; a default RushWave (for example from a
    /// skipped empty asset piece) leaves this null.
    /// </summary>
    private RushEntity[] entities;

    public RushEntity[] Entities {
        get { return entities; }
    }

    /// <summary>
    /// Splits on '|', with each piece being one entity; for example
    /// "Ground,Regular,5,1.5|Flying,Elite,2,0.5" yields two entities. An empty string still yields
    /// one empty piece, which RushEntity cannot parse.
    /// </summary>
    public RushWave(string aRushString) {
        char[] entityDelimeters = new char[] {'|'};
        string[] entityStringArray = aRushString.Split(entityDelimeters);
        entities = new RushEntity[entityStringArray.Length];
        for(int i = 0; i < entities.Length; i++) {
            entities[i] = new RushEntity(entityStringArray[i]);
        }
    }
}

[System.Serializable]
public struct RushEntity
{
    private ENEMY_TYPE type;
    public ENEMY_TYPE Type {
        get { return type; }
        set { type = value; }
    }

    private ENEMY_RANK rank;
    public ENEMY_RANK Rank {
        get { return rank; }
        set { rank = value; }
    }

    /// <summary>
    /// Passed to SpawnLeader as the number of bugs for this entity's leader.
    /// </summary>
    private int count;
    public int Count {
        get { return count; }
        set { count = value; }
    }

    /// <summary>
    /// Delay handed to NetWaitFor.Seconds in ProcessRushSpawn before this entity spawns, so the
    /// first entity also waits.
    /// </summary>
    private float timing;
    public float Timing {
        get { return timing; }
        set { timing = value; }
    }

    /// <summary>
    /// Expects comma-separated fields in the order type, rank, count, timing; fewer than four
    /// fields makes the indexing throw IndexOutOfRangeException, and non-numeric count or timing
    /// makes the Parse calls throw FormatException.
    /// </summary>
    public RushEntity(string aRushEntity) {
        char[] commaDelimeter = new char[] { ',' };
        string[] entityDescription = aRushEntity.Split(commaDelimeter);
        type = EnumUtilities.GetEnumValue<ENEMY_TYPE>(entityDescription[0]);
        rank = EnumUtilities.GetEnumValue<ENEMY_RANK>(entityDescription[1]);
        count = int.Parse(entityDescription[2]);
        timing = float.Parse(entityDescription[3]);
    }
}

/// <summary>
/// AI Manager.
/// </summary>
public class AIManager : MonoBehaviour 
{
    /// <summary>
    /// Searched by type, rank or palette in GetEnemy and GetBugMaterial; each entry gets its own
    /// bug and leader pools in InitializeAIPools.
    /// </summary>
    [SerializeField]
    private Enemy[] enemies;
    
    [Header("Rush")]
    [SerializeField]
    private bool rushShake = true;
    [SerializeField]
    private bool rushText = true;
    [SerializeField]
    private bool rushVignette = true;

    /// <summary>
    /// The curve's output is compared with the seconds accumulated in currentAmbushSpawnTime, so it
    /// sets the gap between ambush bursts as a function of how much of the ambush has elapsed (0 to
    /// 1).
    /// </summary>
    [Header("Ambush")]
    [SerializeField]
    private AnimationCurve ambushSpawnRate;
    /// <summary>
    /// Divides spawner distance (or base time while swarming) when computing the dynamic spawn time
    /// in UpdateManagedSpawners.
    /// </summary>
    [SerializeField]
    private float spawnTimeDivisor;
    /// <summary>
    /// Used as the upper bound of the rank roll in GetEnemyRank for ambush spawns.
    /// </summary>
    [SerializeField]
    private float ambushEliteProbablity = 3;
    /// <summary>
    /// The x and y components are passed as the two range bounds to VectorUtilities.WithinRange
    /// against the average target position.
    /// </summary>
    [SerializeField]
    [Tooltip("Ignore spawners outside of this range")]
    private Vector2 spawnerRange;
    [SerializeField]
    [Tooltip("Amount of bugs that will be spawned during threat based wave states")]
    private float bugsPerThreatLevel;
    [SerializeField]
    [Tooltip("Amount of additional bugs that will be spawned based on combined player equipment rank. Max equipment rank is 24 so it will be: (this * 24)")]
    private float bugsPerEquipmentRank;
    /// <summary>
    /// Indexed by player count minus one, giving how many spawners each ambush burst draws from.
    /// </summary>
    [SerializeField]
    private int[] ambushPortalCounts = new int[4];

    [Header("Miscellaneous")]
    [SerializeField]
    [Tooltip("Probablity to spawn a Laughing Stalker in the current level")]
    private float stalkerSpawnProbablity = 20f;
    [SerializeField]
    private GameObject stalkerPrefab;
    [SerializeField]
    private float stalkerRecoveryTime = 3f;
    /// <summary>
    /// This and the two count arrays below are indexed by PlayerDescriptionCount - 1, so they need
    /// one entry for each of 1 to 4 players; any other count makes the indexers throw.
    /// </summary>
    [SerializeField]
    private float[] enemyHealthPercentages = new float[4];
    [SerializeField]
    private int[] enemyCounts = new int[4];
    [SerializeField]
    private int[] enemyCountsWiiU = new int[4];
    /// <summary>
    /// Indexed by the integer value of HiveManager.Instance.Difficulty.
    /// </summary>
    [SerializeField]
    private float[] depthDifficultyDivisors = new float[5];

    /// <summary>
    /// Bugs currently counted against the cap; only IncrementBugCount and DecrementBugCount change
    /// it.
    /// </summary>
    private int currentBugCount;
    private PathEnvironment environment;
    private bool spawnEnemies = true;
    /// <summary>
    /// Seconds elapsed since the last ambush burst, summed from NetTime.deltaTime32 and reset to
    /// zero when a burst fires.
    /// </summary>
    private Fixed32 currentAmbushSpawnTime = 0;
    
	private List<LeaderSharedData> allLeaders;
    private List<GameObject> allBosses;
    private List<BugNode> allBugNodes;
    private List<BugSpawner> allBugSpawners;
    private List<IndividualBugSpawner> allIndividualBugSpawners;
    
    private HiveThreat hiveThreat;
    private WavesSharedData wavesSharedData;
    /// <summary>
    /// One entry per ';'-separated piece of the rush asset, picked at random by ProcessRushSpawn.
    /// </summary>
    private RushWave[] rushWaves;
    
    private LaughingStalkerSharedData stalker;
    private bool isRushing;
    private bool initialized;
    private bool useThreatBasedBugCount;
    private bool shouldStalkerExist;
    private bool spawnAggressiveAI;
    private bool isSwarming;
    /// <summary>
    /// Non-null while an activation coroutine runs, which keeps ActivateLaughingStalker from
    /// starting a second one on later frames.
    /// </summary>
    private Coroutine stalkerActivationCoroutine;

    public List<GameObject> AllBosses {
        get { return allBosses; }
    }

    public List<BugSpawner> AllBugSpawners
    {
        get { return allBugSpawners; }
    }

    public BossSharedData CurrentBossData
    {
        // Only the first registered boss is treated as current; null when no bosses exist.
        get { return allBosses.Count > 0 ? allBosses[0].GetComponent<BossSharedData>() : null; }
    }

    public float HealthModifier
    {
        // Converts the per-player-count percentage into a multiplier, e.g. 150 becomes 1.5.
        get { return enemyHealthPercentages[GameInfoManager.Instance.PlayerDescriptionCount - 1] / 100f; }
    }

    private int MaxBugCount
    {
        get { return enemyCounts[GameInfoManager.Instance.PlayerDescriptionCount - 1]; }
    }

    private int AmbushPortalsCount
    {
        get { return ambushPortalCounts[GameInfoManager.Instance.PlayerDescriptionCount - 1]; }
    }

    public float[] EnemyHealthPercentages
    {
        get { return enemyHealthPercentages; }
    }

    public int[] EnemyCounts
    {
        get { return enemyCounts; }
    }

    public int[] EnemyCountsWiiU
    {
        get { return enemyCountsWiiU; }
    }

    public int[] AmbushPortalCounts
    {
        get { return ambushPortalCounts; }
    }

    public float[] DepthDifficultyDivisors
    {
        get { return depthDifficultyDivisors; }
    }

    public bool IsRushing
    {
        get { return isRushing; }
    }

    public bool IsSwarming {
        get { return isSwarming; }
    }

    public bool NotAtMaxCapacity {
        // Always compares against the fixed per-player cap, never the threat-based count used by
        // UpdateManagedSpawners.
        get { return currentBugCount < MaxBugCount; }
    }

    public PathEnvironment CurrentPathEnvironment {
        get { return environment; }
    }

    public float DepthDifficultyDivisor
    {
        get { return depthDifficultyDivisors[(int)HiveManager.Instance.Difficulty]; }
    }

    /// <summary>
    /// Creates allLeaders and allBosses, which other methods use without null checks, so this must
    /// run before Setup, RequestNewTarget or ClearAI; allIndividualBugSpawners is left null until a
    /// level has crawler tiles.
    /// </summary>
    public void Initialize()
    {
        allLeaders = new List<LeaderSharedData>();
        allBugNodes = new List<BugNode>();
        allBugSpawners = new List<BugSpawner>();
        allBosses = new List<GameObject>();

        hiveThreat = GetComponent<HiveThreat>();
        wavesSharedData = GetComponent<WavesSharedData>();

		TextAsset rushAsset = null;
		// Player counts outside 1 to 4, or a missing resource, leave rushAsset null, and the Split
		// below then throws NullReferenceException.
		switch(GameInfoManager.Instance.PlayerDescriptionCount)
		{
		case 1:
			rushAsset = Resources.Load("RushWaves/1Player") as TextAsset;
			break;
		case 2:
			rushAsset = Resources.Load("RushWaves/2Player") as TextAsset;
			break;
		case 3:
			rushAsset = Resources.Load("RushWaves/3Player") as TextAsset;
			break;
		case 4:
			rushAsset = Resources.Load("RushWaves/4Player") as TextAsset;
			break;
		}

		char[] separators = new char[] {';'};
		string[] assetText = rushAsset.text.Split(separators);
        
        // The last piece after the final ';' is dropped, so the asset is expected to end with ';';
        // for example "A;B;" splits into "A", "B", "" and gives two waves.
        rushWaves = new RushWave[assetText.Length - 1];
        for(int i = 0; i < rushWaves.Length; i++) {
			// Empty pieces before the end leave a default RushWave in that slot.
			if(!string.IsNullOrEmpty(assetText[i])) {
            	rushWaves[i] = new RushWave(assetText[i]);
			}
        }
    }

    /// <summary>
    /// Runs at the start of every level; pools are built only on the first call, even when the
    /// environment check below returns early.
    /// </summary>
    public void Setup(InitLevel aInitLevel)
    {
        if(!initialized)
        {
            InitializeAIPools();
            initialized = true;
        }

        // Without an environment, no nodes, crawlers, stationary enemies, bosses or stalker are
        // set up for this level.
        if(environment == null) {
            Debug.LogWarning("No environment set");
            return;
        }
        
        InitLevelSharedData levelSharedData = HiveManager.Instance.LevelSharedData;
        // Node and spawner lists are rebuilt from scratch for each level; spawners are BugNodes,
        // so they sit in both lists.
        if(levelSharedData.NodeTiles != null) {
            allBugNodes = new List<BugNode>();
            allBugSpawners = new List<BugSpawner>();
            foreach(GameObject t in levelSharedData.NodeTiles)
            {
                BugNode newNode = t.GetComponent<BugNode>();
                newNode.Initialize(this);
                allBugNodes.Add(newNode);
                
                // Set aside spawners so they can be connected later
                BugSpawner spawner = newNode as BugSpawner;
                if(spawner != null)
                {
                    allBugSpawners.Add(spawner);
                }
            }
            
            // Connect nodes
            // Brute force method for now
            for(int i = 0; i < allBugNodes.Count; i++)
            {
                // Count backwards or forwards based on the starting point to generally create paths that won't meet if they can avoid doing so
                if(i < (allBugNodes.Count / 2))
                    for(int m = allBugNodes.Count - 1; m >= 0; m--)
                    {
                        // Every node is connected to every other node, one ConnectNode call per
                        // ordered pair. The first half of the list connects from the last node
                        // down, the rest from the first node up; with four nodes, nodes 0 and 1
                        // connect in the order 3, 2, 1, 0, and nodes 2 and 3 in the order 0, 1, 2,
                        // 3, each skipping itself.
                        if(allBugNodes[i] != allBugNodes[m])
                        {
                            allBugNodes[i].ConnectNode(allBugNodes[m]);
                        }
                    }
                else
                    for(int n = 0; n < allBugNodes.Count; n++)
                    {
                        if(allBugNodes[i] != allBugNodes[n])
                        {
                            allBugNodes[i].ConnectNode(allBugNodes[n]);
                        }
                    }
            }
        }

        // Crawler Spawners
        if(levelSharedData.CrawlerTiles != null) {
            // Each crawler tile spawns its leader immediately and is then polled every frame by
            // UpdateIndependentSpawners.
            allIndividualBugSpawners = new List<IndividualBugSpawner>();
            foreach(GameObject t in levelSharedData.CrawlerTiles)
            {
                IndividualBugSpawner indBugSpawner = t.GetComponent<IndividualBugSpawner>();
                indBugSpawner.SpawnLeader(this, HiveManager.Instance.InitLevel);
                allIndividualBugSpawners.Add(indBugSpawner);
            }
        }

        if(levelSharedData.StationaryEnemies != null) {
            foreach(GameObject statEnemy in levelSharedData.StationaryEnemies) {
                statEnemy.GetComponent<StateMachine>().InitializeStateMachine();
            }
        }

        // Boss and Queen levels spawn their bosses; only Hive levels reset shouldStalkerExist
        // here, so other level types keep the previous value.
        switch(levelSharedData.CurrentLevelType)
        {
            case LEVEL_TYPE.Boss:
            case LEVEL_TYPE.Queen:
                SpawnBosses(levelSharedData.BossSpawnerTiles);
                break;
            case LEVEL_TYPE.Hive:
                shouldStalkerExist = false;
                if(levelSharedData.currentLightType == LightingPalette.LightType.Dark) {
                    // The roll runs from 0 to 100, so with the default probability of 20 about one
                    // dark hive level in five gets a stalker. That turns bug spawning off and
                    // routes Update into the stalker branch.
                    float laughingStalkerSpawnProbablity = NetRandom.Range(0f, 100f);
                    if(laughingStalkerSpawnProbablity <= stalkerSpawnProbablity)
                    {
                        SpawnLaughingStalker();
                        TurnOffBugSpawning();
                        shouldStalkerExist = true;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// This method should only be called once per play session.
    /// </summary>
    private void InitializeAIPools()
    {
        // Bug pools are always state-based and have each pooled bug initialized with this manager;
        // leader pools follow the enemy's IsStateBased flag and are not initialized here.
        foreach(Enemy enemy in enemies)
        {
            enemy.BugPool = this.CreateObjectPool<Bug>(enemy.BugPrefab.name + " Pool", enemy.BugPrefab, enemy.BugPoolSize, true, true);
            enemy.LeaderPool = this.CreateObjectPool<LeaderSharedData>(enemy.LeaderPrefab.name + " Pool", enemy.LeaderPrefab, enemy.LeaderPoolSize, enemy.IsStateBased, false);
        }
    }

    /// <summary>
    /// Creates a named holder GameObject and adds an SMObjectPool when state-based, otherwise a
    /// plain ObjectPool. The optional initialization step looks up Bug on each pooled object
    /// regardless of T, so it is only requested for bug pools.
    /// </summary>
    private ObjectPool CreateObjectPool<T>(string aName, GameObject aPrefab, int aPoolSize, bool aIsStateBased, bool aDoInitialize = false)
        where T : Component
    {
        GameObject poolObject = new GameObject(aName);
        ObjectPool pool = !aIsStateBased ? poolObject.AddComponent<ObjectPool>() : poolObject.AddComponent<SMObjectPool>();
        pool.Initialize<T>(aPrefab, aPoolSize);
        if(aDoInitialize)
        {
            foreach(GameObject obj in pool.GetPooledObjects())
            {
                pool.GetObjectComponent<Bug>(obj).InitializeBug(this);
            }
        }
        return pool;
    }
	
	/// <summary>
	/// While a stalker level is active, no bugs spawn at all; the stalker is restarted whenever it
	/// is inactive and not in transition. This is also what first activates it, because
	/// SpawnLaughingStalker leaves it inactive.
	/// </summary>
	private void Update() 
    {
        if(!initialized) return;
        if(shouldStalkerExist) {
            if(stalker != null && !stalker.gameObject.activeSelf && !stalker.InTransition) {
                ActivateLaughingStalker();
            }
        } else if(spawnEnemies) {
            UpdateIndependentSpawners();
            if(spawnAggressiveAI) UpdateManagedSpawners();
        }
    }

    /// <summary>
    /// The cap is either the fixed per-player count or the threat-based count, depending on the
    /// last EnableSpawningAggressiveAI call.
    /// </summary>
    private void UpdateManagedSpawners() {
        int maxBugCount = !useThreatBasedBugCount ? MaxBugCount : GetThreatBasedBugCount();
        if(currentBugCount >= maxBugCount) return;

        HiveManager hm = HiveManager.Instance;
        if(hm.AmbushActive)
        {
            // Ambush bursts are timed by accumulated frame time rather than by each spawner's own
            // timer.
            currentAmbushSpawnTime += NetTime.deltaTime32;
            if(currentAmbushSpawnTime >= GetAmbushSpawnRate()) {
                currentAmbushSpawnTime = 0;
                List<BugSpawner> ambushSpawners = new List<BugSpawner>(allBugSpawners);
                // Each portal is drawn without replacement from a copy of the spawner list. If
                // AmbushPortalsCount exceeds the number of spawners, the loop stops once the list
                // runs empty. When the cap is reached, the loop keeps going but
                // spawns nothing.
                for(int ambushSpawners_i = 0; ambushSpawners_i < AmbushPortalsCount && ambushSpawners.Count > 0; ambushSpawners_i++) {
                    if(currentBugCount >= maxBugCount) continue;
                    int randomIndex = NetRandom.Range(0, ambushSpawners.Count);
                    // The rank is rolled separately for each portal using the ambush probability,
                    // with None excluded.
                    ambushSpawners[randomIndex].SpawnLeader(GetEnemy(ambushSpawners[randomIndex].EnemyType, GetEnemyRank(ambushEliteProbablity)));
                    ambushSpawners.RemoveAt(randomIndex);
                }
            }
        }
        else
        {
            // Outside ambushes, each spawner that is still intact and within range of the players'
            // average position is checked in list order until the cap is hit. That order can
            // change, because FindClosestNodeWithPath sorts allBugSpawners in place.
            Vector3 targetAveragePos = FindAverageTargetPosition();
            foreach(BugSpawner spawner in allBugSpawners) {
                if(currentBugCount >= maxBugCount) break;
                if(spawner.IsDestroyed || !VectorUtilities.WithinRange(spawner.NodeTransform.position, targetAveragePos, spawnerRange.x, spawnerRange.y)) continue;
                float dynamicTime = 0f;
                if(isSwarming) {
                    // Swarming ignores distance: with BaseTime 10, divisor 5 and equipment
                    // modifier 1, the value is -2 - 1 = -3. Otherwise, distance 20, divisor 5,
                    // threat modifier 1 and equipment modifier 0.5 give 4 - 1 - 0.5 = 2.5, so
                    // farther spawners pass larger values to CanSpawn.
                    dynamicTime = -spawner.BaseTime / spawnTimeDivisor - GameInfoManager.Instance.CurrentActiveEquipmentRankModifier;
                } else {
                    float distance = Vector3.Distance(spawner.transform.position, targetAveragePos);
                    dynamicTime = distance / spawnTimeDivisor - hiveThreat.CurrentHiveThreatModifier - GameInfoManager.Instance.CurrentActiveEquipmentRankModifier;
                }
                if(spawner.CanSpawn(dynamicTime)) {
                    spawner.SpawnLeader(GetEnemy(spawner.EnemyType));
                }
            }
        }
    }

    /// <summary>
    /// Walks backwards so that RemoveAt does not skip the next entry. Unity's overloaded null
    /// comparison also treats destroyed spawners as null, which removes them from the list.
    /// </summary>
    private void UpdateIndependentSpawners() {
        if(allIndividualBugSpawners != null) {
            for(int indSpawners_i = allIndividualBugSpawners.Count - 1; indSpawners_i >= 0; indSpawners_i--) {
                IndividualBugSpawner individualSpawner = allIndividualBugSpawners[indSpawners_i];
                if(individualSpawner != null) {
                    individualSpawner.SpawnBug();
                } else {
                    allIndividualBugSpawners.RemoveAt(indSpawners_i);
                }
            }
        }
    }
    
    /// <summary>
    /// Each spawned boss is recorded so CurrentBossData, targeting and ClearAI can reach it.
    /// </summary>
    private void SpawnBosses(List<GameObject> aBossSpawnersTiles)
    {
        if(aBossSpawnersTiles != null && aBossSpawnersTiles.Count > 0)
        {
            foreach(GameObject t in aBossSpawnersTiles)
            {
                BossSpawner bossObject = t.GetComponent<BossSpawner>();
                GameObject newBoss = bossObject.Spawn();
                allBosses.Add(newBoss);
            }
        }
    }
    
    /// <summary>
    /// Instantiated at (500, 500, 0) and immediately deactivated, which makes the next Update call
    /// ActivateLaughingStalker.
    /// </summary>
    private void SpawnLaughingStalker()
    {
        GameObject stalkerObject = Instantiate(stalkerPrefab, new Vector3(500, 500, 0), Quaternion.identity) as GameObject;
        stalker = stalkerObject.GetComponent<LaughingStalkerSharedData>();
        stalker.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Runs the wave as a coroutine, so the call returns before any bug spawns.
    /// </summary>
    public void SpawnWave(int aMaxNumberOfSpawners, int aBugsPerSpawner, float aDelay = 0)
    {
        StartCoroutine(ProcessingSpawningWave(aMaxNumberOfSpawners, aBugsPerSpawner, aDelay));
    }
    
    private IEnumerator ProcessingSpawningWave(int aMaxNumberOfSpawners, int aBugsPerSpawner, float aDelay = 0)
    {
        if(aDelay > 0)
        {
            yield return NetWaitFor.Seconds(this, aDelay);
        }

        int spawnersUsed = 0;
        List<BugSpawner> spawners = new List<BugSpawner>(allBugSpawners);
        // Stops when spawners run out, aMaxNumberOfSpawners are used, or the fixed per-player cap
        // is reached. The cap is checked only before each spawner is picked.
        while(spawners.Count > 0 && spawnersUsed < aMaxNumberOfSpawners && currentBugCount < MaxBugCount)
        {
            int spawnerIndex = NetRandom.Range(0, spawners.Count);
            BugSpawner spawner = spawners[spawnerIndex];
            spawner.SpawnLeader(GetEnemy(spawner.EnemyType), aBugsPerSpawner);
			spawners.RemoveAt(spawnerIndex);
			spawnersUsed++;
        }
    }

    public void SpawnRushGroup()
    {
        if (spawnEnemies) {
            StartCoroutine(ProcessRushSpawn());
        }
    }
    
    /// <summary>
    /// IsRushing stays true for the whole coroutine, including all waits between entities.
    /// </summary>
    private IEnumerator ProcessRushSpawn()
    {
        isRushing = true;

        GameObject player = null;
        hiveThreat.ResetRushDeterminants();
        HiveManager hive = HiveManager.Instance;
        
        // Try the backpack first
        if(hive.Backpack == null || hive.Backpack.IsHeld || hive.Backpack.IsDead)
        {
            // When the backpack is missing or dead, the first living player is chosen. When it is
            // alive but held, only a living player whose PlayerBackpack reports HasBackpack
            // qualifies. If nobody qualifies, the rush ends without spawning and without changing
            // the hive threat.
            foreach(PlayerDescription pDesc in GameInfoManager.Instance.AllPlayerDescriptions)
            {
                if(!pDesc.PlayerSharedData.Health.isDead && player == null)
                {
                    if(hive.Backpack == null || pDesc.PlayerSharedData.PlayerBackpack.HasBackpack || hive.Backpack.IsDead)
                    {
                        player = pDesc.Player;
                        break;
                    }
                }
            }
        }
        else
        {
            // A backpack lying free and alive is itself the rush target.
            player = hive.Backpack.gameObject;
        }
        
        if(player != null)
        {
            // Find nearest node path to player
            BugSpawner nearestSpawnerWithPath = FindClosestNodeWithPath(player, ENEMY_TYPE.Ground, allBugSpawners);
            // Chooses the spawner nearest the target by squared distance that has a successful
            // Ground path. This sorts allBugSpawners in place.
            if(nearestSpawnerWithPath != null)
            {
                // Show rush alert
                if(rushText) hive.GameUI.AlertUI.DisplayAlert("Rush Incoming!");
                
                // Turn on the red vignette
                if(rushVignette) hive.GameUI.Vignette.DisplayVignette(Color.red);
                
                // Rumble the camera                
                if(rushShake) GameInfoManager.Instance.MainCameraShake.StartShake(0.01f, 3.0f, 3.0f);

                // Each rush picks one wave at random from those parsed in Initialize.
                RushWave currentWave = rushWaves[NetRandom.Range(0, rushWaves.Length)];
                RushEntity[] entities = currentWave.Entities;
                for(int i = 0; i < entities.Length; i++) {
                    RushEntity entity = entities[i];
                    yield return NetWaitFor.Seconds(this, entity.Timing);
                    // A destroyed spawner or a paused wave cuts the rush short, yet the hive
                    // threat is still adjusted below.
                    if(nearestSpawnerWithPath.IsDestroyed || wavesSharedData.IsPaused) break;
                    nearestSpawnerWithPath.SpawnLeader(GetEnemy(entity.Type, entity.Rank), entity.Count);
                }
                hiveThreat.AdjustHiveThreat(HiveThreat.ThreatType.rush);
            }
        }
        isRushing = false;
    }
    
    /// <summary>
    /// Only clears the camera shake, vignette and alert; a running rush coroutine and IsRushing are
    /// not affected.
    /// </summary>
    public void StopRush()
    {
        GameInfoManager.Instance.MainCameraShake.StopShake();
        
        if(HiveManager.Instance.GameUI != null)
        {
            HiveManager.Instance.GameUI.Vignette.ResetVignette();
            HiveManager.Instance.GameUI.AlertUI.HideAlert();
        }
    }
    
    public void StopAllSpawning()
    {
        foreach(BugSpawner t in allBugSpawners)
        {
            t.StopSpawning();
        }
    }
    
    /// <summary>
    /// With no list given, it falls back to allBugNodes cast with 'as', which yields null unless T
    /// is exactly BugNode. The list is sorted nearest-first in place, so callers see their list
    /// reordered. It returns the first node that is not destroyed and whose FindPathTo succeeds, or
    /// null.
    /// </summary>
    public T FindClosestNodeWithPath<T>(GameObject aTarget, ENEMY_TYPE aPathType, List<T> aNodes = null) where T : BugNode
    {
        if(aNodes == null) aNodes = allBugNodes as List<T>;

        Vector3 origin = aTarget.transform.position;
        aNodes.Sort(delegate(T a, T b) {
            return (Vector3.SqrMagnitude(a.NodeTransform.position - origin).CompareTo(Vector3.SqrMagnitude(b.NodeTransform.position - origin)));
        });

        foreach(BugNode aNode in aNodes)
        {
            if(aNode.IsDestroyed) continue;

            if(aNode.FindPathTo(aTarget, aPathType) == PATH_RESULT.Success) // have valid path, i.e., a target isn't blocking
            {
                return (aNode as T);
            }
        }

        return null;
    }

    /// <summary>
    /// Any existing nuke forces non-AI requests to start at Nuke. Each case falls through with goto
    /// to the next only when it found nothing: AI, then Nuke, then Backpack, then Player, and
    /// finally the backpack again. Each case keeps the best candidate via GetPotentialTarget and
    /// returns null when none exists.
    /// </summary>
    public GameObject RequestNewTarget(GameObject aSourceObject, TARGETING_MODE aTargetingMode = TARGETING_MODE.ShortestDistance, TARGETING_TYPE aTargetingType = TARGETING_TYPE.Player)
    {
        GameObject potentialTarget = null;
        GameObject target = null;

        if(HiveManager.Instance.Nuke != null && aTargetingType != TARGETING_TYPE.AI)
        {
            aTargetingType = TARGETING_TYPE.Nuke;
        }

        switch(aTargetingType)
        {
            case TARGETING_TYPE.AI:
                LeaderSharedData meLeader = aSourceObject.GetComponent<LeaderSharedData>();

                // Find any other allied aggressive leaders
                foreach(LeaderSharedData leader in allLeaders)
                {
                    // Skips passive leaders, the requester itself and leaders of the requester's
                    // exact concrete type.
                    if(!leader.IsAggressive || leader.gameObject == aSourceObject || leader.GetType() == meLeader.GetType()) continue;
                    potentialTarget = GetPotentialTarget(aTargetingMode, aSourceObject, leader.gameObject, target);
                    if(potentialTarget != null) target = potentialTarget;
                }
                
                // No aggressive leaders found, so find a boss
                if(target == null) {
                    foreach(GameObject boss in AllBosses) {
                        potentialTarget = GetPotentialTarget(aTargetingMode, aSourceObject, boss, target);
                        if(potentialTarget != null) target = potentialTarget;
                    }
                }

                if(target == null) {
                    goto case TARGETING_TYPE.Nuke;
                }
                
                break;
            case TARGETING_TYPE.Nuke:
                NukeController nuke = HiveManager.Instance.Nuke;
                if(nuke != null && nuke.Activated && !nuke.Health.isDead)
                {
                    potentialTarget = GetPotentialTarget(aTargetingMode, aSourceObject, nuke.gameObject, target);
                    if(potentialTarget != null) target = potentialTarget;
                }

                if(target == null) {
                    goto case TARGETING_TYPE.Backpack;
                }
                
                break;
            case TARGETING_TYPE.Backpack:
                BackpackController backpack = HiveManager.Instance.Backpack;
                if(backpack != null && !backpack.IsInDeath && !backpack.IsHeld)
                {
                    potentialTarget = GetPotentialTarget(aTargetingMode, aSourceObject, backpack.gameObject, target);
                    if(potentialTarget != null) target = potentialTarget;
                }

                if(target == null) {
                    goto case TARGETING_TYPE.Player;
                }
                
                break;
            case TARGETING_TYPE.Player:
                foreach(PlayerDescription pDesc in GameInfoManager.Instance.AllPlayerDescriptions)
                {
                    if(pDesc.PlayerSharedData.Health.isDead)
                    {
                        continue;
                    }
                    
                    potentialTarget = GetPotentialTarget(aTargetingMode, aSourceObject, pDesc.Player, target);
                    if(potentialTarget != null) target = potentialTarget;
                }

                // When every player is dead, a free backpack is still offered, even if the request
                // started at Player.
                if(target == null)
                {
                    backpack = HiveManager.Instance.Backpack;
                    if(backpack != null && !backpack.IsInDeath && !backpack.IsHeld)
                    {
                        potentialTarget = GetPotentialTarget(aTargetingMode, aSourceObject, backpack.gameObject, target);
                        if(potentialTarget != null) target = potentialTarget;
                    }
                }

                break;
        }

        return target;
    }
    
    /// <summary>
    /// The first candidate always wins when there is no current target. After that, the candidate
    /// is returned only when strictly better under the mode, so ties keep the current target.
    /// Otherwise it returns null, which callers treat as keeping the current target. Health modes
    /// compare Health.health values.
    /// </summary>
    private GameObject GetPotentialTarget(TARGETING_MODE aTargetingMode, GameObject aSourceObject, GameObject aPotentialTarget, GameObject aCurrentTarget = null)
    {
        if(aCurrentTarget == null) return aPotentialTarget;
        
        float potentialTargetDistanceSqr, targetDistanceSqr;
        switch(aTargetingMode)
        {
            case TARGETING_MODE.ShortestDistance:
                potentialTargetDistanceSqr = Vector3.SqrMagnitude(aPotentialTarget.transform.position - aSourceObject.transform.position);
                if(potentialTargetDistanceSqr < Vector3.SqrMagnitude(aCurrentTarget.transform.position - aSourceObject.transform.position))
                {
                    return aPotentialTarget;
                }
                break;
            case TARGETING_MODE.FarthestDistance:
                potentialTargetDistanceSqr = Vector3.SqrMagnitude(aPotentialTarget.transform.position - aSourceObject.transform.position);
                if(potentialTargetDistanceSqr > Vector3.SqrMagnitude(aCurrentTarget.transform.position - aSourceObject.transform.position))
                {
                    return aPotentialTarget;
                }
                break;
            case TARGETING_MODE.MostHealth:
                targetDistanceSqr = aPotentialTarget.GetComponent<Health>().health;
                if(targetDistanceSqr > aCurrentTarget.GetComponent<Health>().health)
                {
                    return aPotentialTarget;
                }
                break;
            case TARGETING_MODE.LeastHealth:
                targetDistanceSqr = aPotentialTarget.GetComponent<Health>().health;
                if(targetDistanceSqr < aCurrentTarget.GetComponent<Health>().health)
                {
                    return aPotentialTarget;
                }
                break;
        }
        
        return null;
    }
    
    public void AddPathLeader(LeaderSharedData aLeaderToAdd)
    {
        allLeaders.Add(aLeaderToAdd);
    }
    
    /// <summary>
    /// Besides unregistering, it sends the leader back to its pool.
    /// </summary>
    public void RemovePathLeader(LeaderSharedData aLeaderToRemove)
    {
        allLeaders.Remove(aLeaderToRemove);
        aLeaderToRemove.RePool();
    }

    /// <summary>
    /// Any picks a random individual flag and recurses with the same rank; Ground and Flying
    /// resolve to one member of their group. Regular drones match on rank, other drone ranks match
    /// the current level palette's type, and any other type matches type and rank exactly.
    /// Array.Find returns null when nothing matches.
    /// </summary>
    public Enemy GetEnemy(ENEMY_TYPE aType, ENEMY_RANK aRank = ENEMY_RANK.Regular, LevelPalette.PALETTE_TYPE aRequiredPalette = LevelPalette.PALETTE_TYPE.none)
    {
        switch(aType) {
            case ENEMY_TYPE.Any:
                List<ENEMY_TYPE> subTypes = EnumUtilities.GetIndividualFlags<ENEMY_TYPE>(ENEMY_TYPE.Any) as List<ENEMY_TYPE>;
                return GetEnemy(subTypes[NetRandom.Range(0, subTypes.Count)], aRank);
            case ENEMY_TYPE.Ground:
            case ENEMY_TYPE.Flying:
                return GetEnemyInGroup(aType, aRank);
            case ENEMY_TYPE.Drone:
                if(aRank == ENEMY_RANK.Regular) {
                    return Array.Find(enemies, e => e.Type == aType && e.Rank == aRank);
                } else if(HiveManager.Instance.LevelSharedData != null) {
                    return Array.Find(enemies, e => e.Type == aType && e.PaletteRequirement == HiveManager.Instance.LevelSharedData.CurrentPalette.paletteType);
                }
                return null;
            default:
                return Array.Find(enemies, e => e.Type == aType && e.Rank == aRank);
        }
    }

    /// <summary>
    /// A single 0 to 100 roll is shared by all members, which are tried in flag order until one's
    /// GroupProbablity range contains it. For example, if the first member's range contains a roll
    /// of 42, that member is chosen. If no range matches, the last member tried is returned.
    /// </summary>
    private Enemy GetEnemyInGroup(ENEMY_TYPE aGroupType, ENEMY_RANK aRank)
    {
        Enemy enemyChosen = null;
        float flyingProbabilityDetermination = NetRandom.Range(0f, 100f);
        foreach(ENEMY_TYPE enemyType in EnumUtilities.GetIndividualFlags<ENEMY_TYPE>(aGroupType)) {
            enemyChosen = GetEnemy(enemyType, aRank);
            if(enemyChosen.GroupProbablity.WithinRange(flyingProbabilityDetermination))
            {
                break;
            }
        }
        return enemyChosen;
    }
    
    /// <summary>
    /// On a stalker level, this only respawns the stalker when it is missing and leaves bug
    /// spawning off.
    /// </summary>
    public void TurnOnBugSpawning()
    {
        if(shouldStalkerExist) {
            if(stalker == null)
            {
                SpawnLaughingStalker();
            }
        } else {
            spawnEnemies = true;
        }
    }
    
    public void TurnOffBugSpawning()
    {
        spawnEnemies = false;
    }
    
    /// <summary>
    /// Each change is logged through NetRandom.LogFull before the three flags are replaced
    /// together.
    /// </summary>
    public void EnableSpawningAggressiveAI(bool aEnable, bool aUseThreatBasedBugCount = false, bool aIsSwarming = false)
    {
        NetRandom.LogFull(string.Format("EnableSpawningAggressiveAI({0}, {1}, {2})", aEnable, aUseThreatBasedBugCount, aIsSwarming));
        spawnAggressiveAI = aEnable;
        useThreatBasedBugCount = aUseThreatBasedBugCount;
        isSwarming = aIsSwarming;
    }
    
    public void PauseWave(bool aPause, bool aStoreCurrentWave = false)
    {
        wavesSharedData.PauseWave(aPause, aStoreCurrentWave);
    }

    public void ChangeWaveState(string aWaveState)
    {
        wavesSharedData.ChangeWave(aWaveState, true);
    }

    private void ActivateLaughingStalker()
    {
        if(stalkerActivationCoroutine == null) {
            stalkerActivationCoroutine = StartCoroutine(ProcessLaughingStalkerActivation());
        }
    }

    /// <summary>
    /// A recovering stalker waits stalkerRecoveryTime seconds, otherwise one frame. The null check
    /// covers a stalker destroyed during the wait, for example by ClearAI.
    /// </summary>
    private IEnumerator ProcessLaughingStalkerActivation()
    {
        if(stalker.Recovering) {
            yield return NetWaitFor.Seconds(this, stalkerRecoveryTime);
        } else {
            yield return null;
        }

        if(stalker != null) {
            stalker.GetComponent<LaughingStalkerSharedData>().StartChase();
        }
        
        stalkerActivationCoroutine = null;
    }
    
    /// <summary>
    /// Each call adds between 0 and the cap: a negative amount adds nothing, and 12 with a cap of 8
    /// adds 8. Repeated calls can still push the total past the cap.
    /// </summary>
    public void IncrementBugCount(int aNumberOfBugs = 1)
    {
        currentBugCount += Mathf.Clamp(aNumberOfBugs, 0, MaxBugCount);
    }
    
    /// <summary>
    /// Unclamped, so unmatched decrements can drive the count below zero.
    /// </summary>
    public void DecrementBugCount(int aNumberOfBugs = 1)
    {
        currentBugCount -= aNumberOfBugs;
    }

    public void SetPathEnvironment(PathEnvironment aPE)
    {
        environment = aPE;
    }

    /// <summary>
    /// Averages living players plus the backpack unless it is dying; with nobody counted, the
    /// divisor is clamped to 1 and the origin is returned. Players at (0,0,0) and (4,0,0) with the
    /// backpack at (2,6,0) give (2,2,0).
    /// </summary>
    private Vector3 FindAverageTargetPosition() {
        Vector3 average = Vector3.zero;
        int len = 0;
        foreach(PlayerDescription pDesc in GameInfoManager.Instance.AllPlayerDescriptions) {
            if(!pDesc.PlayerSharedData.Health.isDead) {
                average += pDesc.Player.transform.position;
                len++;
            }
        }
        if(HiveManager.Instance.Backpack != null && !HiveManager.Instance.Backpack.IsInDeath) { // count backpack always, except when it's dying
            average += HiveManager.Instance.Backpack.transform.position;
            len++;
        }
        len = Mathf.Clamp(len, 1, 5);
        average /= len;
        return average;
    }

    /// <summary>
    /// The spawner stays usable for pathing as a node but no longer spawns through the managed or
    /// wave paths.
    /// </summary>
    public void TransformSpawnerToNode(BugSpawner aSpawner) {
        allBugSpawners.Remove(aSpawner);
        allBugNodes.Add(aSpawner);
    }

    /// <summary>
    /// Empties the lists in place; Setup creates new lists for the next level.
    /// </summary>
    public void ClearBugSpawners()
    {
        allBugNodes.Clear();           
        allBugSpawners.Clear();
        if(allIndividualBugSpawners != null) allIndividualBugSpawners.Clear();
    }
    
    /// <summary>
    /// Matches type and rank exactly and returns the shared material of the prefab's Bug sprite, or
    /// null when no enemy matches.
    /// </summary>
    public Material GetBugMaterial(ENEMY_TYPE aEnemyType, ENEMY_RANK aRank)
    {
        Enemy enemy = Array.Find(enemies, e => e.Type == aEnemyType && e.Rank == aRank);
        if (enemy != null)
        {
            return enemy.BugPrefab.GetComponent<Bug>().SpriteRenderer.sharedMaterial;
        }
        return null;
    }

    /// <summary>
    /// For example, 2 bugs per threat at threat 3 plus 0.5 bugs per rank at equipment rank 6 gives
    /// 6 + 3 = 9, clamped to 0 to MaxBugCount and then rounded.
    /// </summary>
    private int GetThreatBasedBugCount() {
        return Mathf.RoundToInt(Mathf.Clamp(bugsPerThreatLevel * hiveThreat.CurrentHiveThreat + bugsPerEquipmentRank * GameInfoManager.Instance.ActiveEquipmentRank, 0, MaxBugCount));
    }

    /// <summary>
    /// Converts the remaining alert time into the elapsed fraction of the ambush: with AmbushTime
    /// 60 and TimeLeft 45, (60 - 45) / 60 = 0.25 is fed to the curve.
    /// </summary>
    private float GetAmbushSpawnRate() {
        float currentTime = (HiveManager.Instance.LevelSharedData.AmbushTime - HiveManager.Instance.GameUI.AlertUI.TimeLeft) / HiveManager.Instance.LevelSharedData.AmbushTime;
        return ambushSpawnRate.Evaluate(currentTime);
    }

    /// <summary>
    /// Rolls 0 to aBaseProbablity, scales the roll by the depth multiplier and clamps it to 0 to
    /// 100. Up to 25 gives None only when aIgnoreNone is false, below 90 gives Regular and the rest
    /// give Elite. With the default 70 and a multiplier of 1 the roll never reaches Elite, while a
    /// roll of 65 at multiplier 1.5 becomes 97.5 and gives Elite.
    /// </summary>
    public ENEMY_RANK GetEnemyRank(float aBaseProbablity = 70f, bool aIgnoreNone = true) {
        float enemyRankChance = NetRandom.Range(0f, aBaseProbablity);
        enemyRankChance = Mathf.Clamp(enemyRankChance * HiveManager.Instance.LevelSharedData.DepthProbabilityMultiplier(), 0f, 100f);
        if(enemyRankChance <= 25f && !aIgnoreNone) {
            return ENEMY_RANK.None;
        } else if(enemyRankChance < 90f) {
            return ENEMY_RANK.Regular;
        } else {
            return ENEMY_RANK.Elite;
        }
    }

    /// <summary>
    /// Resets the stalker flag first so the later TurnOffBugSpawning leaves spawning off, then
    /// stops rush effects, pauses waves, removes all AI and clears spawner lists.
    /// </summary>
    public void LevelTransitionCleanup() {
        shouldStalkerExist = false;
        StopRush();
        PauseWave(true);
        ClearAI();
        ClearBugSpawners();
        TurnOffBugSpawning();
    }

    /// <summary>
    /// Iterates backwards because RemovePathLeader removes each leader from allLeaders. Bosses are
    /// destroyed and the list cleared; the stalker reference then compares equal to null through
    /// Unity's operator.
    /// </summary>
    public void ClearAI(bool aOnlyAggressiveBugs = false) {
        for(int i = allLeaders.Count - 1; i >= 0; i--) {
            if(aOnlyAggressiveBugs && !allLeaders[i].IsAggressive) continue;
            RemovePathLeader(allLeaders[i]);
        }
        
        for (int b = 0; b < allBosses.Count; b++)
        {
            if (allBosses[b] != null)
            {
                Destroy(allBosses[b]);
            }
        }
        
        allBosses.Clear();
        
        if(stalker != null)
        {
            Destroy(stalker.gameObject);
        }
    }

    /// <summary>
    /// Calls Kill on the Health of each leader's bugs from last to first; the leaders themselves
    /// are left registered.
    /// </summary>
    public void KillAI() {
        if(allLeaders.Count > 0) {
            for(int i = allLeaders.Count - 1; i >= 0; i--) {
                LeaderSharedData leader = allLeaders[i];
                for(int j = leader.BugCount - 1; j >= 0; j--) {
                    leader.Bugs[j].GetComponent<Health>().Kill();
                }
            }
        }
    }

}
