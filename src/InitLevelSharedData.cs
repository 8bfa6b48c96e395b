using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// An object that stores variables that are shared amongst the scripts that get initialized
/// when a level starts.
/// </summary>
public class InitLevelSharedData : MonoBehaviour
{
   
    #region Variables

    #region Inpsector Variables

    [SerializeField]
    private LevelPalette tutorialPalette;
    [SerializeField]
    private bool loadTestFile;
    [SerializeField]
    private string testFilePath;
    [SerializeField]
    private string testModuleName;
    [SerializeField]
    private bool testHasDelphi;
    [SerializeField]
    private bool testHasQueen;
    [SerializeField]
    private LevelPalette testPalette;
    [SerializeField]
    private bool testWithGamepad;
    [SerializeField]
    private GameObject testModuleTextPrefab;
    [SerializeField, Header("Seeds / Dimensions")]
    private bool randomizeDimensions;
    [SerializeField]
    private bool useSeeds;
    [SerializeField]
    private int[] seeds;
    [SerializeField]
    private int borderDepth;
    [SerializeField, Header("Testing / Tutorial")]
    private string tutorialLevelPath = "StaticLevels/TestRooms/TestingRooms";
    [SerializeField]
    private bool spawnBosses = true;
    [SerializeField, Header("Palettes")]
    private LevelPalette[] levelPalettes;
    [SerializeField]
    private int hiveDepth = 3;
    [SerializeField, Header("Timers and Percentages")]
    private float initialResTimer = 4.0f;
    [SerializeField]
    private float resSecondsPerLvl = 1.0f;
    [SerializeField]
    private float darkLevelChance = 15f;
    [SerializeField, Tooltip("Percentage chance for a boss level to appear rather than an ambush hive.")]
    private float bossLevelChance = 70f;
    [SerializeField, Tooltip("Every time the player reaches a new level that is a multiple of this variable there is a chance they will enter a boss level. (3 will result in boss rooms on levels 3, 6, 9, ...)")]
    private int bossEveryLevel;
    [SerializeField]
    private int relicDoorsPerLevel = 2;
    [SerializeField, Tooltip("Length of the ambush event")]
    private int ambushTime;
    [SerializeField, Tooltip("Length the ambush warning will be displayed prior to starting the ambush")]
    private float ambushWarningTime;
    [SerializeField, Header("Prefabs")]
    private GameObject playerPrefab;
    [SerializeField]
    private GameObject backpackPrefab;
    [SerializeField]
    private GameUIController gameUI;
    [SerializeField]
    private AIManager aiManager;
    [SerializeField]
    private WeaponSupplier weaponSupplier;
    [SerializeField]
    private UtilitySupplier utilitySupplier;
    [SerializeField]
    private RelicSupplier relicSupplier;
    [SerializeField]
    private SkinSupplier skinSupplier;
    [SerializeField]
    private NameGenerator nameGenerator;

    #endregion

    #region Hidden Variables

    [ReadOnly]
    public LightingPalette.LightType mainLevelLightType = LightingPalette.LightType.None;
    [ReadOnly]
    public LevelPalette.PALETTE_TYPE mainLevelPalette = LevelPalette.PALETTE_TYPE.none;
    [ReadOnly]
    public LightingPalette.LightType currentLightType = LightingPalette.LightType.None;
    [HideInInspector]
    public TextAsset[] moduleLists;
    [HideInInspector]
    public TextAsset[] obstacleLists;
    [HideInInspector]
    public string[] obstacleListStrings;
    [HideInInspector]
    public TextAsset[] relicModuleLists;
    [HideInInspector]
    public string[] relicModuleStrings;
    [HideInInspector]
    public GameObject startPoint;
    [HideInInspector]
    public GameObject endPoint;
    [HideInInspector]
    public float widthOfTile;
    [HideInInspector]
    public int numOfTilesWide;
    [HideInInspector]
    public int numOfTilesHigh;
    [HideInInspector]
    public int numOfModulesWide;
    [HideInInspector]
    public int numOfModulesHigh;
    [HideInInspector]
    public GameObject thisLevel;

    private int numHorizontalModules;
    private int numVerticalModules;
    private int seedsUsed;

    #endregion

    #region Non-accessible Variables

