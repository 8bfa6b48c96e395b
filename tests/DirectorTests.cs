/*
 * Tests drive the enemy director through a scripted engine host. Boot builds the game manager with
 * its camera, the level object with alert and vignette UI, and one player. Director lays a tile
 * floor with one spawner, builds three enemy kinds and the AIManager with hive threat and four
 * wave states, then runs InitLevel's steps. Each test calls Boot before Director, because Director
 * writes into the level data Boot created and uses the InitLevel Boot handed to HiveManager.
 * Errors logged after Boot are collected, and each test asserts there are none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The AI director — spawners, the waves machine, hive threat and rushes.</summary>
public class DirectorTests : EngineTest
{
    GameInfoManager game;
    InitLevelSharedData level;
    AlertUI alert;
    /// <summary>
    /// Filled by the log hook at the end of Boot with the text and stack of each error or
    /// exception.
    /// </summary>
    readonly List<string> errors = new List<string>();
    /// <summary>
    /// Shared by the path runners and the leader data as the mask they check ground against.
    /// </summary>
    static readonly LayerMask ground = LayerMask.GetMask("Ground");

    /// <summary>The boot object with its camera (shake), the level object with its alert and vignette UI, and one player.</summary>
    void Boot()
    {
        // A fixed seed makes the random draws behind wave switches and spawns repeat the same way
        // on every run.
        NetRandom.seed = 3;
        GameObject camera = EngineHost.NewPrefab("Main Camera");
        foreach (Type t in new[] { typeof(Camera), typeof(UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration), typeof(UnityStandardAssets.ImageEffects.MotionBlur), typeof(UnityStandardAssets.ImageEffects.Fisheye), typeof(CameraSharedData), typeof(FollowAveragingTargets), typeof(Shake) })
            camera.AddComponent(t);
        GameObject boot = new GameObject("GameInfoManager");
        // Unity does not wake components on an inactive object, so the fields set below are
        // already in place when SetActive(true) runs.
        boot.SetActive(false);
        game = boot.AddComponent<GameInfoManager>();
        boot.AddComponent<MenuHighlight>();
        boot.AddComponent<SteamAchievements>();
        Set(game, "netController", Child(boot, "NetController").AddComponent<NetControllerImpl>());
        Set(game, "mainCameraPrefab", camera);
        Set(game, "dialogueUI", boot.AddComponent<DialogueUI>());
        boot.SetActive(true);
        // Initialize runs before settings are assigned, and one frame is run afterwards so the
        // camera and manager finish their first update.
        game.Initialize();
        game.GameSettings = new GameSettingsData();
        EngineHost.RunFrame();

        GameObject levelObject = new GameObject("Level");
        // The level's state machine is disabled, so it gets no updates during the frames the tests
        // run.
        levelObject.AddComponent<StateMachine>().enabled = false;
        level = levelObject.AddComponent<InitLevelSharedData>();
        GameUIController gameUI = Child(levelObject, "GameUI").AddComponent<GameUIController>();
        alert = Child(gameUI.gameObject, "Alert").AddComponent<AlertUI>();
        alert.gameObject.AddComponent<Animator>();
        // Set returns its target, which lets calls chain. The alert gets a description text, a
        // timer text and a 5-second default display time.
        Set(Set(Set(alert, "description", Child(alert.gameObject, "Text").AddComponent<Text>()), "timer", Child(alert.gameObject, "Timer").AddComponent<Text>()), "defaultDisplayTime", 5f);
        alert.Initialize();
        VignetteEffects vignette = Child(gameUI.gameObject, "Vignette").AddComponent<VignetteEffects>();
        vignette.vignette = Child(vignette.gameObject, "Image").AddComponent<Image>();
        vignette.vignette.gameObject.SetActive(false);
        Set(Set(gameUI, "alertUI", alert), "vignette", vignette);
        Set(level, "gameUI", gameUI);
        // Clearing the singleton drops state from earlier tests. Initialize then binds a fresh
        // InitLevel, which Director later reads as HiveManager.Instance.InitLevel.
        HiveManager.Instance.Clear();
        HiveManager.Instance.Initialize(levelObject.AddComponent<InitLevel>(), null);

        // The player sits on the Player layer, which is the layer in the mask each leader uses as
        // targetLayers.
        GameObject player = Block("Player 1", 14, -3.5f, 1, 2, "Player");
        player.tag = "Player";
        player.AddComponent<Health>().spriteRenderers = new SpriteRenderer[0];
        player.AddComponent<PlayerStats>();
        PlayerDescription pd = new PlayerDescription(0, NetPlayer.Players[0]) { Profile = new ProfileData("Ann"), Player = player };
        game.SetPlayerDescription(pd);
        pd.PlayerSharedData = player.AddComponent<PlayerSharedData>();
        pd.PlayerSharedData.Initialize(pd);
        // The hook is added last, so errors raised while booting are not recorded.
        Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Error || type == LogType.Exception) errors.Add(text + " " + stack); };
    }

    /// <summary>A soldier-bodied enemy of the given type and rank: a leader prefab walking paths and its bug.</summary>
    static Enemy Enemy(ENEMY_TYPE type, ENEMY_RANK rank)
    {
        // Prefab names come from the enum names, for example Soldier and Regular give
        // "SoldierBugRegular".
        GameObject bug = EngineHost.NewPrefab(type + "Bug" + rank);
        SpriteRenderer sprite = Child(bug, "Sprite").AddComponent<SpriteRenderer>();
        sprite.sharedMaterial = new Material(Shader.Find("Sprites/Default"));
        sprite.gameObject.AddComponent<Animator>();
        bug.AddComponent<Bug>();
        BugIdle idle = bug.AddComponent<BugIdle>();
        Transitions(idle);
        // The bug's machine holds only the idle state, which is also its start state.
        StateList(bug.AddComponent<StateMachine>(), idle, idle);

        GameObject leader = EngineHost.NewPrefab(type + "Leader" + rank);
        leader.layer = LayerMask.NameToLayer("Leader");
        leader.AddComponent<BoxCollider2D>();
        Set(Set(Set(leader.AddComponent<PlatformerPathRunner>(), "checkAgainst", ground), "jumpDistanceCheck", 4f), "updateThreshold", 0.1f);
        SoldierLeaderData data = leader.AddComponent<SoldierLeaderData>();
        Set(data, "enemyType", type);
        Set(data, "enemyRank", rank);
        // One bug per leader, which the rush test later reads back as BugCount 1.
        Set(data, "defaultBugCount", 1);
        Set(data, "checkAgainst", ground);
        Set(data, "targetLayers", (LayerMask)LayerMask.GetMask("Player"));
        LeaderIdle wait = leader.AddComponent<LeaderIdle>();
        TrackTargetPlatformer track = leader.AddComponent<TrackTargetPlatformer>();
        // Idle moves to tracking on "Tracking" and tracking returns on "Idle". The machine starts
        // idle.
        Transitions(wait, "Tracking", "TrackTargetPlatformer");
        Transitions(track, "Idle", "LeaderIdle");
        StateList(leader.AddComponent<StateMachine>(), wait, wait, track);

        Enemy enemy = new Enemy();
        // Fields are set by name. Pool sizes of 1 allow one leader and one bug of each kind.
        foreach ((string f, object v) in new (string, object)[] { ("type", type), ("rank", rank), ("isStateBased", true), ("leaderPrefab", leader), ("leaderPoolSize", 1), ("bugPrefab", bug), ("bugPoolSize", 1) })
            Set(enemy, f, v);
        return enemy;
    }

    /// <summary>The Hive scene's AIManager object (AIManager, HiveThreat, the waves machine) over a floor of tagged
    /// tiles with one spawner, then InitLevel's steps: Initialize, the path environment and Setup.</summary>
    AIManager Director(HiveThreat threat = null)
    {
        GameObject tiles = new GameObject("Tiles");
        // 24 unit tiles at x 0 to 23, matching numOfTilesWide 24 with widthOfTile 1.
        for (int x = 0; x < 24; x++)
        {
            GameObject tile = Block("Tile", x, -5, 1, 1);
            tile.tag = "Ground";
            tile.transform.SetParent(tiles.transform, true);
        }
        GameObject node = new GameObject("Spawner");
        // The spawner stands one row above the floor at y -5.
        node.transform.position = new Vector3(2, -4, 0);
        node.AddComponent<Animator>();
        Set(node.AddComponent<PathRunner>(), "checkAgainst", ground);
        Set(Set(node.AddComponent<PlatformerPathRunner>(), "checkAgainst", ground), "jumpDistanceCheck", 4f);
        BugSpawner spawner = node.AddComponent<BugSpawner>();
        spawner.EnemyType = ENEMY_TYPE.Soldier;
        Set(spawner, "baseTime", 0.5f);
        level.thisLevel = tiles;
        level.widthOfTile = 1;
        level.numOfTilesWide = 24;
        level.numOfTilesHigh = 6;
        level.numOfModulesWide = level.numOfModulesHigh = 1;
        level.DestructibleTiles = new List<GameObject>();
        level.NodeTiles = new List<GameObject> { node };

        GameObject go = new GameObject("AIManager");
        go.SetActive(false);
        AIManager ai = go.AddComponent<AIManager>();
        // Three kinds: a regular soldier, an elite soldier and a regular buzzer. Each bug sprite's
        // material is handed to InitLevel as a lighting material.
        Enemy[] enemies = { Enemy(ENEMY_TYPE.Soldier, ENEMY_RANK.Regular), Enemy(ENEMY_TYPE.Soldier, ENEMY_RANK.Elite), Enemy(ENEMY_TYPE.Buzzer, ENEMY_RANK.Regular) };
        Set(HiveManager.Instance.InitLevel, "lightingMaterials", enemies.Select(e => (UnityEngine.Object)e.BugPrefab.GetComponentInChildren<SpriteRenderer>().sharedMaterial).ToArray());
        Set(ai, "enemies", enemies);
        Set(ai, "enemyHealthPercentages", new float[] { 100, 100, 100, 100 });
        Set(ai, "enemyCounts", new[] { 1, 1, 1, 1 });
        Set(ai, "depthDifficultyDivisors", new float[] { 1, 1, 1, 1, 1 });
        Set(ai, "spawnTimeDivisor", 100f);
        Set(ai, "spawnerRange", new Vector2(0, 50));
        go.AddComponent<HiveThreat>();
        StateMachine waves = go.AddComponent<StateMachine>();
        go.AddComponent<WavesSharedData>();
        // Event and target names come in pairs, and every wave state gets all four pairs, so any
        // wave can switch to any other. The machine starts in WaitingWave.
        string[] starts = { "StartWait", "WaitingWave", "StartPressure", "PressuredWave", "StartSwarm", "SwarmingWave", "StartPause", "PausedWave" };
        State[] states = { go.AddComponent<WaitingWave>(), go.AddComponent<PressuredWave>(), go.AddComponent<SwarmingWave>(), go.AddComponent<PausedWave>() };
        foreach (State s in states) Transitions(s, starts);
        StateList(waves, states[0], states);
        go.SetActive(true);
        Set(level, "aiManager", ai);
        InitLevel init = HiveManager.Instance.InitLevel;
        // Order matters: the shared data and HiveThreat are registered before Initialize, and the
        // path environment is built from this level data before Setup.
        Set(init, "sharedData", level);
        HiveManager.Instance.HiveThreat = go.GetComponent<HiveThreat>();
        ai.Initialize();
        ai.SetPathEnvironment(init.GeneratePathEnvironment());
        ai.Setup(init);
        return ai;
    }

    /// <summary>
    /// Counts only leaders reporting Active.
    /// </summary>
    static List<SoldierLeaderData> Leaders() { return UnityEngine.Object.FindObjectsOfType<SoldierLeaderData>().Where(l => l.Active).ToList(); }

    [Fact]
    public void WavesMoveFromWaitingToPressureToSwarmWhoseSpawnersSendLeadersAndAPauseResumesTheStoredWave()
    {
        Boot();
        AIManager ai = Director();
        StateMachine waves = ai.GetComponent<StateMachine>();
        HiveThreat threat = ai.GetComponent<HiveThreat>();
        WaitingWave waiting = ai.GetComponent<WaitingWave>();
        // A 100 chance and attempt rate 1 make each attempt to leave Waiting go to Pressure.
        // Swarming is capped at 4 seconds and then always chooses Waiting.
        waiting.pressureSwitchChance = 100;
        waiting.switchWaveAttemptRate = 1;
        Set(ai.GetComponent<PressuredWave>(), "switchWaveAttemptRate", 1f);
        Set(ai.GetComponent<SwarmingWave>(), "maxTimeInWave", 4f);
        ai.GetComponent<SwarmingWave>().waitSwitchChance = 100;

        EngineHost.RunFrames(30);
        Assert.Equal("WaitingWave", waves.CurrentStateName);
        Assert.True(EngineHost.RunUntil(() => waves.CurrentStateName == "PressuredWave", 90));
        // Pressure alone sends no leaders.
        EngineHost.RunFrames(30);
        Assert.Empty(Leaders());

        // Raising the threat to 9 is what lets Pressure move on to Swarming.
        threat.UpdateHiveThreat(9);
        Assert.True(EngineHost.RunUntil(() => waves.CurrentStateName == "SwarmingWave", 90));
        Assert.True(ai.IsSwarming);
        Assert.True(EngineHost.RunUntil(() => Leaders().Count == 1, 240));
        // The single spawned leader targets the only player.
        Assert.Same(game.GetPlayerDescription(0).Player, Leaders()[0].Target);

        // The pause takes effect at once and clears IsSwarming. It holds through 120 frames until
        // PauseWave(false) restores the stored SwarmingWave.
        ai.PauseWave(true, true);
        Assert.Equal("PausedWave", waves.CurrentStateName);
        Assert.False(ai.IsSwarming);
        EngineHost.RunFrames(120);
        Assert.Equal("PausedWave", waves.CurrentStateName);
        ai.PauseWave(false);
        Assert.Equal("SwarmingWave", waves.CurrentStateName);
        Assert.True(EngineHost.RunUntil(() => waves.CurrentStateName == "WaitingWave", 240));
        // After the swarm ends the threat reads 8, one below the 9 set earlier.
        Assert.Equal(8f, threat.CurrentHiveThreat, 2);
        Assert.Empty(errors);
    }

    [Fact]
    public void KillsRaiseTheHiveThreatAndASpikeSendsARushFromTheRushWavesFile()
    {
        Boot();
        AIManager ai = Director();
        HiveThreat threat = ai.GetComponent<HiveThreat>();
        // Each soldier kill adds 1 threat and a spike needs 3. rushSpawn is set to -1.
        Set(Set(Set(threat, "soldierThreat", 1f), "spikeThreatThreshold", 3f), "rushSpawn", -1f);
        // A high attempt rate keeps the waves machine trying to switch while the kills happen.
        ai.GetComponent<WaitingWave>().switchWaveAttemptRate = 100;
        GameObject player = game.GetPlayerDescription(0).Player;
        List<Health> bugs = new List<Health>();
        // Three soldier-typed bugs at x 6, 7 and 8, given health so the player can kill them.
        for (int i = 0; i < 3; i++)
        {
            Health bug = Block("Bug", 6 + i, -4, 1, 1, "Default").AddComponent<Health>();
            bug.spriteRenderers = new SpriteRenderer[0];
            Set(bug, "threatType", HiveThreat.ThreatType.soldier);
            bugs.Add(bug);
        }
        EngineHost.RunFrames(10);

        bugs[0].DoDamage(1000, player);
        bugs[1].DoDamage(1000, player);
        EngineHost.RunFrames(10);
        // Two kills give 1 + 1 = 2, below the threshold of 3, so no rush yet.
        Assert.Equal(2f, threat.CurrentHiveThreat, 2);
        Assert.False(ai.IsRushing);
        // The third kill brings the threat to 3, which must start a rush within 5 frames and show
        // its alert text.
        bugs[2].DoDamage(1000, player);
        Assert.True(EngineHost.RunUntil(() => ai.IsRushing, 5));
        Assert.Equal("Rush Incoming!", ((Text)Get(alert, "description")).text);
        Assert.True(EngineHost.RunUntil(() => !ai.IsRushing, 300));
        // Once the rush ends the threat reads 2 again, one below the 3 that set it off.
        Assert.Equal(2f, threat.CurrentHiveThreat, 2);
        Assert.True(EngineHost.RunUntil(() => Leaders().Count == 2, 120));
        // The rush brings two leaders, a regular soldier and a regular buzzer, each with one bug.
        Assert.Equal(new[] { "Soldier Regular 1", "Buzzer Regular 1" }, Leaders().Select(l => l.EnemyType + " " + l.EnemyRank + " " + l.BugCount));
        Assert.Empty(errors);
    }
}
