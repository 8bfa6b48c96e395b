/*
 * Builds the game's Hive scene in code and drives it through whole missions: the boot object, main
 * camera, signed-in players, the level state machine with its shared data, AI waves, UI, suppliers
 * and player and backpack prefabs. Each test resets HiveManager's static instance and creates a
 * GameInfoManager with a net controller; Boot has to run before BuildHive, and StartHive seeds,
 * boots, builds and runs InitLevel until players are released. Floors then advance through
 * messages, votes, doors and held input, and the tests check level types, where players stand,
 * scores, uploads, saved profiles and scene loads. Errors and exceptions logged during a test are
 * gathered in errors and shown in failing assertions. Palettes, doors and markers are blank
 * sprites carrying only the components the level code looks up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LevelTests : EngineTest
{
    /// <summary>
    /// The boot object's manager, made by the constructor and filled by Boot and the tests.
    /// </summary>
    GameInfoManager game;

    public LevelTests()
    {
        // HiveManager lives for the whole session: a new session per test.
        typeof(HiveManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        GameObject boot = new GameObject("GameInfoManager");
        game = boot.AddComponent<GameInfoManager>();
        GameObject net = new GameObject("NetController");
        net.transform.SetParent(boot.transform);
        // The same controller is stored in the static Instance and in the manager's netController
        // field.
        Set(game, "netController", NetControllerImpl.Instance = net.AddComponent<NetControllerImpl>());
        // The input library and net core start once per process, as the boot object's controller does in a run.
        NetControllerImpl.Instance.started = draterex.input.Button.count > 0;
    }

    public override void Dispose()
    {
        // MP.reset runs only when the Player list exists.
        if (draterex.Player.list != null) draterex.MP.reset();
        base.Dispose();
    }

    /// <summary>A placeholder prefab: a blank sprite of the given size in world units.</summary>
    static GameObject Blank(string name, float w = 0.8f, float h = 0.8f)
    {
        GameObject go = EngineHost.NewPrefab(name);
        // Pixel sizes are world sizes times 100: the default 0.8 gives an 80 x 80 texture with a
        // centred pivot.
        go.AddComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D((int)(w * 100), (int)(h * 100)), new Rect(0, 0, w * 100, h * 100), new Vector2(0.5f, 0.5f));
        return go;
    }

    /// <summary>A palette whose tiles are blank placeholders carrying the components the level code looks up,
    /// with the marker and modifier meshes the lists name.</summary>
    static LevelPalette Palette(LevelPalette.PALETTE_TYPE type)
    {
        LevelPalette palette = new GameObject("Palette " + type).AddComponent<LevelPalette>();
        palette.paletteType = type;
        palette.widthInModules = 3;
        palette.heightInModules = 2;
        // Without DeclaredOnly, inherited fields are filled too; every GameObject or GameObject[]
        // field gets a blank named after it.
        foreach (FieldInfo f in typeof(LevelPalette).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            if (f.FieldType == typeof(GameObject)) f.SetValue(palette, Blank(f.Name));
            else if (f.FieldType == typeof(GameObject[])) f.SetValue(palette, new[] { Blank(f.Name) });
        }
        palette.backgroundTexture = Blank("background", 3.2f, 3.2f);
        palette.ColliderObject.AddComponent<BoxCollider2D>();
        palette.destructibleCollider.AddComponent<DestructibleTileDeath>();
        // Entry, exit and the first destructible spawner get both runner types.
        foreach (GameObject node in new[] { palette.enterTile, palette.exitTile, palette.destructibleSpawners[0] })
        {
            node.AddComponent<PathRunner>();
            node.AddComponent<PlatformerPathRunner>();
        }
        // Each node's uiIndicator is cleared after the components are filled.
        foreach (BugNode node in new[] { Fill(palette.enterTile.AddComponent<BugNode>()), Fill(palette.exitTile.AddComponent<BugNode>()), Fill(palette.destructibleSpawners[0].AddComponent<BugSpawner>()) })
            Set(node, "uiIndicator", null);
        Fill(new GameObject("Door").AddComponent<EnterDoor>()).transform.SetParent(palette.enterTile.transform);
        Fill(new GameObject("Door").AddComponent<ExitDoor>()).transform.SetParent(palette.exitTile.transform);
        ((OffscreenMarkerIndicator)Get(Fill(palette.relicEnter.AddComponent<RelicRoomDoor>()), "uiIndicator")).Icon.gameObject.AddComponent<PoolableObject>().poolSize = 2;
        Fill(palette.relicExit.AddComponent<RelicExitDoor>());
        palette.relicEnter.AddComponent<BoxCollider2D>();
        palette.relicExit.AddComponent<BoxCollider2D>();
        List<GameObject> meshes = new List<GameObject>();
        // Four player markers with identifiers 0 to 3, then the camera marker at index 4 and the
        // dark modifier at index 5; the indexing below relies on that order.
        for (int i = 0; i < 4; i++)
        {
            GameObject marker = Blank("PlayerMarker" + i);
            marker.tag = "PlayerMarker";
            Set(marker.AddComponent<LocationMarker>(), "identifier", i);
            meshes.Add(marker);
        }
        meshes.Add(Blank("CameraMarker"));
        meshes[4].tag = "CameraMarker";
        meshes[4].AddComponent<LocationMarker>();
        meshes.Add(Blank("DarkModifier"));
        meshes[5].tag = "LevelModifier";
        meshes[5].AddComponent<DarkLevelModifier>();
        palette.staticMeshesValues = meshes.ToArray();
        palette.meshCategories = new string[0];
        List<LightingPalette> lights = new List<LightingPalette>();
        // One lighting palette for each light type the tests check: Normal, Dark and Queen.
        foreach (LightingPalette.LightType light in new[] { LightingPalette.LightType.Normal, LightingPalette.LightType.Dark, LightingPalette.LightType.Queen })
        {
            lights.Add(new GameObject(light + " light").AddComponent<LightingPalette>());
            lights[lights.Count - 1].lightType = light;
        }
        Set(palette, "lightingPalettes", lights.ToArray());
        return palette;
    }

    static TextAsset List(string path) { return Resources.Load<TextAsset>(path); }

    /// <summary>
    /// The seed is set before the generator exists; the result joins the module names and every
    /// transform's name and position under the level, so equal strings mean equal layouts.
    /// </summary>
    static string Layout(LevelPalette palette, int seed, out LevelGenerator generator)
    {
        NetRandom.seed = seed;
        generator = new LevelGenerator { modulesWide = 3, modulesHigh = 2 };
        generator.LoadLevelPalette(palette);
        Assert.True(generator.ParseTextAssets(List("ModuleLists/CrystalCaverns/Caverns"), List("ObstacleLists/CrystalCaverns/Rocks")));
        generator.GenerateLevel(out GameObject start, out GameObject end);
        Assert.True(generator.FloodMap(start, end));
        // FloodMap must find a way from start to end before the layout is recorded.
        return string.Join(",", generator.GetModuleNames) + ":" + string.Join(",", generator.thisLevel.GetComponentsInChildren<Transform>().Select(t => t.name + t.position));
    }

    /// <summary>
    /// A serializable hash table with one key and value; more pairs are added by hand where needed.
    /// </summary>
    static TTable Table<TTable, TKey, TValue>(TKey key, TValue value) where TTable : SerializableHashTable<TKey, TValue>, new()
    {
        TTable table = new TTable();
        table.keyList.Add(key);
        table.valueList.Add(value);
        return table;
    }

    static T Prefab<T>(string name) where T : Component
    {
        GameObject go = Blank(name);
        go.AddComponent<Rigidbody2DExtended>();
        return Fill(go.AddComponent<T>());
    }

    /// <summary>
    /// Filled by the log handler that Boot installs.
    /// </summary>
    readonly List<string> errors = new List<string>();
    StateMachine level;
    InitLevelSharedData data;

    /// <summary>
    /// For a State, the arguments alternate message and target state name, and transitions are set
    /// before filling.
    /// </summary>
    static T Add<T>(GameObject go, params string[] messageThenState) where T : Component
    {
        T c = go.AddComponent<T>();
        if (c is State s) Transitions(s, messageThenState);
        Fill(c);
        return c;
    }

    static EquipmentData Equipment(string name, EQUIPMENT_TYPE type)
    {
        // Level 1, already purchased, so suppliers can hand the item out.
        return new EquipmentData { equipmentName = name, displayName = name, equipmentType = type, icons = new EquipmentIcon(), equipmentLevelData = new[] { new EquipmentLevelData { level = 1, purchased = true } } };
    }

    /// <summary>A player's store dialog: its main menu of three buttons, the mode-select and locked states.</summary>
    static GameObject StoreDialog(OmniUIController store)
    {
        // Built inactive under the store; three buttons under MainMenu, and mode select's buttons
        // trimmed to those three.
        GameObject dialog = new GameObject("Store");
        dialog.SetActive(false);
        dialog.transform.SetParent(store.transform);
        dialog.AddComponent<Animator>();
        dialog.AddComponent<CanvasGroup>();
        StateMachine machine = dialog.AddComponent<StateMachine>();
        GameObject main = new GameObject("MainMenu");
        main.transform.SetParent(dialog.transform);
        main.AddComponent<CanvasGroup>();
        for (int i = 0; i < 3; i++) new GameObject("Button" + i).AddComponent<UnityEngine.UI.Image>().transform.SetParent(main.transform);
        StoreModeSelect mode = Set(Set(dialog.AddComponent<StoreModeSelect>(), "omniUI", store), "menuDialog", main);
        BaseModeLocked locked = Set(dialog.AddComponent<BaseModeLocked>(), "omniUI", store);
        // Lock and Unlock switch between the two states; mode select is the start.
        Transitions(mode, "Lock", "BaseModeLocked");
        Transitions(locked, "Unlock", "StoreModeSelect");
        Set(Fill(mode), "menuButtons", ((StoreModeSelect.MenuButton[])Get(mode, "menuButtons")).Take(3).ToArray());
        StateList(machine, mode, mode, locked);
        return dialog;
    }

    /// <summary>The main camera's parts the hive uses: effects, shared data, shake and its follow states.</summary>
    internal static GameObject CameraParts(GameObject camera)
    {
        foreach (Type t in new[] { typeof(UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration), typeof(UnityStandardAssets.ImageEffects.MotionBlur), typeof(UnityStandardAssets.ImageEffects.Fisheye), typeof(CameraSharedData), typeof(Shake) })
            camera.AddComponent(t);
        StateMachine cameraMachine = camera.AddComponent<StateMachine>();
        // Averaging is the start state; "Store" moves to the boundless follow and
        // "FollowAveragingTargets" moves back.
        FollowAveragingTargets average = Add<FollowAveragingTargets>(camera, "Store", "FollowTargetBoundless");
        FollowTargetBoundless store = Add<FollowTargetBoundless>(camera, "FollowAveragingTargets", "FollowAveragingTargets");
        StateList(cameraMachine, average, average, store);
        return camera;
    }

    /// <summary>A profile owning the hive's default weapon, bomb and utility.</summary>
    internal static ProfileData Equip(ProfileData profile)
    {
        // The private equipment list is changed in place; the names match the supplier tables'
        // entries in BuildHive.
        List<ProfileEquipmentData> owned = (List<ProfileEquipmentData>)Get(profile, "equipment");
        owned.Add(new ProfileEquipmentData("PulseRifle", "Pulse Rifle", EQUIPMENT_TYPE.weapon, 1, 1, 0, true));
        owned.Add(new ProfileEquipmentData("Standard", "Standard", EQUIPMENT_TYPE.bomb, 1, 1, 0, true));
        owned.Add(new ProfileEquipmentData("BombBandolier", "Bomb Bandolier", EQUIPMENT_TYPE.utility, 1, 1, 0, true));
        return profile;
    }

    /// <summary>The boot object as the Logos scene leaves it, with the given players signed in.</summary>
    void Boot(int players)
    {
        GameObject camera = EngineHost.NewPrefab("Main Camera");
        // Orthographic size 4.5 on the camera prefab the manager instantiates.
        camera.AddComponent<Camera>().orthographicSize = 4.5f;
        Set(game, "mainCameraPrefab", CameraParts(camera));
        Set(game, "dialogueUI", game.gameObject.AddComponent<DialogueUI>());
        game.gameObject.AddComponent<SteamAchievements>();
        game.gameObject.AddComponent<SteamLeaderboards>();
        game.gameObject.AddComponent<SteamGameManager>();
        // Initialized straight away rather than by a frame.
        Singleton<SteamGameManager>.Instance.Initialize();
        game.gameObject.AddComponent<MenuHighlight>();
        GameObject fade = new GameObject("Fade");
        fade.transform.SetParent(game.transform);
        Set(game, "universalFadeUI", fade.AddComponent<FadeUI>());
        // Each loaded scene gets an inactive root named after it whose SceneContainer is set up
        // before activation, so it wakes with its name and objects container in place.
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            GameObject root = new GameObject(scene.name);
            root.SetActive(false);
            SceneContainer container = root.AddComponent<SceneContainer>();
            Set(container, "sceneName", scene.name);
            Set(container, "objectsContainer", new GameObject("Objects"));
            ((GameObject)Get(container, "objectsContainer")).transform.SetParent(root.transform);
            root.SetActive(true);
        };
        // Players 0 to n-1, each with the input player of the same number, a profile "P" plus
        // number owning the default items, and a palette.
        for (int i = 0; i < players; i++)
        {
            PlayerDescription pd = new PlayerDescription(i, new NetPlayer(i, Rewired.ReInput.players.GetPlayer(i)));
            pd.Profile = Equip(new ProfileData("P" + i));
            pd.palette = new GameObject("Palette" + i).AddComponent<PlayerPalette>();
            game.SetPlayerDescription(pd);
        }
        // Only errors and exceptions are kept, with their stack traces.
        Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Error || type == LogType.Exception) errors.Add(text + " " + stack); };
    }

    /// <summary>The Hive scene: the level state machine and shared data, AI, UI, suppliers, player and backpack prefabs.</summary>
    internal static StateMachine BuildHive(Transform parent = null)
    {
        // The root stays inactive until the end so no component wakes before its fields are set.
        GameObject root = new GameObject("Hive");
        root.SetActive(false);
        root.transform.SetParent(parent, false);
        GameObject ai = new GameObject("AIManager");
        ai.transform.SetParent(root.transform);
        // Five divisors, read by depth.
        Set(Add<AIManager>(ai), "depthDifficultyDivisors", new float[] { 2, 2, 2, 2, 2 });
        Set(ai.GetComponent<AIManager>(), "enemies", new Enemy[0]);
        Add<HiveThreat>(ai);
        StateMachine waves = ai.AddComponent<StateMachine>();
        ai.AddComponent<WavesSharedData>();
        // All four wave states share one list: each Start* message leads to the wave state named
        // after it.
        string[] starts = { "StartWait", "WaitingWave", "StartPressure", "PressuredWave", "StartSwarm", "SwarmingWave", "StartPause", "PausedWave" };
        State waiting = Add<WaitingWave>(ai, starts), pressured = Add<PressuredWave>(ai, starts), swarming = Add<SwarmingWave>(ai, starts), pausedWave = Add<PausedWave>(ai, starts);
        StateList(waves, waiting, waiting, pressured, swarming, pausedWave);
        GameObject ui = new GameObject("GameUI");
        ui.transform.SetParent(root.transform);
        ui.AddComponent<Canvas>();
        GameUIController gameUI = Add<GameUIController>(ui);
        Fill(gameUI.PauseUI.gameObject.AddComponent<SettingsController>());
        EvaluationHeaderUIController header = (EvaluationHeaderUIController)Get(gameUI.evaluationUI, "headerUI");
        // Eleven stat rows replace the header's stats.
        Set(header, "stats", Enumerable.Range(0, 11).Select(i => (EvaluationHeaderUIController.StatRow)Make(header.transform, typeof(EvaluationHeaderUIController.StatRow), "Row" + i, 1)).ToArray());
        // Every store component gets a dialog of its own.
        foreach (OmniUIController store in gameUI.storeUIComponents) store.dialogs = new[] { StoreDialog(store) };
        gameUI.PauseUI.gameObject.SetActive(false);
        gameUI.UploadUI.gameObject.SetActive(false);
        GameObject suppliers = new GameObject("Suppliers");
        suppliers.transform.SetParent(root.transform);
        WeaponSupplier weapons = suppliers.AddComponent<WeaponSupplier>();
        PulseRifleProjectile bullet = Prefab<PulseRifleProjectile>("PulseRifleShot");
        bullet.poolSize = 2;
        LaunchThrownWeaponProjectile bomb = Prefab<LaunchThrownWeaponProjectile>("StandardBomb");
        bomb.poolSize = 2;
        // The pattern table holds two entries, PulseRifleLevel1 and Thrown.
        WeaponTypeHashTable patterns = Table<WeaponTypeHashTable, WeaponSupplier.eWeaponTypes, GameObject>(WeaponSupplier.eWeaponTypes.PulseRifleLevel1, Prefab<PulseRifle>("PulseRifle").gameObject);
        patterns.keyList.Add(WeaponSupplier.eWeaponTypes.Thrown);
        patterns.valueList.Add(Prefab<LaunchThrownWeapon>("Thrown").gameObject);
        Set(weapons, "allPatterns", patterns);
        Set(weapons, "allBulletTypes", Table<WeaponTypeHashTable, WeaponSupplier.eWeaponTypes, GameObject>(WeaponSupplier.eWeaponTypes.PulseRifleLevel1, bullet.gameObject));
        Set(weapons, "allBombTypes", Table<BombTypeHashTable, WeaponSupplier.eBombTypes, LaunchThrownWeaponProjectile>(WeaponSupplier.eBombTypes.Standard, bomb));
        weapons.equipmentData = new List<EquipmentData> { Equipment("PulseRifle", EQUIPMENT_TYPE.weapon), Equipment("Standard", EQUIPMENT_TYPE.bomb) };
        UtilitySupplier utilities = suppliers.AddComponent<UtilitySupplier>();
        utilities.equipmentData = new List<EquipmentData> { Equipment("BombBandolier", EQUIPMENT_TYPE.utility) };
        Set(utilities, "allUtilityTypes", Table<UtilityTypeHashTable, UtilitySupplier.eUtilityTypes, Utility>(UtilitySupplier.eUtilityTypes.BombBandolier, Prefab<BombBandolier>("BombBandolier")));
        NameGenerator names = suppliers.AddComponent<NameGenerator>();
        // Name lists are loaded from "Names/female", "Names/male", "Names/unisex" and
        // "Names/robot".
        foreach (string sex in new[] { "female", "male", "unisex", "robot" }) Set(names, sex + "NamesPath", "Names/" + sex);
        RelicSupplier relics = Fill(suppliers.AddComponent<RelicSupplier>());
        suppliers.AddComponent<NPCSupplier>();
        SkinSupplier skins = Fill(suppliers.AddComponent<SkinSupplier>());

        GameObject player = EngineHost.NewPrefab("Player");
        // The player prefab starts in PlayerPausedGame with every listed component added.
        StateMachine playerMachine = player.AddComponent<StateMachine>();
        PlayerPausedGame paused = Add<PlayerPausedGame>(player);
        foreach (Type t in new[] { typeof(PlayerSharedData), typeof(BoxCollider2D), typeof(Phys2dCollision), typeof(Health), typeof(ReturnToBackpack), typeof(Phys2dSharedData), typeof(UtilityManager), typeof(InputWeaponManager), typeof(MasterAnimator), typeof(JetpackSharedData), typeof(PlayerBackpack), typeof(CheckForModification), typeof(GooManager), typeof(PlayerPaletteController), typeof(PlayerDeathState), typeof(CheckForInput), typeof(PlayerBonusController), typeof(PlayerStats) })
            Fill(player.AddComponent(t));
        StateList(playerMachine, paused, paused);

        GameObject backpack = EngineHost.NewPrefab("Backpack");
        StateMachine backpackMachine = backpack.AddComponent<StateMachine>();
        BackpackIdle backpackIdle = Add<BackpackIdle>(backpack);
        foreach (Type t in new[] { typeof(Health), typeof(CheckForModification), typeof(Animator), typeof(BoxCollider2D), typeof(Rigidbody2DExtended), typeof(BackpackController) })
            Fill(backpack.AddComponent(t));
        StateList(backpackMachine, backpackIdle, backpackIdle);

        StateMachine level = new GameObject("Level").GetComponent<Transform>().gameObject.AddComponent<StateMachine>();
        GameObject go = level.gameObject;
        go.transform.SetParent(root.transform);
        InitLevelSharedData data = Add<InitLevelSharedData>(go);
        StatsManager stats = go.AddComponent<StatsManager>();
        Set(stats, "gooScoreValue", 1);
        // A char plus a string gives field names such as "fScorePerLevel": letter i gets i * 10
        // score and i * 5 bonus goo, so 'b', at index 4, gets 40 and 20.
        for (int i = 0; i < 8; i++) { Set(stats, "fedcbasp"[i] + "ScorePerLevel", i * 10); Set(stats, "fedcbasp"[i] + "BonusGooAmt", i * 5); }
        foreach (Type t in new[] { typeof(OutOfBounds), typeof(CinematicController), typeof(LootManager), typeof(LootDropper), typeof(RelicRoomSharedData) })
            Fill(go.AddComponent(t));
        // InitLevel starts and moves to IdleLevel on "Finished"; each later state lists its
        // message and target pairs.
        InitLevel init = Add<InitLevel>(go, "Finished", "IdleLevel");
        State idle = Add<IdleLevel>(go, "LevelCompleted", "TransitionRoom", "BuildRelicRoom", "BuildRelicRoom", "MissionFailed", "EndOfMission");
        State transition = Add<TransitionRoom>(go, "RebuildLevel", "RebuildLevel", "HiveCompleted", "EndOfMission");
        Set(Get(transition, "countdownUI"), "startingCountdown", 1);
        State rebuild = Add<RebuildLevel>(go, "Finished", "IdleLevel", "Cinematic", "LevelCinematic");
        State cinematic = Add<LevelCinematic>(go, "Resume", "IdleLevel");
        State buildRelic = Add<BuildRelicRoom>(go, "Finished", "IdleRelicRoom");
        State idleRelic = Add<IdleRelicRoom>(go, "ExitRelicRoom", "ExitRelicRoom", "MissionFailed", "EndOfMission");
        State exitRelic = Add<ExitRelicRoom>(go, "Finished", "IdleLevel");
        State end = Add<EndOfMission>(go);
        StateList(level, init, init, idle, transition, rebuild, cinematic, buildRelic, idleRelic, exitRelic, end);
        Set(data, "playerPrefab", player);
        Set(data, "backpackPrefab", backpack);
        Set(data, "weaponSupplier", weapons);
        Set(data, "utilitySupplier", utilities);
        Set(data, "relicSupplier", relics);
        Set(data, "skinSupplier", skins);
        Set(data, "nameGenerator", names);
        Set(data, "gameUI", ui.GetComponent<GameUIController>());
        Set(data, "aiManager", ai.GetComponent<AIManager>());
        Set(data, "bossEveryLevel", 3);
        Set(data, "borderDepth", 1);
        Set(data, "levelPalettes", new[] { Palette(LevelPalette.PALETTE_TYPE.crystal) });
        // Pause and upload menus, including inactive children, are turned off in the root and both
        // prefabs.
        foreach (GameObject part in new[] { root, player, backpack })
            foreach (Component menu in part.GetComponentsInChildren<PauseUIController>(true).Concat<Component>(part.GetComponentsInChildren<LeaderboardsUploadUIController>(true)))
                menu.gameObject.SetActive(false);
        // Activation comes last, once every field of the shared data is set.
        root.SetActive(true);
        return level;
    }

    [Fact]
    public void GeneratorBuildsOneLayoutPerSeedAndRefusesMissingLists()
    {
        LevelPalette palette = Palette(LevelPalette.PALETTE_TYPE.crystal);
        // The same seed rebuilds the same layout string and another seed builds a different one.
        string first = Layout(palette, 7, out LevelGenerator generator);
        Assert.Equal(first, Layout(palette, 7, out _));
        Assert.NotEqual(first, Layout(palette, 5, out _));
        Assert.StartsWith("enterTile", generator.EntranceTile.name);
        Assert.StartsWith("exitTile", generator.ExitTile.name);
        Assert.NotEmpty(generator.thisLevel.GetComponentsInChildren<BoxCollider2D>());
        // Generating the level sets HiveLoaded on the net controller.
        Assert.True(NetControllerImpl.Instance.HiveLoaded);

        LevelGenerator refused = new LevelGenerator();
        // A missing module list, an empty one and an obstacle list holding only its size are each
        // refused with false.
        Assert.False(refused.ParseTextAssets(List("ModuleLists/None"), List("ObstacleLists/CrystalCaverns/Rocks")));
        Assert.False(refused.ParseModuleList(new TextAsset("")));
        Assert.False(refused.ParseObstacleList(new TextAsset("3\n2")));
    }

    /// <summary>Boots, builds the Hive scene, runs InitLevel until the level machine leaves it and lets the pod out.</summary>
    void StartHive(int players, int seed = 7)
    {
        // The seed comes before Boot so every random draw in building the hive is repeatable.
        NetRandom.seed = seed;
        Boot(players);
        data = (level = BuildHive()).GetComponent<InitLevelSharedData>();
        // At most 30 frames for InitLevel; the assertion message shows any collected errors.
        Assert.True(EngineHost.RunUntil(() => level.CurrentStateName != "InitLevel", 30), string.Join("\n", errors));
        Assert.All(game.AllPlayerDescriptions, pd => Assert.NotNull(pd.Player.transform.parent));
        data.startPoint.GetComponentInChildren<EnterDoor>().ReleasePlayers(); // the pod-crash clip's event
        Assert.True(EngineHost.RunUntil(() => AudioController.MusicEvent != null, 600)); // the hive music starts 3 s in
    }

    [Fact]
    public void StartingAHiveSpawnsThePlayersBuildsTheFloorAndGoesIdle()
    {
        StartHive(2);
        // Both players carry the default pulse rifle, standard bomb and bandolier.
        Assert.Equal("IdleLevel", level.CurrentStateName);
        foreach (PlayerDescription pd in game.AllPlayerDescriptions)
        {
            Assert.Equal("Player " + (pd.playerNumber + 1), pd.Player.name);
            Assert.IsType<PulseRifle>(pd.PlayerSharedData.WeaponManager.CurrentWeapon);
            Assert.Equal("StandardBomb", pd.PlayerSharedData.WeaponManager.CurrentThrownWeapon.AmmoType.name);
            Assert.IsType<BombBandolier>(pd.PlayerSharedData.UtilityManager.CurrentUtility);
        }
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<PlayerSharedData>().Length);
        Assert.Same(data.startPoint, data.EntranceDoors.Single());
        Assert.Equal(6, data.numOfModulesWide * data.numOfModulesHigh);
        // The transition room is built at x = -500 with the four player markers from the palette.
        Assert.True(data.TransitionRoom.Container.transform.position.x == -500 && data.TransitionRoom.PlayerMarkers.Count == 4);
        Assert.Same(data, HiveManager.Instance.LevelSharedData);
        // A node with randomizeNPC off spawns its specificNPC (the first, which is not random).
        GameObject npcs = new GameObject("NPCs"), crew = Blank("Crew");
        // Built inactive so its NPC table is in place before it wakes.
        npcs.SetActive(false);
        Set(crew.AddComponent<NPC>(), "canBeRandom", false);
        Set(npcs.AddComponent<NPCSupplier>(), "allNPCTypes", Table<NPCHashTable, NPCSupplier.eNPC, GameObject>(NPCSupplier.eNPC.GenSurMal5, crew));
        npcs.SetActive(true);
        NPCNode node = Set(new GameObject("NPCNode", typeof(SpriteRenderer)).AddComponent<NPCNode>(), "randomizeNPC", false);
        node.Initialize();
        Assert.NotNull(node.GetComponentInChildren<NPC>());
        Assert.Empty(errors);
    }

    /// <summary>Completes the floor, votes in the transition room (each player at its own marker) and waits for the next floor's first state.</summary>
    void NextFloor(string state = "IdleLevel")
    {
        // The current state's private canInput must turn true before votes count; every player
        // then stands on the marker with its own number.
        level.ReceiveMessage("LevelCompleted");
        Assert.True(EngineHost.RunUntil(() => (bool)Get(level.CurrentState, "canInput"), 600), string.Join("\n", errors));
        AssertPlayersAt(pd => data.TransitionRoom.PlayerMarkers.Single(m => m.Identifier == pd.playerNumber).gameObject);
        // Every player votes yes, which moves the level on.
        foreach (PlayerDescription pd in game.AllPlayerDescriptions) PlayerVotingManager.Instance.Vote(pd.playerNumber, true);
        Assert.True(EngineHost.RunUntil(() => level.CurrentStateName == state, 900), string.Join("\n", errors));
    }

    /// <summary>
    /// Only x and y are compared.
    /// </summary>
    void AssertPlayersAt(Func<PlayerDescription, GameObject> place)
    {
        foreach (PlayerDescription pd in game.AllPlayerDescriptions)
            Assert.Equal((Vector2)place(pd).transform.position, (Vector2)pd.Player.transform.position);
    }

    /// <summary>The evaluation clip's events, then the host's Accept.</summary>
    void Accept()
    {
        // Player 0's Accept is held for two frames, then released.
        data.GameUI.evaluationUI.DisplayTeam();
        data.GameUI.evaluationUI.DisplayPlayers();
        data.GameUI.evaluationUI.DisplayMemorialWall();
        Rewired.ReInput.players.GetPlayer(0).SetButton("Accept", true);
        EngineHost.RunFrames(2);
        Rewired.ReInput.players.GetPlayer(0).SetButton("Accept", false);
    }

    [Fact]
    public void VotingBuildsTheFloorsTheRulesPickAndTheCampaignHiveEndsOnItsMap()
    {
        HiveManager.Instance.HiveDepth = 5; // a campaign queen hive, as the map's jump sets it
        HiveManager.Instance.HasQueen = true;
        game.GameType = GAME_TYPE.Campaign;
        StartHive(4);
        game.HostDescription.Profile.campaignData = new HiveJump.Campaign.CampaignData { validData = true, campaignLevel = 2 }; // the saved campaign the map jumped from
        // A boss every second floor and a short ambush, so the ambush floor ends within the frame
        // limits.
        Set(data, "bossEveryLevel", 2);
        Set(data, "ambushWarningTime", 0.5f);
        Set(data, "ambushTime", 1);
        data.BossLevelChance = 0; // floor 2 rolls an ambush
        GameObject firstFloor = data.thisLevel;
        NextFloor();
        Assert.Equal(LEVEL_TYPE.Ambush, data.CurrentLevelType);
        // The old floor object is destroyed and a new one exists.
        Assert.True(firstFloor == null && data.thisLevel != null);
        AssertPlayersAt(pd => data.startPoint);
        ExitDoor exit = data.ExitDoors.Single().GetComponentInChildren<ExitDoor>(true);
        // While the ambush runs, the AI is in SwarmingWave and the exit stays shut; it opens when
        // the ambush ends.
        Assert.True(EngineHost.RunUntil(() => HiveManager.Instance.AmbushActive, 60));
        Assert.Equal("SwarmingWave", data.AIManager.GetComponent<StateMachine>().CurrentStateName);
        Assert.False(exit.Open);
        Assert.True(EngineHost.RunUntil(() => !HiveManager.Instance.AmbushActive, 90));
        Assert.True(exit.Open);

        NextFloor();
        // The third floor is a normal hive floor, and each player has one ambush survived.
        Assert.Equal(3, data.CurrentLevel);
        Assert.Equal(LEVEL_TYPE.Hive, data.CurrentLevelType);
        Assert.All(game.AllPlayerDescriptions, pd => Assert.Equal(1, pd.Profile.Stats.AmbushesSurvived));
        AssertPlayersAt(pd => data.startPoint);

        // A chance of 100 makes the next floor a boss floor, where players stand on the level's
        // own markers.
        data.BossLevelChance = 100;
        NextFloor();
        Assert.Equal(LEVEL_TYPE.Boss, data.CurrentLevelType);
        AssertPlayersAt(pd => data.PlayerMarkers[pd.playerNumber].gameObject);

        // The queen's floor ends in LevelCinematic instead of IdleLevel.
        NextFloor("LevelCinematic");
        Assert.Equal(LEVEL_TYPE.Queen, data.CurrentLevelType);
        Assert.Equal(LightingPalette.LightType.Queen, data.currentLightType);
        Assert.True(HiveManager.Instance.CinematicInProgress);
        AssertPlayersAt(pd => data.PlayerMarkers[pd.playerNumber].gameObject);

        // Resume leaves the cinematic, then LevelCompleted ends the mission.
        level.ReceiveMessage("Resume"); // the queen cinematic's end; the capture completes the floor
        level.ReceiveMessage("LevelCompleted");
        Assert.True(EngineHost.RunUntil(() => level.CurrentStateName == "EndOfMission" && data.GameUI.evaluationUI.Displayed, 600), string.Join("\n", errors));
        Assert.True(data.StatsManager.won);
        Accept();
        // Accept loads "Campaign 2", the campaign level set on the host's profile.
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetSceneByName("Campaign 2").isLoaded, 600), string.Join("\n", errors));
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    [Fact]
    public void HoldingAcceptAtADoorOnlineRecallsEachTime()
    {
        StartHive(2);
        PlayerDescription me = game.AllPlayerDescriptions[0];
        // The tag "RelicDoor" marks the block placed on the player as a door; the player is given
        // a backpack.
        ReturnToBackpack mark = me.PlayerSharedData.ReturnToBackpack; // a player not local to this session marks itself
        me.PlayerSharedData.PlayerBackpack.HasBackpack = true;
        Block("Door", me.Player.transform.position.x, me.Player.transform.position.y, 4, 4, "RelicDoor");
        // Online is switched on only here and switched back in finally, so a failure never leaves
        // other tests online.
        draterex.net.NetCore.isOnline = true;
        try
        {
            // Each of two rounds holds Accept: after 30 frames the player is marked, the mark
            // clears when the recall completes, and Accept is released before the next round.
            for (int recall = 0; recall < 2; recall++)
            {
                Rewired.ReInput.players.GetPlayer(0).SetButton("Accept", true);
                EngineHost.RunFrames(30);
                Assert.True(mark.MarkedToTeleport, "recall " + recall);
                Assert.True(EngineHost.RunUntil(() => !mark.MarkedToTeleport, 600)); // held the full time: the recall completes
                Rewired.ReInput.players.GetPlayer(0).SetButton("Accept", false);
                EngineHost.RunFrames(2);
            }
        }
        finally { draterex.net.NetCore.isOnline = false; }
    }

    [Fact]
    public void RelicDoorBuildsTheRelicRoomWithItsModifierAndLeavingRestoresTheHive()
    {
        // Seed 3, a layout with one relic room door.
        StartHive(2, 3);
        GameObject hive = data.thisLevel;
        RelicRoomDoor door = data.RelicRoomDoors.Single().GetComponent<RelicRoomDoor>();
        data.OpenRelicRoom(door); // what a player's input at the door does offline (CheckForInput)
        Assert.True(EngineHost.RunUntil(() => level.CurrentStateName == "IdleRelicRoom", 600), string.Join("\n", errors));
        // The relic room is built at y = -150 with dark lighting, and its door is locked.
        Assert.Equal(LEVEL_TYPE.Relic, data.CurrentLevelType);
        Assert.True(data.thisLevel != hive && hive != null);
        Assert.Equal(-150, data.thisLevel.transform.position.y);
        Assert.Equal(LightingPalette.LightType.Dark, data.currentLightType);
        Assert.True(door.isLocked);
        // A chest that spawns no loot still beams its relic out.
        GameObject relic = Blank("Relic");
        Fill(Set(relic.AddComponent<RelicData>(), "description", "CountdownDescription"));
        Set(data.GameUI.PauseUI, "relicIconPrefab", Fill(Blank("Icon").AddComponent<RelicIcon>()).gameObject);
        TreasureChest chest = Set(Set(new GameObject("Chest").AddComponent<TreasureChest>(), "treasure", relic), "beamOut", Fill(Blank("Beam").AddComponent<BeamOut>()).gameObject);
        Set(Get(Fill(chest), "uiIndicator"), "target", null);
        chest.Activate();
        // The treasure reference is cleared once the relic has beamed out.
        Assert.True(EngineHost.RunUntil(() => (GameObject)Get(chest, "currentTreasure") == null, 600), string.Join("\n", errors));

        level.ReceiveMessage("ExitRelicRoom");
        Assert.True(EngineHost.RunUntil(() => level.CurrentStateName == "IdleLevel", 600), string.Join("\n", errors));
        // Leaving restores the same hive object and normal lighting and puts players at the door.
        Assert.Same(hive, data.thisLevel);
        Assert.Equal(LEVEL_TYPE.Hive, data.CurrentLevelType);
        Assert.Equal(LightingPalette.LightType.Normal, data.currentLightType);
        foreach (PlayerDescription pd in game.AllPlayerDescriptions)
            Assert.Equal((Vector2)door.transform.position, (Vector2)pd.Player.transform.position);
        Assert.Empty(errors);
    }

    [Fact]
    public void EndOfMissionScoresTheTeamUploadsTheChallengeScoreSavesTheProfilesAndAcceptLoadsTheMainMenu()
    {
        // One floor, so completing it ends the mission.
        HiveManager.Instance.HiveDepth = 1; // as the menus set a one-floor hive
        string file = System.IO.Path.Combine(SaveDir, "daily.txt");
        System.IO.File.WriteAllText(file, "7\n2024-05-01"); // the challenge server's seed and start date
        // Set returns its target, so the key, server path, type and duration are chained; the
        // server path is a file URI to the local file.
        Challenge daily = Set(Set(Set(Set(new Challenge(), "key", "Daily"), "serverPath", "file://" + file), "type", Challenge.TYPE.Starter), "duration", Challenge.DURATION.Daily);
        daily.Update(7, new DateTime(2024, 5, 1)); // as the challenge menu does before the loadout
        Set(game, "challenges", new[] { daily });
        game.CurrentChallenge = daily;
        game.GameType = GAME_TYPE.Challenge;
        StartHive(2);
        foreach (PlayerDescription pd in game.AllPlayerDescriptions)
        {
            // Each player gets 20 goo, both held and accumulated.
            pd.PlayerSharedData.GooManager.goo = 20; // goo picked up on the floor
            Set(pd.PlayerSharedData.GooManager, "totalAccumulatedGoo", 20);
        }
        level.ReceiveMessage("LevelCompleted");
        Assert.True(EngineHost.RunUntil(() => level.CurrentStateName == "EndOfMission" && data.GameUI.evaluationUI.Displayed, 600), string.Join("\n", errors));
        // 40 and 20 equal 'b''s per-level score and bonus goo from BuildHive.
        Assert.Equal("40", data.StatsManager.Score);
        Assert.Equal('B', data.StatsManager.Rank);
        Assert.Equal("20", data.StatsManager.BonusGoo);
        Assert.True(HiveManager.Instance.JumpSuccess);

        // The upload starts with the evaluation and must finish before the leaderboard is read.
        Assert.True(data.GameUI.UploadUI.IsUploading);
        Assert.True(EngineHost.RunUntil(() => !data.GameUI.UploadUI.IsUploading, 600), string.Join("\n", errors));
        Steamworks.LeaderboardEntry_t entry = default;
        int[] details = new int[2];
        // The downloaded entry's score and second detail are copied out, after two frames let the
        // callback run.
        Singleton<SteamLeaderboards>.Instance.CheckIfUserIsInLeaderboard(daily, r => Steamworks.SteamUserStats.GetDownloadedLeaderboardEntry(r.m_hSteamLeaderboardEntries, 0, out entry, details, 2));
        EngineHost.RunFrames(2);
        Assert.Equal(40, entry.m_nScore);
        Assert.Equal(1, details[1]); // the depth reached; details[0] is the mission time in ms

        Accept();
        // Accept loads MainMenu; profiles gain the goo and a mission won, P1's profile is written
        // and the level data is cleared.
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetSceneByName("MainMenu").isLoaded, 600), string.Join("\n", errors));
        Assert.All(game.AllPlayerDescriptions, pd => Assert.Equal(20, pd.Profile.Goo));
        Assert.All(game.AllPlayerDescriptions, pd => Assert.Equal(1, pd.Profile.Stats.MissionsWon));
        Assert.True(System.IO.File.Exists(System.IO.Path.Combine(SaveDir, "Profiles", "P1.json")));
        Assert.Null(HiveManager.Instance.LevelSharedData);
    }
}