    [SerializeField, ReadOnly]
    private int currentLevel;
    private int tutorialPhase = 0;
    private bool gameEnding = false;
    private bool isInDialogue = false;
    private bool playersPaused = false;
    private bool jetpacksEnabled = true;
    private GameObject enteredDoor;
    private TransitionRoomContainer transitionRoom;
    private LEVEL_TYPE currentLevelType = LEVEL_TYPE.Hive;
    private HashSet<LevelPalette> usedPalettes = new HashSet<LevelPalette>();
    private List<GameObject> allDestructibleTiles;
    private List<GameObject> allNodeTiles;
    private List<GameObject> allRelicRoomDoors;
    private List<GameObject> allBossSpawnerTiles;
    private List<GameObject> allCrawlerTiles;
    private List<GameObject> allStationaryEnemies;
    private List<GameObject> allExitDoors;
    private List<GameObject> allEntranceDoors;
    private List<DebrisSpawner> allDebrisSpawnerTiles;
    private List<LocationMarker> playerMarkers;
    private List<LocationMarker> cameraMarkers;
    private LevelPalette currentPalette;
    private StatsManager statsManager;
    private CinematicController cinematicController;
    private OutOfBounds outOfBounds;
    private bool useCurrentPalette = false;
    /// <summary>
    /// -1 means no relic room selection. OpenRelicRoom sets it and ClearRelicValues resets it.
    /// </summary>
    private int relicModuleIndex = -1;
    private int relicObstacleIndex = -1;
    private GameObject relicTreasure;
    private GameObject relicNPC;

    #endregion

    #region Level Sector Culling Variables

    [HideInInspector]
    public GameObject[] mainLevelSectors;
    [HideInInspector]
    public float[] mainLevelSectorPositionsX;
    [HideInInspector]
    public float[] mainLevelSectorPositionsY;
    [HideInInspector]
    public GameObject[] singleRoomSectors;
    [HideInInspector]
    public float[] singleRoomSectorPositionsX;
    [HideInInspector]
    public float[] singleRoomSectorPositionsY;

    #endregion

    #region Accessible Variables

