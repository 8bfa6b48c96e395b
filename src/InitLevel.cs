/*
 * Runs as a state that builds a hive level each time it is enabled, then reports "Finished" to its
 * parent state machine. DoEnable updates level counters and starts BeginLevelInitialization, which
 * sets up UI, backpack, players and AI while a second coroutine generates the seeded level and the
 * transition room. DelayedStart polls that coroutine's handle and, once it is cleared, moves the
 * camera, waits for the hives and calls StartHive. Most state is shared through
 * InitLevelSharedData and the HiveManager and GameInfoManager singletons. Within CreateLevel, the
 * order of NetRandom draws decides which level a given seed produces.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A State whose Initialize runs once to gather components, and whose DoEnable runs each time a new
/// level must be built.
/// </summary>
public class InitLevel : State
{
    // This is necessary to set in the MaterialPropertyBlock because the material has a slightly different displayed name vs. the shader inside.
    private const string aboveAmbientColour = "_AboveAmbientColour";
    private const string belowAmbientColour = "_BelowAmbientColour";

    /// <summary>
    /// Resources path of the transition room text asset, used both as CreateTransitionRoom's
    /// default and by InitialLevelGeneration.
    /// </summary>
    private const string defaultTransitionDirectory = "StaticLevels/TransitionRooms/AllTransitionRooms";

    /// <summary>
    /// Holds the level state that every step here reads and writes: dimensions, generated tiles,
    /// doors, palettes, seeds and UI references.
    /// </summary>
    protected InitLevelSharedData sharedData;
    /// <summary>
    /// Used only in the tutorial path, where it loads the tutorial room and supplies its tiles and
    /// doors.
    /// </summary>
    private RebuildLevel rebuildLevel;

    /// <summary>
    /// Looked up once, on the first level initialization, and kept for later levels.
    /// </summary>
    private DialogueUI initDialogueUI;

    /// <summary>
    /// Loaded lazily by SetLevelLighting from the Resources root and then reused, so the load
    /// happens at most once per instance.
    /// </summary>
    private Object[] lightingMaterials;

    /// <summary>
    /// Exposes the cached material list; it stays null until SetLevelLighting gets past its palette
    /// lookup for the first time.
    /// </summary>
    public Object[] LightingMaterials
    {
        get { return lightingMaterials; }
    }

    // When initializing a state, you can set up message transitions as follows:
    public override List<string> SetupTransitionKeys()
    {
        // The only transition key is "Finished", which StartHive sends through parentStateMachine
        // once the hive is ready.
        List<string> transitions = new List<string>();
        transitions.Add("Finished");

        return transitions;
    }

    public override void Initialize()
    {
        base.Initialize();

        // sharedData is initialized here before anything else reads it; all later steps in
        // DoEnable and the coroutines depend on it.
        sharedData = GetComponent<InitLevelSharedData>();
        sharedData.Initialize();

        Singleton<GameInfoManager>.Instance.Initialize();

        rebuildLevel = GetComponent<RebuildLevel>();

        // The HiveThreat component comes from the AIManager object and is started in DoDisable,
        // once this state is left.
        HiveManager.Instance.HiveThreat = sharedData.AIManager.GetComponent<HiveThreat>();
    }

    public override void DoEnable()
    {
        // A HiveDepth of -1 is skipped, so the depth already held in sharedData is kept; any other
        // value overwrites it.
        if (HiveManager.Instance.HiveDepth != -1)
        {
            sharedData.HiveDepth = HiveManager.Instance.HiveDepth;
        }

        //clears a bunch of lookup tables that are holdovers from being split-screen
        sharedData.InitializePalettes();

        // Increments once per enable; if the counter starts at 0, the first level becomes 1, which
        // RandomizeLevelLighting treats as a first level and lights normally.
        sharedData.CurrentLevel = sharedData.CurrentLevel + 1;
        // Resets the timer on every level; CreateLevel then adds ResSecondsPerLevel once through
        // IncreaseRespawnTimers, so with 5 and 2 the timer becomes 7.
        HiveManager.Instance.RespawnTimer = sharedData.InitialResTimer;

        // The rest of the setup is a coroutine because it waits for frame ends and for level
        // generation.
        StartCoroutine(BeginLevelInitialization());
    }

    /// <summary>
    /// Runs the player-facing setup in parallel with InitialLevelGeneration, then picks the
    /// tutorial or normal start and hands off to DelayedStart, which waits for generation to
    /// finish.
    /// </summary>
    private IEnumerator BeginLevelInitialization()
    {
        // Set up the camera to draw the UI as an overlay and to have it's camera assigned to the Canvas.
        CameraUtilities.AttachCameraToCanvas(sharedData.GameUI.GetComponent<Canvas>());

        //Initialize things that don't require the level components to be generated yet
        HiveManager.Instance.Initialize(this, InitializeBackpack());

        //Start generating the level
        levelGenerationCoroutine = StartCoroutine(InitialLevelGeneration());

        //Set up the UI
        sharedData.NameGenerator.InitializeNamesList();
        // The GameUI must be set up before the hive threat UI is taken from it and before players
        // index into its playerUIComponents.
        sharedData.GameUI.Setup();
        HiveManager.Instance.HiveThreat.hiveThreatUI = sharedData.GameUI.hiveThreatUI;

        CheckInputController();

        sharedData.StatsManager.Initialize();
        // The evaluation UI is built here so that InitializePlayerUI can register each player with
        // it during InitializePlayers.
        sharedData.GameUI.evaluationUI.Initialize(GetComponent<EndOfMission>());

        //Move the players to the starting point and assign them supplies
        InitializePlayers();

        // The AIManager is initialized here, while SetupAI inside CreateLevel later gives it the
        // path environment and runs its Setup.
        sharedData.AIManager.Initialize();

        // Waits one frame end before building the UI.
        yield return new WaitForEndOfFrame();

        //Create the UI and load sprites / descriptions
        InitializeUI();

        // The dialogue UI lookup runs only when the cached field is still null.
        if (initDialogueUI == null)
            initDialogueUI = Singleton<GameInfoManager>.Instance.DialogueUI.GetComponent<DialogueUI>();

        LootManager lootManager = GetComponent<LootManager>();
        lootManager.Initialize();

        // The tutorial replaces the randomly generated level with the fixed tutorial room, so the
        // generated level object and transition room are destroyed first.
        if (Singleton<GameInfoManager>.Instance.GameType == GAME_TYPE.Tutorial)
        {
            // Destroy all the level stuff we just generated, get rid of the AI scripts, start up the tutorial level, and delay the start.
            Destroy(sharedData.thisLevel);
            Destroy(sharedData.TransitionRoom.Container);
            // ClearAI is called with false before the tutorial room is loaded.
            sharedData.AIManager.ClearAI(false);

            CreateTutorialLevel();

            // startPoint now comes from the tutorial generator, set inside CreateTutorialLevel.
            MovePlayers(sharedData.startPoint.transform.position, true, true);
            sharedData.PausePlayers(false, "TellToFall", true);

            // Every spawner in the tutorial is set to produce Soldier enemies.
            foreach (BugSpawner bugSpawner in HiveManager.Instance.AIManager.AllBugSpawners)
            {
                bugSpawner.EnemyType = ENEMY_TYPE.Soldier;
            }

            Singleton<GameInfoManager>.Instance.HostDescription.PlayerSharedData.PlayerDescription.Profile.UnlockCodexEntry("Col. Keller");
        }
        else
        {
            // Achievements and stats are updated only for non-tutorial missions, before the
            // players are locked in the pod.
            AchievementCheck();

            // Move the players into the pod.
            HiveManager.Instance.LockPlayersInPod();
        }

        //the fight scene waits for things to load before transitioning
        StartCoroutine(DelayedStart());
    }

    /// <summary>
    /// Non-null while InitialLevelGeneration is running; the coroutine clears it as its last step,
    /// and DelayedStart polls it to know when the level exists.
    /// </summary>
    private Coroutine levelGenerationCoroutine;
    /// <summary>
    /// Builds the level first and the transition room second; GenerateTransitionRoom indexes
    /// sharedData.obstacleLists, which CreateLevel fills through BuildAssetArrays when they are
    /// empty.
    /// </summary>
    private IEnumerator InitialLevelGeneration()
    {
        //this is for the level and transition room - not the hive itself
        yield return new WaitForEndOfFrame();

        // Only a challenge that requires a seed uses its fixed seed, so every run of that
        // challenge gets the same level; all other cases reuse the current NetRandom.seed.
        if (Singleton<GameInfoManager>.Instance.GameType == GAME_TYPE.Challenge)
        {
            if (Singleton<GameInfoManager>.Instance.CurrentChallenge.RequiresSeed)
            {
                CreateLevelWithSeed(Singleton<GameInfoManager>.Instance.CurrentChallenge.Seed);
            }
            else
            {
                CreateLevelWithSeed(NetRandom.seed);
            }
        }
        else
        {
            CreateLevelWithSeed(NetRandom.seed);
        }

        // Runs after CreateLevel, so the obstacle lists it draws from are already loaded.
        CreateTransitionRoom(defaultTransitionDirectory);
        // Yields one more frame before clearing the handle that DelayedStart watches.
        yield return null;

        levelGenerationCoroutine = null;
    }

    private IEnumerator DelayedStart()
    {
        // The do-while waits at least one frame even if generation has already finished.
        do
        {
            yield return null;
            //wait for level generation to finish - can't start the hive without a valid hive environment
        }
        while (levelGenerationCoroutine != null);

        // The camera is switched and bounded only after generation, because startPoint and the
        // level geometry come from CreateLevel or CreateTutorialLevel.
        HiveManager.Instance.SwitchToGameplayCamera();
        Singleton<GameInfoManager>.Instance.MainCameraSharedData.InitializeCameraBounds(0.0f);
        sharedData.MoveCamera(Singleton<GameInfoManager>.Instance.MainCamera, sharedData.startPoint.transform.position, true);

        // Signals over the network that this client's level is ready; the loop after it then waits
        // until HiveManager reports that all hives are initialized.
        NetMsg.SendLevelInitialized();

        while (!HiveManager.Instance.AreHivesInitialized()) yield return null;

        // If the "Hive" scene container asks for a completion event, StartHive is passed as a
        // callback and runs later, while the lines after this branch continue at once; otherwise
        // StartHive runs right away.
        SceneContainer scene = Singleton<GameInfoManager>.Instance.FindSceneContainer("Hive");
        if (scene != null && scene.RequiresCompletionEvent)
        {
            Singleton<GameInfoManager>.Instance.TriggerCompleteEvent(null, this.StartHive);
        }
        else
        {
            StartHive();
        }

        // Out-of-bounds checking starts only now, after the camera and players have been placed.
        sharedData.OutOfBounds.StartCheck(true);

        HiveManager.Instance.HideEnterDoor();

        // Developer particles are activated only in online sessions.
        if (draterex.Status.isOnline)
        {
            Singleton<GameInfoManager>.Instance.ActivateDeveloperParticles();
        }

        //Play the hive background music
        AudioController.PauseMusic();
        // Music starts 3 seconds later; by then PlayHiveMusic reads CurrentLevelType, which
        // StartHive sets.
        StartCoroutine(PlayHiveMusic(3.0f));
    }

    /// <summary>
    /// Marks the level as a hive, turns on bug spawning, and sends the "Finished" message
    /// registered in SetupTransitionKeys; the pod crash is shown for every game type except the
    /// tutorial.
    /// </summary>
    private void StartHive()
    {
        sharedData.CurrentLevelType = LEVEL_TYPE.Hive;

        HiveManager.Instance.LevelSharedData.AIManager.TurnOnBugSpawning();

        parentStateMachine.ReceiveMessage("Finished");

        if (Singleton<GameInfoManager>.Instance.GameType != GAME_TYPE.Tutorial)
        {
            HiveManager.Instance.ShowPodCrash();
        }
    }

    private void CheckInputController()
    {
    }

    /// <summary>
    /// Returns a new, initialized backpack controller when HiveManager has the backpack enabled,
    /// and null otherwise; the result goes straight into HiveManager.Initialize.
    /// </summary>
    private BackpackController InitializeBackpack()
    {
        if (HiveManager.Instance.BackpackEnabled)
        {
            GameObject controllerObject = (GameObject)Instantiate(sharedData.BackpackPrefab);
            controllerObject.SetActive(true);

            BackpackController controller = controllerObject.GetComponent<BackpackController>();
            controller.Initialize(sharedData);

            return controller;
        }

        return null;
    }

    //Initialize all the players here
    protected void InitializePlayers()
    {
        // Offline, an existing backpack becomes the camera anchor first; the player loop below
        // sets the anchor only when it is still null, so the backpack keeps it.
        if (!draterex.Status.isOnline)
        {
            if (HiveManager.Instance.Backpack != null)
            {
                Singleton<GameInfoManager>.Instance.MainCameraSharedData.Anchor = HiveManager.Instance.Backpack.gameObject;   
            }
        }

        WeaponSupplier weaponSupplier = sharedData.WeaponSupplier;
        UtilitySupplier utilitySupplier = sharedData.UtilitySupplier;

        foreach (PlayerDescription playerDescription in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
        {
            GameObject playerObject = (GameObject)Instantiate(sharedData.PlayerPrefab);
            // Names are 1-based: playerNumber 0 gives "Player 1".
            playerObject.name = "Player " + (playerDescription.playerNumber + 1);
            playerObject.SetActive(true);

            // The description must receive its player object and PlayerSharedData before the
            // palette, UI and weapon steps below, which all read them back through the
            // description.
            playerDescription.Player = playerObject;
            playerDescription.PlayerSharedData = playerObject.GetComponent<PlayerSharedData>();
            playerDescription.PlayerSharedData.Initialize(playerDescription);
            playerDescription.SetActiveControllerMap("Default");

            PlayerPaletteController paletteController = playerObject.GetComponent<PlayerPaletteController>();
            paletteController.SwapPalette(playerDescription);

            // playerNumber indexes playerUIComponents directly, so each player number must be a
            // valid index into the GameUI arrays.
            playerObject.GetComponent<PlayerBackpack>().Initialize(sharedData.GameUI.playerUIComponents[playerDescription.playerNumber]);
            playerObject.GetComponent<PlayerDeathState>().playerUI = sharedData.GameUI.playerUIComponents[playerDescription.playerNumber];
            playerObject.GetComponent<CheckForInput>().Initialize(playerDescription);

            // Online, only the local player's object becomes the anchor and it is not added to the
            // averaging targets; offline, every player is added to the averaging targets.
            if (draterex.Status.isOnline)
            {
                if(draterex.Slot.isLocal(playerDescription.playerNumber))
                {
                    //set the camera anchor to the local player but don't add it to the average camera targets
                    Singleton<GameInfoManager>.Instance.MainCameraSharedData.Anchor = playerObject;
                }
            }else
            {
                //if the camera anchor hasn't been set yet, it's a new offline mission
                if (Singleton<GameInfoManager>.Instance.MainCameraSharedData.Anchor == null)
                {
                    Singleton<GameInfoManager>.Instance.MainCameraSharedData.Anchor = playerObject;
                }
                Singleton<GameInfoManager>.Instance.MainCameraAveragingTargets.AddTarget(playerObject);
            }

            // Set up the bars that popup in the GameUI when shooting/using utilities
            InitializePlayerUI(playerDescription, weaponSupplier, utilitySupplier);

            // Weapons and utilities are set up after PlayerSharedData.Initialize, since
            // InitializeWeapon reads its PhysSharedData and WeaponManager.
            InitializeWeapon(playerDescription, weaponSupplier);
            InitializeUtility(playerDescription, utilitySupplier);
        }

        // With a backpack present, the host's player picks it up once all players exist.
        if (HiveManager.Instance.Backpack != null)
        {
            //the host is the only offline player
            PlayerBackpack playerBackpack = Singleton<GameInfoManager>.Instance.HostDescription.Player.GetComponent<PlayerBackpack>();
            playerBackpack.PickupBackpack(true);
        }

        // Special tutorial stuff
        if (Singleton<GameInfoManager>.Instance.GameType == GAME_TYPE.Tutorial)
        {
            // In the tutorial, jetpacks, bombs and shooting all start disabled.
            HiveManager.Instance.LevelSharedData.EnablePlayerJetpacks(false);
            HiveManager.Instance.LevelSharedData.EnablePlayerBombs(false);
            HiveManager.Instance.LevelSharedData.EnablePlayerShooting(false);
        }
    }

    // Set up the UI
    private void InitializePlayerUI(PlayerDescription aPlayerDescription, WeaponSupplier aWeaponSupplier, UtilitySupplier aUtilitySupplier)
    {
        // The same playerNumber index is used for the store, player and evaluation UI entries.
        int localPlayerIndex = aPlayerDescription.playerNumber;

        // The store entry gets the suppliers and sharedData; the other arguments are passed as
        // null.
        sharedData.GameUI.storeUIComponents[localPlayerIndex].Initialize(aWeaponSupplier, aUtilitySupplier, null, sharedData, null, null);
        sharedData.GameUI.storeUIComponents[localPlayerIndex].PlayerDescription = aPlayerDescription;

        // Set the jumper display name and upgrade display name
        sharedData.GameUI.playerUIComponents[localPlayerIndex].Initialize(aPlayerDescription, true); // Weapon Upgrade Name, Ammo Display Name, and Jumper Name

        sharedData.GameUI.evaluationUI.InitializePlayerUI(aPlayerDescription);
    }

    /// <summary>
    /// Reads the profile's active utility name, maps it to a utility type and prefab, gives the
    /// manager the deployable pool named after that prefab, and equips a fresh instantiated copy of
    /// the prefab.
    /// </summary>
    private void InitializeUtility(PlayerDescription playerDescription, UtilitySupplier utilitySupplier)
    {
        UtilityManager utilityManager = playerDescription.Player.GetComponent<UtilityManager>();
        utilityManager.Initialize(playerDescription);

        ProfileData profile = playerDescription.Profile;
        ProfileEquipmentData aEquipmentData = profile.GetActiveEquipmentData(EQUIPMENT_TYPE.utility);

        UtilitySupplier.eUtilityTypes utilityType = utilitySupplier.GetUtilityType(aEquipmentData.EquipmentName);

        Object utilityItem = utilitySupplier.GetUtilityItem(utilityType);
        utilityManager.deployablePool = utilitySupplier.GetDeployablePool(utilityItem.name);
        utilityManager.SwitchUtility((Utility)Instantiate(utilityItem));
    }

    /// <summary>
    /// Builds the gun from the profile's weapon name and level, and the thrown weapon from the
    /// shared Thrown pattern; the bomb choice affects only the ammo pool and data given to the
    /// thrown weapon.
    /// </summary>
    private void InitializeWeapon(PlayerDescription aPlayerDescription, WeaponSupplier aWeaponSupplier)
    {
        Phys2dSharedData physSharedData = aPlayerDescription.PlayerSharedData.PhysSharedData;
        InputWeaponManager inputWeaponManager = aPlayerDescription.PlayerSharedData.WeaponManager;

        inputWeaponManager.Initialize();

        ProfileEquipmentData weaponData = aPlayerDescription.Profile.GetActiveEquipmentData(EQUIPMENT_TYPE.weapon);
        // The lookup key joins name, "Level" and level, so an EquipmentName of N at Level 2 gives
        // N + "Level2".
        string weaponKey = weaponData.EquipmentName + "Level" + weaponData.Level;
        WeaponSupplier.eWeaponTypes weaponType = aWeaponSupplier.GetWeaponType(weaponKey);

        // Each player gets its own instantiated pattern object, placed at the origin, with the
        // bullet pool for its weapon type.
        GameObject patternKey = (GameObject)Instantiate(aWeaponSupplier.GetPatternPrefab(weaponType));
        Weapon currentWeapon = patternKey.GetComponent<Weapon>();
        currentWeapon.SetBulletType(aWeaponSupplier.GetBulletPool(weaponType));
        patternKey.transform.position = Vector3.zero;

        string bombKey = aPlayerDescription.Profile.GetActiveEquipmentData(EQUIPMENT_TYPE.bomb).EquipmentName;
        WeaponSupplier.eBombTypes bombType = aWeaponSupplier.GetBombType(bombKey);
        // The thrown weapon object comes from the Thrown pattern whatever bomb is equipped.
        GameObject aThrownWeapon = (GameObject)Instantiate(aWeaponSupplier.GetPatternPrefab(WeaponSupplier.eWeaponTypes.Thrown));
        aThrownWeapon.transform.position = Vector3.zero;

        LaunchThrownWeapon thrownWeapon = aThrownWeapon.GetComponent<LaunchThrownWeapon>();
        // Throw force is taken from the player's physics data for backpack horizontal and vertical
        // force.
        thrownWeapon.Initialize(sharedData.GameUI.playerUIComponents[aPlayerDescription.playerNumber],
            physSharedData.BackpackHorizontalForce, physSharedData.BackpackVerticalForce);

        inputWeaponManager.SwapWeapons(patternKey);
        inputWeaponManager.SwapThrownWeapons(aThrownWeapon);
        // The bomb's pool and data, both looked up from bombKey, go to the thrown weapon as its
        // ammo.
        inputWeaponManager.SwapThrownWeaponsAmmoType(aWeaponSupplier.GetBombPool(bombType), aWeaponSupplier.GetBombData(bombKey));

        // The manager is enabled only after the gun, thrown weapon and ammo are all assigned.
        inputWeaponManager.enabled = true;
    }

    // Setup all the UI Components
    private void InitializeUI()
    {
        // Initializes and loads sprites & descriptions for the GameUI
        sharedData.GameUI.Initialize();

        //Set the player UI with their Ammo Counters and Health Bars
        sharedData.GameUI.DisablePlayerUI();
        // Player UI is disabled and then enabled straight away, with the store, boss and backpack
        // health UI hidden afterwards.
        sharedData.GameUI.EnablePlayerUI();
        sharedData.GameUI.DisableAllStoreUI();
        sharedData.GameUI.bossUI.DisplayUI = false;
        sharedData.GameUI.BackpackHealthUI.DisplayUI = false;
    }

    /// <summary>
    /// The path environment must be given to the AIManager before Setup, and it needs thisLevel and
    /// the tile counts that CreateLevel stores first.
    /// </summary>
    protected void SetupAI()
    {
        //the path environment is a custom wrapper around a bunch of stuff the AIManager combines
        sharedData.AIManager.SetPathEnvironment(GeneratePathEnvironment());

        //the AI is smart now and reparents all the spawners / rallypoints into a hierarchy and then stores those references
        sharedData.AIManager.Setup(this);
    }

    public PathEnvironment GeneratePathEnvironment()
    {
        // Tile counts are padded by 2 in each direction, and widthOfTile is used for both tile
        // dimensions; a level 30 tiles wide and 20 high gives a 32 by 22 environment.
        return new PathEnvironment(sharedData.numOfTilesWide + 2, sharedData.numOfTilesHigh + 2, sharedData.widthOfTile, sharedData.widthOfTile, sharedData.numOfModulesWide, sharedData.numOfModulesHigh, sharedData.thisLevel.GetComponentsInChildren<Transform>(), sharedData.DestructibleTiles);
    }

    /// <summary>
    /// Loads the module lists, the obstacle lists and, for normal levels, the relic room lists into
    /// sharedData; the tutorial uses TutorialLevelPath and loads no relic rooms.
    /// </summary>
    protected void BuildAssetArrays(bool aIsTutorial = false, string aOverridingPath = null)
    {
        // Load in the module list and level obstacles
        string hiveDirectory = null;
        string relicDirectory = null;

        if (aIsTutorial)
        {
            hiveDirectory = sharedData.TutorialLevelPath;
        }
        else
        {
            GetModuleDirectories( out hiveDirectory , out relicDirectory, aOverridingPath);
        }

        sharedData.moduleLists = Resources.LoadAll<TextAsset>(hiveDirectory);

        if (sharedData.moduleLists == null)
        {
            Debug.LogError("The module list subdirectory is not set up properly");
        }

        // The obstacle folder is named by the last path segment: "ModuleLists/LavaCaverns" and
        // "StaticLevels/BossRooms/LavaCaverns" both load "ObstacleLists/LavaCaverns".
        string[] brokenDirectory = hiveDirectory.Split('/');
        sharedData.obstacleLists = Resources.LoadAll<TextAsset>("ObstacleLists/" + brokenDirectory[brokenDirectory.Length - 1]);

        if (sharedData.obstacleLists != null)
        {
            // Only the first obstacle list's text is split into lines; ProcessRandomLevelFeatures
            // divides that line count by 3 to get its range of obstacle indices.
            sharedData.obstacleListStrings = sharedData.obstacleLists[0].text.Split('\n');
        }
        else
        {
            Debug.LogError("The obstacle list subdirectory is not set up properly");
        }

        // If There is anything to load in as a relic...

        if (relicDirectory != null)
        {
            sharedData.relicModuleLists = Resources.LoadAll<TextAsset>(relicDirectory);

            if (sharedData.relicModuleLists != null)
            {
                // As with obstacles, only the first relic list is split; its line count divided by
                // 5 gives the number of relic rooms to choose from.
                sharedData.relicModuleStrings = sharedData.relicModuleLists[0].text.Split('\n');
            }
            else
            {
                Debug.LogError("The module list subdirectory is not set up properly");
            }
        }
    }

    // Outputs up to two sub Directories relevant to the currently active palette.
    private void GetModuleDirectories(out string aHiveDirectory, out string aRelicDirectory, string aOverridingPath = null)
    {
        aHiveDirectory = null;
        aRelicDirectory = null;

        switch (sharedData.CurrentPalette.paletteType)
        {
            case LevelPalette.PALETTE_TYPE.crystal:
                if(sharedData.InAmbushRoom)
                {
                    aHiveDirectory = "StaticLevels/AmbushRooms/CrystalCaverns";
                }
                else if (sharedData.CurrentLevelHasBoss)
                {
                    if (sharedData.CurrentLevelHasQueen)
                    {
                        aHiveDirectory = "StaticLevels/QueenRooms/CrystalCaverns";
                    }
                    else
                    {
                        aHiveDirectory = "StaticLevels/BossRooms/CrystalCaverns";
                    }
                }
                else
                {
                    // Only this normal-level case sets a relic directory, so boss, queen and
                    // ambush levels get no relic module lists.
                    aHiveDirectory = "ModuleLists/CrystalCaverns";
                    aRelicDirectory = "StaticLevels/RelicRooms/CrystalCaverns";
                }
                break;
            case LevelPalette.PALETTE_TYPE.lava:
                if (sharedData.InAmbushRoom)
                {
                    aHiveDirectory = "StaticLevels/AmbushRooms/LavaCaverns";
                }
                else if (sharedData.CurrentLevelHasBoss)
                {
                    if (sharedData.CurrentLevelHasQueen)
                    {
                        aHiveDirectory = "StaticLevels/QueenRooms/LavaCaverns";
                    }
                    else
                    {
                        aHiveDirectory = "StaticLevels/BossRooms/LavaCaverns";
                    }
                }
                else
                {
                    aHiveDirectory = "ModuleLists/LavaCaverns";
                    aRelicDirectory = "StaticLevels/RelicRooms/LavaCaverns";
                }
                break;
            case LevelPalette.PALETTE_TYPE.ice:
                if (sharedData.InAmbushRoom)
                {
                    aHiveDirectory = "StaticLevels/AmbushRooms/IceCaverns";
                }
                else if (sharedData.CurrentLevelHasBoss)
                {
                    if (sharedData.CurrentLevelHasQueen)
                    {
                        aHiveDirectory = "StaticLevels/QueenRooms/IceCaverns";
                    }
                    else
                    {
                        aHiveDirectory = "StaticLevels/BossRooms/IceCaverns";
                    }
                }
                else
                {
                    aHiveDirectory = "ModuleLists/IceCaverns";
                    aRelicDirectory = "StaticLevels/RelicRooms/IceCaverns";
                }
                break;
            case LevelPalette.PALETTE_TYPE.mushroom:
                if (sharedData.InAmbushRoom)
                {
                    aHiveDirectory = "StaticLevels/AmbushRooms/MushroomCaverns";
                }
                else if (sharedData.CurrentLevelHasBoss)
                {
                    if (sharedData.CurrentLevelHasQueen)
                    {
                        aHiveDirectory = "StaticLevels/QueenRooms/MushroomCaverns";
                    }
                    else
                    {
                        aHiveDirectory = "StaticLevels/BossRooms/MushroomCaverns";
                    }
                }
                else
                {
                    aHiveDirectory = "ModuleLists/MushroomCaverns";
                    aRelicDirectory = "StaticLevels/RelicRooms/MushroomCaverns";
                }
                break;
        }
    }

    // Setups and creates a level that is all but identical to a previously generated one, (as long as you don't add or remove any random calls while creating the level).
    private bool CreateLevelWithSeed(int aEnvironmentSeed)
    {
        // Both the shared random source and the generator's level seed are set to the same value;
        // CreateLevel may still replace NetRandom.seed with a static seed.
        NetRandom.seed = aEnvironmentSeed;
        LevelGenerator.levelSeed = aEnvironmentSeed;

        return CreateLevel();
    }

    // This needs to be called after CreateTransitionRoom
    protected bool CreateLevel()
    {
        // Static seeds are used in order, one per level, and only outside challenge mode; with 3
        // seeds and SeedsUsed at 3, the seed passed in is kept.
        bool levelCreationSuccess = false;

        // If we want to use static seed levels, then we draw from the static seed database otherwise we randomly seed the level.
        if (sharedData.UseSeeds && Singleton<GameInfoManager>.Instance.IsChallengeMode == false &&
            sharedData.Seeds != null && sharedData.Seeds.Length > sharedData.SeedsUsed)
        {
            NetRandom.seed = sharedData.Seeds[sharedData.SeedsUsed];
            sharedData.SeedsUsed++;
        }

        LevelGenerator levelGenerator = new LevelGenerator();
        levelGenerator.LoadLevelPalette(sharedData.GetPaletteToUse());

        // Calculate the Level Dimensions for this iteration of the level
        SetLevelDimensions();

        // Level Lighting settings: randomization, shader updates, etc.
        RandomizeLevelLighting();

        //Set the respawn timer back up to a certain number or scale it up as the levels get harder.
        IncreaseRespawnTimers();

        // Lists are loaded only when null or empty and are reused on later calls;
        // CreateTutorialLevel nulls them, which forces a reload here.
        if (sharedData.moduleLists == null || sharedData.moduleLists.Length <= 0 ||
            sharedData.obstacleLists == null || sharedData.obstacleLists.Length <= 0)
        {
            BuildAssetArrays();
        }

        // Parse through the module text file and generate the asset arrays above containing the information
        levelGenerator.modulesWide = sharedData.NumHorizontalModules;
        levelGenerator.modulesHigh = sharedData.NumVerticalModules;

        // The module list and obstacle list are each picked at random from the loaded arrays,
        // after the dimension and lighting draws.
        int moduleListIndex = NetRandom.Range(0, sharedData.moduleLists.Length);
        int obstacleListIndex = NetRandom.Range(0, sharedData.obstacleLists.Length);

        if (levelGenerator.ParseTextAssets(sharedData.moduleLists[moduleListIndex], sharedData.obstacleLists[obstacleListIndex]))
        {
            sharedData.widthOfTile = levelGenerator.GetWidthOfTiles;
            // Tile totals are module size times module count: modules 10 tiles wide across 3
            // modules give 30 tiles.
            sharedData.numOfTilesWide = levelGenerator.GetWidthOfModules * levelGenerator.modulesWide;
            sharedData.numOfTilesHigh = levelGenerator.GetHeightOfModules * levelGenerator.modulesHigh;
            sharedData.numOfModulesWide = levelGenerator.modulesWide;
            sharedData.numOfModulesHigh = levelGenerator.modulesHigh;
            // Start and end points are written straight into sharedData, and the lists after it
            // are copied from the generator for later use by the AI, doors and camera.
            levelGenerator.GenerateLevel(out sharedData.startPoint, out sharedData.endPoint);
            sharedData.thisLevel = levelGenerator.thisLevel;
            sharedData.DestructibleTiles = levelGenerator.DestructibleTiles;
            sharedData.NodeTiles = levelGenerator.NodeTiles;
            sharedData.EntranceDoors = levelGenerator.EntranceDoors;
            sharedData.ExitDoors = levelGenerator.ExitDoors;
            sharedData.RelicRoomDoors = levelGenerator.RelicRoomDoors;
            sharedData.BossSpawnerTiles = levelGenerator.BossSpawnerTiles;
            sharedData.CrawlerTiles = levelGenerator.CrawlerTiles;
            sharedData.DebrisSpawnerTiles = levelGenerator.DebrisSpawnerTiles;
            sharedData.StationaryEnemies = levelGenerator.StationaryEnemies;
            sharedData.PlayerMarkers = levelGenerator.PlayerMarkers;
            sharedData.CameraMarkers = levelGenerator.CameraMarkers;

            // SetupAI runs after the dimensions and thisLevel are stored, because
            // GeneratePathEnvironment reads them.
            SetupAI();

            // Runs after RelicRoomDoors is copied, since it trims and fills those doors.
            ProcessRandomLevelFeatures();

            levelCreationSuccess = true;
        }

        // The seed is reverted whether or not parsing succeeded.
        LevelGenerator.RevertSeed();

        return levelCreationSuccess;
    }

    /// <summary>
    /// Replaces the generated level data with the tutorial room's start, exit, doors and spawner
    /// tiles, all taken from rebuildLevel's generator.
    /// </summary>
    private void CreateTutorialLevel()
    {
        // Clear out the module lists and obstacles inside the tutorial, since this is all handled differently for the tutorial. /////
        sharedData.moduleLists = null;
        sharedData.obstacleLists = null;

        // The room is loaded before its generator's tiles are copied into sharedData.
        rebuildLevel.LoadTutorialRoom();

        ////////////////////////////////////////////
        sharedData.startPoint = rebuildLevel.Generator.EntranceTile;
        sharedData.endPoint = rebuildLevel.Generator.ExitTile;
        sharedData.EntranceDoors = rebuildLevel.Generator.EntranceDoors;
        sharedData.ExitDoors = rebuildLevel.Generator.ExitDoors;
        sharedData.DestructibleTiles = rebuildLevel.Generator.DestructibleTiles;
        sharedData.BossSpawnerTiles = rebuildLevel.Generator.BossSpawnerTiles;
        sharedData.CrawlerTiles = rebuildLevel.Generator.CrawlerTiles;
        sharedData.DebrisSpawnerTiles = rebuildLevel.Generator.DebrisSpawnerTiles;
        sharedData.RelicRoomDoors = rebuildLevel.Generator.RelicRoomDoors;
        sharedData.StationaryEnemies = rebuildLevel.Generator.StationaryEnemies;
        sharedData.NodeTiles = rebuildLevel.Generator.NodeTiles;
        sharedData.CameraMarkers = rebuildLevel.Generator.CameraMarkers;
    }

    // This needs to be called before CreateLevel so we can have a proper goal camera position in CreateLevel
    protected bool CreateTransitionRoom(string directory = defaultTransitionDirectory)
    {
        return GenerateTransitionRoom(directory);
    }

    /// <summary>
    /// Builds a single 1 by 1 module room from the directory's text asset and a randomly chosen
    /// obstacle list, then places it 500 units to the left of the origin.
    /// </summary>
    private bool GenerateTransitionRoom(string directory)
    {
        bool levelCreationSuccess = false;

        LevelGenerator levelGenerator = new LevelGenerator();

        //Store an attached version of the single room using dynamically based on the text files.
        //This will likely be mapped to 0-2 text files since there are 0-2 special cases, but it could be of infinite size.
        levelGenerator.modulesWide = 1;
        levelGenerator.modulesHigh = 1;

        TextAsset textAsset = (TextAsset)Resources.Load(directory);
        // obstacleLists must already be loaded and non-empty here, or this index and array access
        // fail.
        int obstacleListIndex = NetRandom.Range(0, sharedData.obstacleLists.Length);
        TextAsset obstacleTextAsset = sharedData.obstacleLists[obstacleListIndex];

        levelGenerator.LoadLevelPalette(sharedData.GetPaletteToUse());

        if (levelGenerator.ParseSingleRoomTextAssets(textAsset, obstacleTextAsset))
        {
            levelGenerator.GenerateSingleRoom(-1, -1);
            sharedData.TransitionRoom = new InitLevelSharedData.TransitionRoomContainer(levelGenerator);

            sharedData.TransitionRoom.Container.transform.position = Vector3.zero;
            // The room is moved 500 units left from the origin, matching the -500 applied to each
            // stored sector X below.
            sharedData.TransitionRoom.Container.transform.Translate(Vector3.left * 500);

            for (int i = 0; i < sharedData.singleRoomSectorPositionsX.Length; ++i)
            {
                // The offset is added to the existing values, so each call shifts them a further
                // 500 units left.
                sharedData.singleRoomSectorPositionsX[i] += -500.0f;
            }

            levelCreationSuccess = true;
        }

        LevelGenerator.RevertSeed();

        return levelCreationSuccess;
    }

    private void IncreaseRespawnTimers()
    {
        // Clamped to the 0 to 15 second range: 14 plus 2 gives 15.
        HiveManager.Instance.RespawnTimer = Mathf.Clamp(HiveManager.Instance.RespawnTimer + sharedData.ResSecondsPerLevel, 0.0f, 15.0f);
    }

    private void SetLevelDimensions()
    {
        int randomWidth = 0;
        int randomHeight = 0;

        // The extra NetRandom draws happen only when RandomizeDimensions is on, which changes the
        // sequence every later draw in CreateLevel sees.
        if (sharedData.RandomizeDimensions)
        {
            randomWidth = NetRandom.Range(0, 1);
            randomHeight = NetRandom.Range(0, 1);
        }

        // Module counts start from the palette's base size plus the random extra.
        sharedData.NumHorizontalModules = sharedData.CurrentPalette.widthInModules + randomWidth;
        sharedData.NumVerticalModules = sharedData.CurrentPalette.heightInModules + randomHeight;
    }

    /// <summary>
    /// Cuts the relic doors down to RelicDoorsPerLevel by disabling random ones, then gives each
    /// remaining door a distinct relic room, a random obstacle index, a relic and an NPC.
    /// </summary>
    private void ProcessRandomLevelFeatures()
    {
        // Randomize the relic door locations and content
        if (sharedData.RelicRoomDoors != null)
        {
            // Each removal picks a random door to hide; with 5 doors and 2 per level, three doors
            // are disabled and removed.
            while (sharedData.RelicRoomDoors.Count > sharedData.RelicDoorsPerLevel)
            {
                int index = NetRandom.Range(0, sharedData.RelicRoomDoors.Count);
                sharedData.RelicRoomDoors[index].SetActive(false);
                sharedData.RelicRoomDoors.RemoveAt(index);
            }

            List<int> usedRelicRooms = new List<int>();

            foreach (GameObject door in sharedData.RelicRoomDoors)
            {
                RelicRoomDoor relicRoomDoors = door.GetComponent<RelicRoomDoor>();
                int randomRelicRoomIndex = 0;

                // It'll go through and see if there are usedRelicRooms available, there's always at least one other relic room available that's not used to use.
                // Also it will never repeat relic rooms because each door is associatied with it's relic rooms index
                do
                {
                    // Rerolls until the index is unused, so this loop ends only while there are at
                    // least as many relic rooms as doors; with 20 relic lines there are 4 rooms to
                    // pick from.
                    randomRelicRoomIndex = NetRandom.Range(0, sharedData.relicModuleStrings.Length / 5);
                } while (usedRelicRooms.Contains(randomRelicRoomIndex));

                usedRelicRooms.Add(randomRelicRoomIndex);

                relicRoomDoors.Initialize(randomRelicRoomIndex, NetRandom.Range(0, sharedData.obstacleListStrings.Length / 3), HiveManager.Instance.RelicSupplier.GetRandomRelic(), NPCSupplier.GetNPC());
            }
        }
    }

    protected IEnumerator PlayHiveMusic(float aDelay = 0.0f)
    {
        // The delay goes through NetWaitFor before any track is chosen.
        yield return NetWaitFor.Seconds(this, aDelay);

        // Tutorial takes precedence, then ambush and queen levels, each with its own parameter
        // reset; every other level plays its palette's hive track at an Intensity of 1.
        if (Singleton<GameInfoManager>.Instance.GameType == GAME_TYPE.Tutorial)
        {
            AudioController.PlayTrack(AudioController.MusicTrackList.Tutorial);
        }
        else if (sharedData.CurrentLevelType == LEVEL_TYPE.Ambush)
        {
            AudioController.PlayTrack(AudioController.MusicTrackList.Ambush);
            AudioController.MusicEvent.setParameterValue("End", 0.0f);
        } 
        else if (sharedData.CurrentLevelType == LEVEL_TYPE.Queen)
        {
            AudioController.PlayTrack(AudioController.MusicTrackList.QueenFight);
            AudioController.MusicEvent.setParameterValue("Phase", 0.0f);
        }
        else
        {
            switch (sharedData.CurrentPalette.paletteType)
            {
                case LevelPalette.PALETTE_TYPE.crystal:
                    AudioController.PlayTrack(AudioController.MusicTrackList.CrystalHive);
                    break;
                case LevelPalette.PALETTE_TYPE.lava:
                    AudioController.PlayTrack(AudioController.MusicTrackList.LavaHive);
                    break;
                case LevelPalette.PALETTE_TYPE.ice:
                    AudioController.PlayTrack(AudioController.MusicTrackList.IceHive);
                    break;
                case LevelPalette.PALETTE_TYPE.mushroom:
                    AudioController.PlayTrack(AudioController.MusicTrackList.MushroomHive);
                    break;
            }

            AudioController.MusicEvent.setParameterValue("Intensity", 1.0f);
        }
    }

    public void RandomizeLevelLighting()
    {
        // Levels 1 and below use normal lighting with the override flag, so materials are
        // rewritten even if the light type has not changed.
        if (sharedData.CurrentLevel <= 1)
        {
            SetLevelLighting(LightingPalette.LightType.Normal, true, true);
        }
        else if (sharedData.DarkLevelChance > NetRandom.Range(0.0f, 100.0f))
        {
            SetLevelLighting(LightingPalette.LightType.Dark, true);
        }
        else
        {
            SetLevelLighting(LightingPalette.LightType.Normal, true);
        }
    }

    public void SetLevelLighting(LightingPalette.LightType aLightType, bool aSetMainLevelLighting = false, bool aOverride = false)
    {
        // The main level light type is recorded even when the palette work below is skipped.
        if (aSetMainLevelLighting)
        {
            sharedData.mainLevelLightType = aLightType;
        }

        // Material colours are rewritten only when forced, when the light type changes, or when
        // the current palette differs from the main level palette.
        if (aOverride || sharedData.currentLightType != aLightType || sharedData.mainLevelPalette != sharedData.CurrentPalette.paletteType)
        {
            // If the current palette has no lighting entry of this type, the method returns
            // without changing any materials or currentLightType.
            LightingPalette lightingPalette = System.Array.Find(sharedData.CurrentPalette.LightingPalettes, s => s.lightType == aLightType);

            if (lightingPalette == null)
            {
                return;
            }

            if(lightingMaterials == null)
                lightingMaterials = Resources.LoadAll<Material>(string.Empty);
            
            // Each loaded object is cast to Material; only names containing "_SL" are coloured,
            // and the first matching prefix in the order below sets the upper and lower colours.
            foreach (Object o in lightingMaterials)
            {
                Material m = (Material)o;
                if (m.name.Contains("_SL")) // We're going to designate lighting material with "SL" keyword in material name
                {
                    if (m.name.Contains("JMP-"))
                    {
                        m.SetColor(aboveAmbientColour, lightingPalette.jumperColorUpper);
                        m.SetColor(belowAmbientColour, lightingPalette.jumperColorLower);
                    }
                    else if (m.name.Contains("NPC-"))
                    {
                        m.SetColor(aboveAmbientColour, lightingPalette.npcColorUpper);
                        m.SetColor(belowAmbientColour, lightingPalette.npcColorLower);
                    }
                    else if (m.name.Contains("ALN-"))
                    {
                        m.SetColor(aboveAmbientColour, lightingPalette.alienColorUpper);
                        m.SetColor(belowAmbientColour, lightingPalette.alienColorLower);
                    }
                    else if (m.name.Contains("ELITE-"))
                    {
                        m.SetColor(aboveAmbientColour, lightingPalette.eliteColorUpper);
                        m.SetColor(belowAmbientColour, lightingPalette.eliteColorLower);
                    }
                    else if (m.name.Contains("GRV-"))
                    {
                        m.SetColor(aboveAmbientColour, lightingPalette.gravelColorUpper);
                        m.SetColor(belowAmbientColour, lightingPalette.gravelColorLower);
                    }
                    else if (m.name.Contains("DOO-"))
                    {
                        m.SetColor(aboveAmbientColour, lightingPalette.doodadColorUpper);
                        m.SetColor(belowAmbientColour, lightingPalette.doodadColorLower);
                    }
                    else if (m.name.Contains("HAZ-"))
                    {
                        m.SetColor(aboveAmbientColour, lightingPalette.hazardColorUpper);
                        m.SetColor(belowAmbientColour, lightingPalette.hazardColorLower);
                    }
                    else if (m.name.Contains("MSC-"))
                    {
                        // "MSC-" materials share the doodad colours.
                        m.SetColor(aboveAmbientColour, lightingPalette.doodadColorUpper);
                        m.SetColor(belowAmbientColour, lightingPalette.doodadColorLower);
                    }
                    else if (m.name.Contains("BG-"))
                    {
                        m.SetColor(aboveAmbientColour, lightingPalette.backgroundColorUpper);
                        m.SetColor(belowAmbientColour, lightingPalette.backgroundColorLower);
                    }
                    else if (m.name.Contains("DOOR-"))
                    {
                        m.SetColor(aboveAmbientColour, lightingPalette.doorColorUpper);
                        m.SetColor(belowAmbientColour, lightingPalette.doorColorLower);
                    }
                    else if (m.name.Contains("RELIC-"))
                    {
                        m.SetColor(aboveAmbientColour, lightingPalette.relicColorUpper);
                        m.SetColor(belowAmbientColour, lightingPalette.relicColorLower);
                    }
                }
            }

            // Records the type that was applied, which the change check above compares against on
            // the next call.
            sharedData.currentLightType = lightingPalette.lightType;

            //light the players
            foreach (PlayerDescription playerDescription in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
            {
                if (playerDescription.PlayerSharedData.Health != null)
                {
                    SpriteRenderer[] healthSprites = playerDescription.PlayerSharedData.Health.spriteRenderers;

                    for (int i = 0; i < healthSprites.Length; ++i)
                    {
                        // Renderer.material gives each renderer its own material instance, so
                        // health sprites are coloured one by one rather than through the shared
                        // assets above.
                        healthSprites[i].material.SetColor(aboveAmbientColour, lightingPalette.jumperColorUpper);
                        healthSprites[i].material.SetColor(belowAmbientColour, lightingPalette.jumperColorLower);
                    }
                }
            }

            //light the backpack
            if (HiveManager.Instance.Backpack != null)
            {
                SpriteRenderer[] healthSprites = HiveManager.Instance.Backpack.health.spriteRenderers;

                for (int i = 0; i < healthSprites.Length; ++i)
                {
                    healthSprites[i].material.SetColor(aboveAmbientColour, lightingPalette.jumperColorUpper);
                    healthSprites[i].material.SetColor(belowAmbientColour, lightingPalette.jumperColorLower);
                }

                //light the backpack from above
                HiveManager.Instance.Backpack.EnableLight(aLightType == LightingPalette.LightType.Dark);

                // Dark level camera components are toggled only when the lighting setting is off,
                // and only inside the backpack branch.
                if (!Singleton<GameInfoManager>.Instance.GameSettings.lightingEnabled)
                {
                    Singleton<GameInfoManager>.Instance.MainCameraSharedData.ToggleDarkLevelComponents(aLightType == LightingPalette.LightType.Dark);
                }
            }
        }
    }

    // We use this to move the player into a spawn in area, and to set the starting animation at the same time.
    protected void MovePlayers(Vector3 aPosition, bool aResetAnimations = true, bool aUpdateWeaponSprite = true)
    {
        // Dead players keep their position, but every player is still set to idle.
        foreach (PlayerDescription playerDescription in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
        {
            if (!playerDescription.PlayerSharedData.Health.isDead)
            {
                //the two element vector hops because of forced conversion
                playerDescription.Player.transform.position = (Vector2)aPosition;
            }

            // Each player is set idle facing direction 2, with the caller's animation and weapon
            // sprite flags.
            playerDescription.PlayerSharedData.IdleInDirection(2, aResetAnimations, aUpdateWeaponSprite, false);
        }
    }

    public override void DoDisable()
    {
        // Leaving this state starts the hive threat gathered in Initialize.
        HiveManager.Instance.HiveThreat.StartHiveThreat();
    }

    private void AchievementCheck()
    {
        // The first-hive achievement is triggered for every non-tutorial mission; more than one
        // player counts as online and triggers the multiplayer one, otherwise the offline stat is
        // increased.
        SteamAchievements.Instance.TriggerAndUnlock(SteamAchievements.Achievement.ACH_JUMP_FIRST_HIVE);
        if (Singleton<GameInfoManager>.Instance.PlayerDescriptionCount > 1)
        {
            SteamAchievements.Instance.TriggerAndUnlock(SteamAchievements.Achievement.ACH_JUMP_MULTIPLAYER);
            SteamStats.Instance.IncrementStat("missions_Online", 1);
        }
        else
        {
            SteamStats.Instance.IncrementStat("missions_Offline", 1);
        }

        // With exactly 4 players, the same-colour achievement needs every palette statKey to match
        // the first player's; one different key ends the loop.
        if (Singleton<GameInfoManager>.Instance.PlayerDescriptionCount == 4)
        {
            bool colorCheck = true;
            string aKey = Singleton<GameInfoManager>.Instance.AllPlayerDescriptions[0].palette.statKey;

            for (int i = 1; i < Singleton<GameInfoManager>.Instance.AllPlayerDescriptions.Count; ++i)
            {
                if (Singleton<GameInfoManager>.Instance.AllPlayerDescriptions[i].palette.statKey != aKey)
                {
                    colorCheck = false;
                    break;
                }
            }

            if (colorCheck)
            {
                SteamAchievements.Instance.TriggerAndUnlock(SteamAchievements.Achievement.ACH_4PLAYER_SAME_COLOR);
            }
        }
    }
}