    public AIManager AIManager
    {
        get { return aiManager; }
    }
    public GameObject BackpackPrefab
    {
        get { return backpackPrefab; }
    }
    public GameObject PlayerPrefab
    {
        get { return playerPrefab; }
    }
    public GameUIController GameUI
    {
        get { return gameUI; }
    }
    public RelicSupplier RelicSupplier
    {
        get { return relicSupplier; }
    }
    public NameGenerator NameGenerator
    {
        get { return nameGenerator; }
    }
    public SkinSupplier SkinSupplier
    {
        get { return skinSupplier; }
    }
    public StatsManager StatsManager
    {
        get { return statsManager; }
    }
    public CinematicController CinematicController
    {
        get { return cinematicController; }
    }
    public UtilitySupplier UtilitySupplier
    {
        get { return utilitySupplier; }
    }
    public WeaponSupplier WeaponSupplier
    {
        get { return weaponSupplier; }
    }
    public LevelPalette CurrentPalette
    {
        get { return currentPalette; }
        set { currentPalette = value; }
    }
    public OutOfBounds OutOfBounds
    {
        get { return outOfBounds; }
    }
    public bool UseCurrentPalette
    {
        get { return useCurrentPalette; }
        set { useCurrentPalette = value; }
    }
    public int CurrentLevel
    {
        get { return currentLevel; }
        set
        {
            // Each assignment adds one to the depth stat for the new value, even if the level
            // number did not change.
            currentLevel = value;
            // Increment depth stats for Steam
            SteamStats.Instance.IncrementStat(SteamStats.GetStatName(SteamStats.STAT_TYPE.depth, currentLevel.ToString(), false, 0), 1);
        }
    }
    public TransitionRoomContainer TransitionRoom
    {
        get { return transitionRoom; }
        set { transitionRoom = value; }
    }
    public List<LocationMarker> PlayerMarkers
    {
        get { return playerMarkers; }
        set
        {
            playerMarkers = value;
            // The list passed in is sorted in place, so the caller's own list is reordered by
            // LocationMarker's comparison.
            playerMarkers.Sort();
        }
    }
    public List<LocationMarker> CameraMarkers
    {
        get { return cameraMarkers; }
        set
        {
            cameraMarkers = value;
            // Sorted in place like PlayerMarkers, which reorders the caller's list.
            cameraMarkers.Sort();
        }
    }
    public bool IsInDialogue
    {
        get { return isInDialogue; }
    }
    public LEVEL_TYPE CurrentLevelType
    {
        get { return currentLevelType; }
        set { currentLevelType = value; }
    }
    public bool CurrentLevelHasBoss
    {
        // Queen levels count as boss levels too.
        get { return currentLevelType == LEVEL_TYPE.Boss || currentLevelType == LEVEL_TYPE.Queen; }
    }
    public bool CurrentLevelHasQueen
    {
        get { return currentLevelType == LEVEL_TYPE.Queen; }
    }
    public bool InRelicRoom
    {
        get { return currentLevelType == LEVEL_TYPE.Relic; }
    }
    public bool InTransitionRoom
    {
        get { return currentLevelType == LEVEL_TYPE.Transition; }
    }
    public bool InAmbushRoom
    {
        get { return currentLevelType == LEVEL_TYPE.Ambush; }
    }
    public int TutorialPhase
    {
        get { return tutorialPhase; }
        set { tutorialPhase = value; }
    }
    public int SeedsUsed
    {
        get { return seedsUsed; }
        set { seedsUsed = value; }
    }
    public string TutorialLevelPath
    {
        get { return tutorialLevelPath; }
    }
    public int NumHorizontalModules
    {
        get { return numHorizontalModules; }
        set { numHorizontalModules = value; }
    }
    public int NumVerticalModules
    {
        get { return numVerticalModules; }
        set { numVerticalModules = value; }
    }
    public bool GameEnding
    {
        get { return gameEnding; }
        set { gameEnding = value; }
    }
    public bool RandomizeDimensions
    {
        get { return randomizeDimensions; }
    }
    public bool UseSeeds
    {
        get { return useSeeds; }
    }
    public int[] Seeds
    {
        get { return seeds; }
    }
    public int BorderDepth
    {
        get { return borderDepth; }
    }
    public LevelPalette[] LevelPalettes
    {
        get { return levelPalettes; }
    }
    public int HiveDepth
    {
        get { return hiveDepth; }
        set { hiveDepth = value; }
    }
    public bool IsAtHiveDepth
    {
        // This is exact equality, so it is false beyond hiveDepth as well as before it.
        get { return currentLevel == hiveDepth; }
    }
    public float InitialResTimer
    {
        get { return initialResTimer; }
    }
    public float ResSecondsPerLevel
    {
        get { return resSecondsPerLvl; }
    }
    public bool SpawnBosses
    {
        get { return spawnBosses; }
    }
    public float DarkLevelChance
    {
        get { return darkLevelChance; }
        set { darkLevelChance = value; }
    }
    public float BossLevelChance
    {
        get { return bossLevelChance; }
        set { bossLevelChance = value; }
    }
    public int BossEveryLevel
    {
        get { return bossEveryLevel; }
    }
    public int RelicDoorsPerLevel
    {
        get { return relicDoorsPerLevel; }
    }
    public int AmbushTime
    {
        get { return ambushTime; }
    }
    public float AmbushWarningTime
    {
        get { return ambushWarningTime; }
    }
    public GameObject EnteredDoor
    {
        get { return enteredDoor; }
        set { enteredDoor = value; }
    }
    public List<GameObject> DestructibleTiles
    {
        get { return allDestructibleTiles; }
        set { allDestructibleTiles = value; }
    }
    public List<GameObject> NodeTiles
    {
        get { return allNodeTiles; }
        set { allNodeTiles = value; }
    }
    public List<GameObject> RelicRoomDoors
    {
        get { return allRelicRoomDoors; }
        set { allRelicRoomDoors = value; }
    }
    public List<GameObject> BossSpawnerTiles
    {
        get { return allBossSpawnerTiles; }
        set { allBossSpawnerTiles = value; }
    }
    public List<GameObject> CrawlerTiles
    {
        get { return allCrawlerTiles; }
        set { allCrawlerTiles = value; }
    }
    public List<DebrisSpawner> DebrisSpawnerTiles
    {
        get { return allDebrisSpawnerTiles; }
        set { allDebrisSpawnerTiles = value; }
    }
    public List<GameObject> StationaryEnemies
    {
        get { return allEntranceDoors; }
        set { allEntranceDoors = value; }
    }
    public List<GameObject> EntranceDoors
    {
        get { return allStationaryEnemies; }
        set { allStationaryEnemies = value; }
    }
    public List<GameObject> ExitDoors
    {
        get { return allExitDoors; }
        set { allExitDoors = value; }
    }
    public int RelicModuleIndex
    {
        get { return relicModuleIndex; }
    }
    public int RelicObstacleIndex
    {
        get { return relicObstacleIndex; }
    }
    public GameObject RelicTreasure
    {
        get { return relicTreasure; }
    }
    public GameObject RelicNPC
    {
        get { return relicNPC; }
    }
    public bool JetpacksEnabled
    {
        get { return jetpacksEnabled; }
        set { jetpacksEnabled = value; }
    }
    public bool PlayersPaused
    {
        get { return playersPaused; }
    }

    #region Testing Variables

    public GameObject TestModuleTextPrefab
    {
        get { return testModuleTextPrefab; }
    }
    public string TestFilePath
    {
        get { return testFilePath; }
    }
    public string TestModuleName
    {
        get { return testModuleName; }
    }
    public bool LoadTestFile
    {
        get { return loadTestFile; }
        set { loadTestFile = value; }
    }
    public bool TestWithGamepad
    {
        get { return testWithGamepad; }
    }
    public bool TestHasDelphi
    {
        get { return testHasDelphi; }
    }
    public bool TestHasQueen
    {
        get { return testHasQueen; }
    }

    #endregion

    #endregion
    #endregion


    #region Methods

    /// <summary>
    /// Initializes all of the variables in this class, as well as for select child objects.
    /// </summary>
    public void Initialize()
    {
        // Clearing the cached lists forces them to be reloaded from the palette on the next level
        // build.
        moduleLists = null;
        obstacleLists = null;
        relicModuleLists = null;
        statsManager = GetComponent<StatsManager>();
        outOfBounds = GetComponent<OutOfBounds>();
        cinematicController = GetComponent<CinematicController>();
        // The cinematic controller stays off until something enables it.
        cinematicController.enabled = false;
    }
    /// <summary>
    /// Initializes a selected palette (to allocate any needed memory).
    /// </summary>
    public void InitializePalettes()
    {
        foreach(LevelPalette palette in levelPalettes)
        {
            // Every palette in the array is initialized, not only the one in use.
            palette.Initialize();
        }
    }
    /// <summary>
    /// Returns the current level palette. A level palette is made up of the modules,
    /// obstacles, and debris sets that will be used in a level.
    /// </summary>
    public LevelPalette GetPaletteToUse()
    {
        // The tutorial path always uses tutorialPalette and never touches useCurrentPalette or
        // usedPalettes, so it does not affect palette rotation in a normal run.
        LevelPalette palette = null;
        // If we are in the tutorial, the set is all set
        if(Singleton<GameInfoManager>.Instance.GameType == GAME_TYPE.Tutorial)
        {
            palette = tutorialPalette;
            currentPalette = palette;
        }
        // If we need to make a new set
        else
        {
            // If we don't use the current palette, then it's the first time making a set this run
            if(!useCurrentPalette)
            {
                // Set before picking, so later calls in the same level reuse currentPalette until
                // someone resets UseCurrentPalette to false.
                useCurrentPalette = true;
                // Repeats the pick until it finds a palette not used yet this run. Once every
                // palette is in usedPalettes, the second condition ends the loop and any palette
                // may repeat.
                do
                {
                    palette = levelPalettes[NetRandom.Range(0, levelPalettes.Length)];
                } while (usedPalettes.Contains(palette) && usedPalettes.Count != levelPalettes.Length);
                // Make the module list null so it refreshes
                moduleLists = null;
                obstacleLists = null;
                obstacleListStrings = null;
                relicModuleLists = null;
                relicModuleStrings = null;
                // Set current palette
                currentPalette = palette;
                // Add to the used palette hash set
                usedPalettes.Add(palette);
            }
            // Otherwise, we want to reuse the last set
            else
            {
                palette = currentPalette;
            }
        }
        mainLevelPalette = palette.paletteType;
        // Return the saved palette object
        return palette;
    }
    /// <summary>
    /// Allows the players to try to move or not.
    /// </summary>
    /// <param name="aPause">Boolean of whether or not the players should be able to move.</param>
    public void PausePlayers(bool aPause, string aStateToTransitionTo = null, bool aUpdateEffects = true)
    {
        foreach(PlayerDescription playerDescription in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
        {
            playerDescription.PlayerSharedData.PausePlayer(aPause, aStateToTransitionTo, aUpdateEffects);
        }
        // Recorded only after every player has been told, and read back through PlayersPaused.
        playersPaused = aPause;
    }
    /// <summary>
    /// Engages the NPC by the given BasicInteractionNPC.
    /// </summary>
    public void EngageNPC(GameObject aNPC, PlayerDescription aPlayerDescription)
    {
        Singleton<GameInfoManager>.Instance.DialogueUI.EngagedPlayerDescription = aPlayerDescription;
        Singleton<GameInfoManager>.Instance.DialogueUI.targetNPC = aNPC.GetComponent<NPC>();
        HiveManager.Instance.LevelStateMachine.ReceiveMessage("OpenDialogue");
    }
    /// <summary>
    /// Stop player controls and initialize the dialogue. 
    /// </summary>
    public void StartDialogueForAllPlayers(bool aShouldKneel)
    {
        // Guards against re-entry, so a second call during dialogue does not pause or change
        // players again.
        if(!isInDialogue)
        {
            // The pause happens before isInDialogue is set, and players pass through the
            // "Dialogue" state.
            PausePlayers(true, "Dialogue");
            isInDialogue = true;

            foreach (PlayerDescription playerDescription in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
            {
                if (draterex.Status.isOnline && Singleton<GameInfoManager>.Instance.DialogueUI.EngagedPlayerDescription.playerNumber != playerDescription.playerNumber)
                    continue;

                if(!playerDescription.PlayerSharedData.Health.isDead)
                {
                    if (aShouldKneel)
                    {
                        playerDescription.PlayerSharedData.PhysSharedData.isKneeling = true;
                    }
                    playerDescription.CanInput = false;
                    // A player who is airborne but not yet falling is sent to Fall, so they come
                    // down during dialogue instead of hanging in place.
                    if (playerDescription.PlayerSharedData.PhysSharedData.IsInAir && !playerDescription.PlayerSharedData.PhysSharedData.IsFalling)
                    {
                        playerDescription.PlayerSharedData.StateMachine.ReceiveMessage("Fall");
                    }
                    // Effects and muzzle flashes of the current weapon are cleared so they do not
                    // keep showing while input is off.
                    playerDescription.PlayerSharedData.WeaponManager.CurrentWeapon.ClearEffects();
                    playerDescription.PlayerSharedData.WeaponManager.CurrentWeapon.DeactivateMuzzleFlashes();
                }
            }
        }
    }
    /// <summary>
    /// End the dialogue and allow the player to start moving again.
    /// </summary>
    public void EndDialogueForAllPlayers()
    {
        // Cleared first, so a new dialogue can start even while controls are being restored below.
        isInDialogue = false;

        if (draterex.Status.isOnline)
        {
            PlayerDescription attachedPlayerDescription = Singleton<GameInfoManager>.Instance.DialogueUI.EngagedPlayerDescription;
            attachedPlayerDescription.PlayerSharedData.UtilityManager.CurrentUtility.OnDialogueEnd();
            attachedPlayerDescription.PlayerSharedData.StateMachine.ReceiveMessage("EndDialogue");
            attachedPlayerDescription.SetActiveControllerMap("Default");
        }
        else
        {
            foreach (PlayerDescription playerDescription in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
            {
                playerDescription.PlayerSharedData.UtilityManager.CurrentUtility.OnDialogueEnd();
                playerDescription.PlayerSharedData.StateMachine.ReceiveMessage("EndDialogue");
                playerDescription.SetActiveControllerMap("Default");
            }
        }
    }
    /// <summary>
    /// A boolean is used to tell to the portal system to ignore any collisions with objects that are in
    /// transition. This is used to make sure players don't collide with objects made in other rooms
    /// such as dropped weapons and switches, preventing them from going in the room with an unwanted object.
    /// </summary>
    public void MarkPlayersForTransition(bool aIsInTransition)
    {
        foreach (PlayerDescription playerDescription in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
        {
            playerDescription.PlayerSharedData.IsInTransition = aIsInTransition;
        }
    }
    /// <summary>
    /// Marks all players to teleport to backpack.
    /// </summary>
    /// <param name="aMark">Whether or not to mark for teleport.</param>
    public void MarkPlayersForTeleportation(PlayerDescription aMarkingPlayerDescription, bool aMark, float aTime = 0f)
    {
        // Nothing happens unless the game is online.
        if (draterex.Status.isOnline)
        {
            // If this player is me - mark all others
            if (draterex.Slot.isLocal(aMarkingPlayerDescription.playerNumber))
            {
                foreach (PlayerDescription playerDescription in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
                {
                    if (aMarkingPlayerDescription == playerDescription)
                        continue;
                    playerDescription.PlayerSharedData.ReturnToBackpack.MarkedToTeleport = aMark;
                    // The float time is converted to Fixed32 to match the networked teleport
                    // timer.
                    playerDescription.PlayerSharedData.ReturnToBackpack.MarkedTime = (Fixed32)aTime;
                }
            }
            // If this player is online - mark self
            else
            {
                aMarkingPlayerDescription.PlayerSharedData.ReturnToBackpack.MarkedToTeleport = aMark;
                aMarkingPlayerDescription.PlayerSharedData.ReturnToBackpack.MarkedTime = (Fixed32)aTime;
            }
            // Enable the particles for all players
            foreach (PlayerDescription playerDescription in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
            {
                if (aMarkingPlayerDescription == playerDescription)
                    continue;
                playerDescription.PlayerSharedData.ReturnToBackpack.EnableParticles(aMark);
            }
        }
    }
    /// <summary>
    /// Makes all of the player in the game invincible.
    /// </summary>
    public void MakePlayersInvincible(bool aIsInvincible)
    {
        foreach (PlayerDescription playerDescription in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
        {
            playerDescription.PlayerSharedData.Health.isInvincible = aIsInvincible;
        }
    }
    /// <summary>
    /// Allows the players to actually provide input when they are allowed to move.
    /// </summary>
    public void EnablePlayerInput(bool aEnable)
    {
        // Runs as a coroutine because enabling waits a frame.
        StartCoroutine(FinishEnablingPlayerInput(aEnable));
    }

    /// <summary>
    /// Wait one frame so states can recover from changes, then enable input using that state.
    /// </summary>
    private IEnumerator FinishEnablingPlayerInput(bool aEnable)
    {
        if(aEnable)
        {
            // Enabling waits one frame so player states can settle first. Disabling happens in the
            // same frame.
            yield return NetWaitFor.Frames(1);
        }

        for (int i = 0; i < Singleton<GameInfoManager>.Instance.PlayerDescriptionCount; ++i)
        {
            PlayerDescription pd = Singleton<GameInfoManager>.Instance.GetPlayerDescription(i);

            // When disabling, only players whose own state is paused lose input. Unpaused players
            // keep control.
            if (!aEnable && !pd.PlayerSharedData.IsPaused)
                continue;

            pd.CanInput = aEnable;
            pd.CanInputChat = aEnable;
        }
    }
    /// <summary>
    /// Method for allowing players to be sent back to back pack at end of level.
    /// Resets activated modifications, removes DOTs, and pauses player.
    /// </summary>
    /// <param name="aPausePlayers">Pause players upon receiving message.</param>
    public void ReadyPlayersForTransition(bool aPausePlayers)
    {
        // Loop through all of the players in the game
        for (int i = 0; i < Singleton<GameInfoManager>.Instance.PlayerDescriptionCount; ++i)
        {
            PlayerDescription playerDescription = Singleton<GameInfoManager>.Instance.GetPlayerDescription(i);
            // Clear Effects
            playerDescription.PlayerSharedData.WeaponManager.CurrentWeapon.ClearEffects();
            playerDescription.PlayerSharedData.UtilityManager.CurrentUtility.Reset();
            playerDescription.PlayerSharedData.ModificationCheck.ClearModifications();
            playerDescription.PlayerSharedData.Health.RemoveAllDOTs();

            // Pause all players.
            if (aPausePlayers)
            {
                playerDescription.PlayerSharedData.StateMachine.ReceiveMessage("PausePlayer");
            }
        }
    }
    /// <summary>
    /// Returns whether all of the players are dead or not.
    /// </summary>
    /// <returns>A booleans that tells whether all players are dead or not.</returns>
    public bool AreAllPlayersDead()
    {
        // Returns true when the player collection is empty.
        foreach(PlayerDescription playerDesc in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
        {
            if(!playerDesc.PlayerSharedData.Health.isDead)
            {
                return false;
            }
        }
        
        return true;
    }
    /// <summary>
    /// Allows the players to respawn when they die or not.
    /// </summary>
    /// <param name="aStatus">Boolean of whether or not the players can respawn.</param>
    public void EnablePlayerSpawning(bool aStatus = true, bool aClearBeamIns = false)
    {
        for (int i = 0; i < Singleton<GameInfoManager>.Instance.PlayerDescriptionCount; ++i)
        {
            PlayerDeathState playerDeathState = Singleton<GameInfoManager>.Instance.GetPlayerDescription(i).Player.GetComponent<PlayerDeathState>();
            playerDeathState.EnableSpawning(aStatus, aClearBeamIns);
        }
    }
    /// <summary>
    /// Moves the player to their defined location marker.
    /// </summary>
    /// <param name="aPlayerDescription">PlayerDescription to move.</param>
    public void MovePlayerToMarker(PlayerDescription aPlayerDescription)
    {
        LocationMarker marker = null;
        // Check either transition room or standard room
        if (HiveManager.Instance.LevelSharedData.InTransitionRoom)
        {
            // Transition rooms keep their own marker list. A player with no marker matching their
            // playerNumber leaves marker null.
            marker = transitionRoom.PlayerMarkers.Find((LocationMarker m) =>
                {
                    return m.Identifier == aPlayerDescription.playerNumber;
                }
            );
        }
        else
        {
            marker = playerMarkers.Find((LocationMarker m) =>
                {
                    return m.Identifier == aPlayerDescription.playerNumber;
                }
            );
        }
        
        Vector3 position = marker.transform.position;
        // Flattened to z = 0 so the player lands on the gameplay plane whatever the marker's
        // depth.
        position.z = 0;

        aPlayerDescription.Player.transform.position = position;
    }
    /// <summary>
    /// Makes the backpack invincible.
    /// </summary>
    public void MakeBackpackInvincible(bool aIsInvincible)
    {
        if (HiveManager.Instance.Backpack != null)
        {
            // Invincibility can always be turned on. It is only removed while nobody holds the
            // backpack, so a carried backpack stays protected.
            if (aIsInvincible || !HiveManager.Instance.Backpack.IsHeld)
            {
                HiveManager.Instance.Backpack.health.isInvincible = aIsInvincible;
            }
        }
    }
    /// <summary>
    /// Enables whether the backpack can be thrown or not.
    /// </summary>
    public void EnableBackpackThrow(bool aEnable)
    {
        foreach (PlayerDescription playerDesc in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
        {
            playerDesc.Player.GetComponent<PlayerBackpack>().canThrowBackpack = aEnable;
        }
    }
    /// <summary>
    /// Enables player jetpacks.
    /// </summary>
    public void EnablePlayerJetpacks(bool aEnable)
    {
        // Only the flag is stored. Players read it through JetpacksEnabled.
        jetpacksEnabled = aEnable;
    }
    /// <summary>
    /// Allows the players to shoot a weapon or not.
    /// </summary>
    public void EnablePlayerShooting(bool aEnable)
    {
        foreach (PlayerDescription playerDesc in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
        {
            playerDesc.PlayerSharedData.WeaponManager.allowShooting = aEnable;
        }
    }
    /// <summary>
    /// Gives players infinte bombs for final boss battle.
    /// </summary>
    public void EnablePlayerBombs(bool aEnable)
    {
        foreach (PlayerDescription playerDesc in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
        {
            if(aEnable)
            {
                // Enabling fills ammo. Disabling resets the weapon manager rather than just
                // removing ammo.
                playerDesc.PlayerSharedData.WeaponManager.FillAmmo();
            }
            else
            {
                playerDesc.PlayerSharedData.WeaponManager.Reset();
            }
        }
    }
    /// <summary>
    /// Puts the backpack in the tutorials hive cracker spot.
    /// </summary>
    public void TutorialPositionBackpack()
    {
        if (HiveManager.Instance.Backpack != null)
        {
            EnableBackpackThrow(false);
            foreach(PlayerDescription pd in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
            {
                PlayerBackpack playerBack = pd.Player.GetComponent<PlayerBackpack>();
                if(playerBack.HasBackpack)
                {
                    playerBack.DropBackpack(Vector3.zero, true, false);
                    // Only the first player found holding the backpack drops it, since at most one
                    // can hold it.
                    break;
                }
            }
            // Fixed world spot in the tutorial level where the backpack is placed after the drop.
            HiveManager.Instance.Backpack.transform.position = new Vector3(14.0f, -7.3f, 0f);
        }
    }
    /// <summary>
    /// Marks in the tutorial that the backpack has been gathered.
    /// </summary>
    public void TutorialBackpackGathered()
    {
        EnableBackpackThrow(true);
    }
    /// <summary>
    /// Moves the camera to the given position.
    /// </summary>
    /// <param name="aCamera">Camera to move.</param>
    /// <param name="aPosition">New position for the camera.</param>
    public void MoveCamera(Camera aCamera, Vector3 aPosition, bool aIncludeOffset = true)
    {
        // Stop camera shake to make sure camera is not offset
        aCamera.GetComponent<Shake>().StopShake();
        if (aIncludeOffset)
        {
            // The Vector2 cast discards aPosition's z before the offset is added, so z comes only
            // from the offset side of the sum.
            aCamera.transform.position = (Vector2)aPosition + Singleton<GameInfoManager>.Instance.MainCameraSharedData.Offset;
        }
        else
        {
            aCamera.transform.position = (Vector2)aPosition;
        }
    }
    /// <summary>
    /// Returns a float that represents the percent probability for a level something to occur based on the current level's depth
    /// (i.e. max percent for the last level, 50% for the middle level, etc.)
    /// </summary>
    public float DepthProbability()
    {
        // Depth as a percentage of hiveDepth. For example, level 1 of 3 gives 33.3 and level 3 of
        // 3 gives 100. hiveDepth must not be 0, because the float division would then give
        // Infinity or NaN.
        return (((float)currentLevel / (float)hiveDepth) * 100f);
    }
    /// <summary>
    /// Returns a float that represents the percent probability for a level something to occur based on the current level's depth
    /// (i.e. 0% for the first level, 50% for the middle level, etc.)
    /// </summary>
    public float DepthProbabilityInverse()
    {
        // Complement of DepthProbability. Level 1 of 3 gives 66.7 and level 3 of 3 gives 0. Unlike
        // the other depth methods, the first operand is not cast, but the float divisor still
        // makes this float division.
        return ((1.0f - (currentLevel / (float)hiveDepth)) * 100f);
    }
    /// <summary>
    /// Returns a float multiplier that represents increasing difficulty based on the current level's depth (i.e. 1 for the first level, 1.5 for the
    /// middle level, 2 for the last level if the difficulty divisor is 1)
    /// </summary>
    public float DepthProbabilityMultiplier()
    {
        // The depth ratio is scaled down by the AI divisor and added to 1. For example, level 3 of
        // 3 with a divisor of 2 gives 1 + 1/2 = 1.5. DepthDifficultyDivisor must be nonzero.
        return 1.0f + (((float)currentLevel / (float)hiveDepth) / aiManager.DepthDifficultyDivisor);
    }
    /// <summary>
    /// Returns a float multiplier that represents increasing difficulty based on the current level's depth (i.e. 0 for the last level, 0.5 for the
    /// middle level, 1 for the first level)
    /// </summary>
    public float DepthProbabilityInverseMultiplier()
    {
        // One minus the depth ratio. Level 2 of 4 gives 0.5. If currentLevel goes past hiveDepth,
        // the result is negative.
        return (1.0f - ((float)currentLevel / (float)hiveDepth));
    }
    /// <summary>
    /// Enters the generator's current relic room.
    /// </summary>
    public void OpenRelicRoom(RelicRoomDoor aDoor)
    {
        // The door's relic choices are copied here so they survive after the door's level is
        // replaced by the relic room.
        relicModuleIndex = aDoor.RelicModuleIndex;
        relicObstacleIndex = aDoor.RelicObstacleIndex;
        relicTreasure = aDoor.RelicTreasure;
        relicNPC = aDoor.RelicNPC;
        // The door is locked and remembered before the relic room is built, so the return trip can
        // find it.
        aDoor.Lock(true);
        enteredDoor = aDoor.gameObject;
        HiveManager.Instance.LevelStateMachine.ReceiveMessage("BuildRelicRoom");
    }
    /// <summary>
    /// Clears relic module / obstacle indexes, relic treasure and relic NPC.
    /// </summary>
    public void ClearRelicValues()
    {
        // -1 marks that no relic module or obstacle is chosen. It is also the initial value.
        relicModuleIndex = -1;
        relicObstacleIndex = -1;
        relicTreasure = null;
        relicNPC = null;
    }
    /// <summary>
    /// Processes the end mission ending. Called from the boss.
    /// </summary>
    public void MissionCompleteBeamOut()
    {
        StartCoroutine(ProcessBeamOut(true));
    }
    /// <summary>
    /// Processes the beam out event. Called from the boss.
    /// </summary>
    public void BeamPlayersOut(bool aHiveCompletion)
    {
        StartCoroutine(ProcessBeamOut(aHiveCompletion));
    }
    /// <summary>
    /// Beams out the living players and the free backpack, then completes the level if the hive was completed.
    /// </summary>
    private IEnumerator ProcessBeamOut(bool aHiveCompletion)
    {
        // Spawning is switched off and pending beam-ins are cleared first, so dead players cannot
        // reappear while the others leave.
        EnablePlayerSpawning(false, true);

        foreach (PlayerDescription playerDescription in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
        {
            // Only living players beam out. Dead ones stay as they are.
            if (!playerDescription.PlayerSharedData.Health.isDead)
            {
                playerDescription.PlayerSharedData.StateMachine.ReceiveMessage("BeamOut");
                // Disable return to backpack
                playerDescription.PlayerSharedData.ReturnToBackpack.enabled = false;
            }
        }
        // Beam out the backpack if it is neither held nor dying
        BackpackController backpack = HiveManager.Instance.Backpack;
        if (backpack != null)
        {
            // A held backpack is left alone here, as is one already in its death state.
            if (!backpack.IsHeld && !backpack.IsInDeath)
            {
                backpack.StateMachine.ReceiveMessage("BeamOut");
                backpack.enabled = false;
            }
        }
        // With aHiveCompletion false, players and backpack still beam out, but the level is never
        // completed here.
        if (aHiveCompletion)
        {
            // The one-second wait lets the beam-out play before the level completes.
            yield return NetWaitFor.Seconds(this, 1.0f);

            // In a networked game, completion is sent as a message instead of calling
            // CompleteLevel directly.
            if (NetPlayer.UseNet)
            {
                NetMsg.SendAsyncCompleteLevel();
            }
            else
            {
                CompleteLevel();
            }
        }
    }
    /// <summary>
    /// Marks the game as won and tells the level state machine that the hive is completed.
    /// </summary>
    public void CompleteLevel()
    {
        // The won flag is set before the state machine hears HiveCompleted, so anything reacting
        // to that message sees the win.
        statsManager.won = true;
        HiveManager.Instance.LevelStateMachine.ReceiveMessage("HiveCompleted");
    }
    /// <summary>
    /// Turns on sector culling for a hive.
    /// </summary>
    public void EnableSectorCulling()
    {
    }
    /// <summary>
    /// Turns on sector culling for a single room.
    /// </summary>
    public void EnableSingleRoomSectorCulling()
    {
    }
    /// <summary>
    /// Calculates the position of all sector prefabs in the level.
    /// </summary>
    private void CalculateSectorCullingInitialData()
    {
    }
    /// <summary>
    /// Based off of the player's position culls unnecessary sectors in range of the camera frame.
    /// </summary>
    public void HandleSectorCulling()
    {
    }
    /// <summary>
    /// Disable the sector culling manager.
    /// </summary>
    public void DisableSectorCulling()
    {
    }

    #region Sub-Classes

    /// <summary>
    /// Snapshot of a generated transition room's level object, doors and markers, used while
    /// players pass between levels.
    /// </summary>
    public class TransitionRoomContainer
    {
        #region Variables

        private GameObject container;
        private List<GameObject> entrancesDoors;
        private List<GameObject> exitDoors;

        private List<LocationMarker> playerMarkers;
        private List<LocationMarker> cameraMarkers;

        #endregion

        #region Methods

        /// <summary>
        /// Captured at construction, so it keeps pointing at this generator's objects even after
        /// the generator builds another level.
        /// </summary>
        public TransitionRoomContainer(LevelGenerator aGenerator)
        {
            // Stores references to the generator's lists, not copies, so later changes to those
            // lists show up here.
            container = aGenerator.thisLevel;

            playerMarkers = aGenerator.PlayerMarkers;
            cameraMarkers = aGenerator.CameraMarkers;

            entrancesDoors = aGenerator.EntranceDoors;
            exitDoors = aGenerator.ExitDoors;
        }

        #endregion

        #region Accessible Variables

        public GameObject Container
        {
            get { return container; }
        }
        public List<GameObject> EntranceDoors
        {
            get { return entrancesDoors; }
        }
        public List<GameObject> ExitDoors
        {
            get { return exitDoors; }
        }
        public List<LocationMarker> PlayerMarkers
        {
            get { return playerMarkers; }
        }
        public List<LocationMarker> CameraMarkers
        {
            get { return cameraMarkers; }
        }

        #endregion

    }
    
    #endregion
    #endregion
}
