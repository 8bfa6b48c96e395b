using System;
using Rewired;
using UnityEngine;
using Xunit;

/// <summary>Issue 9: the player, weapons, utilities, damage, enemies, bosses and loot as the level runs them.</summary>
public class CombatTests : EngineTest
{
    GameInfoManager game;
    InitLevelSharedData level;

    /// <summary>The boot object (GameInfoManager, its NetControllerImpl child, camera prefab) and the level objects HiveManager hands out.</summary>
    void Boot()
    {
        GameObject camera = EngineHost.NewPrefab("Main Camera");
        camera.AddComponent<Camera>();
        GameObject boot = new GameObject("GameInfoManager");
        boot.SetActive(false);
        game = boot.AddComponent<GameInfoManager>();
        boot.AddComponent<MenuHighlight>();
        boot.AddComponent<SteamAchievements>();
        GameObject net = new GameObject("NetController");
        net.transform.SetParent(boot.transform, false);
        Set(game, "netController", net.AddComponent<NetControllerImpl>());
        Set(game, "mainCameraPrefab", camera);
        Set(game, "dialogueUI", boot.AddComponent<DialogueUI>());
        boot.SetActive(true);
        game.Initialize();
        game.GameSettings = new GameSettingsData();
        EngineHost.RunFrame();

        GameObject levelObject = new GameObject("Level");
        levelObject.AddComponent<StateMachine>().enabled = false;
        level = levelObject.AddComponent<InitLevelSharedData>();
        HiveManager.Instance.Clear();
        HiveManager.Instance.Initialize(levelObject.AddComponent<InitLevel>(), null);
    }

    static GameObject Block(string name, float x, float y, float w, float h, string layer = "Ground")
    {
        GameObject go = new GameObject(name);
        go.layer = LayerMask.NameToLayer(layer);
        go.transform.position = new Vector3(x, y, 0);
        go.AddComponent<BoxCollider2D>().size = new Vector2(w, h);
        return go;
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>The player prefab's movement part: collider, physics data, jetpack, animators and the movement states.</summary>
    PlayerDescription Player(Vector3 at)
    {
        GameObject go = new GameObject("Player 1");
        go.SetActive(false);
        go.layer = LayerMask.NameToLayer("Player");
        go.transform.position = at;
        go.AddComponent<BoxCollider2D>().size = new Vector2(1, 2);
        go.AddComponent<Phys2dCollision>();
        Phys2dSharedData phys = go.AddComponent<Phys2dSharedData>();
        phys.layerMask = LayerMask.GetMask("Ground");
        phys.initialHorizontalSpeed = 4;
        phys.maxHorizontalSpeed = 8;
        JetpackSharedData jet = go.AddComponent<JetpackSharedData>();
        Set(jet, "boosterLeft", Child(go, "BoosterLeft"));
        Set(jet, "boosterRight", Child(go, "BoosterRight"));
        MasterAnimator anim = go.AddComponent<MasterAnimator>();
        anim.animators = new[] { Child(go, "Legs").AddComponent<Animator>(), Child(go, "Torso").AddComponent<Animator>() };
        anim.optionalAnimators = new[] { Child(go, "Jetpack").AddComponent<Animator>() };
        PlayerSharedData shared = go.AddComponent<PlayerSharedData>();

        StateMachine machine = go.AddComponent<StateMachine>();
        InputPhys2dMovement move = go.AddComponent<InputPhys2dMovement>();
        InputPhys2dJumping jump = go.AddComponent<InputPhys2dJumping>();
        InputPhys2dFalling fall = go.AddComponent<InputPhys2dFalling>();
        InputJetpackMovement jetpack = go.AddComponent<InputJetpackMovement>();
        Set(fall, "fallSpeed", 20f);
        Set(jetpack, "momentumLoss", 20f);
        Transitions(move, "TellToFall", "InputPhys2dFalling", "PressedJumpKey", "InputPhys2dJumping");
        Transitions(jump, "TellToFall", "InputPhys2dFalling", "DoubleJump", "InputJetpackMovement");
        Transitions(fall, "HitFloor", "InputPhys2dMovement", "PressedJumpKey", "InputJetpackMovement");
        Transitions(jetpack, "Finished", "InputPhys2dFalling", "HitFloor", "InputPhys2dMovement");
        StateList(machine, fall, move, jump, fall, jetpack);

        PlayerDescription pd = new PlayerDescription(0, NetPlayer.Players[0]);
        pd.Profile = new ProfileData("Ann");
        game.SetPlayerDescription(pd);
        go.SetActive(true);
        pd.Player = go;
        pd.PlayerSharedData = shared;
        shared.Initialize(pd);
        pd.CanInput = true;
        return pd;
    }

    static Rewired.Player Pad { get { return ReInput.players.GetPlayer(0); } }

    [Fact]
    public void MoveRunsJumpsFliesAndStopsAtWalls()
    {
        Boot();
        Block("Floor", 0, -0.5f, 40, 1);
        Block("Wall", 6, 3, 1, 6);
        PlayerDescription pd = Player(new Vector3(0, 1.2f, 0));
        Transform player = pd.Player.transform;
        StateMachine machine = pd.PlayerSharedData.StateMachine;

        EngineHost.RunUntil(() => machine.CurrentState is InputPhys2dMovement, 60);
        Assert.Equal(1f, player.position.y, 2);

        Pad.SetButton("Jump", true);
        EngineHost.RunFrames(10);
        Assert.IsType<InputPhys2dJumping>(machine.CurrentState);
        Assert.True(player.position.y > 2f);
        Pad.SetButton("Jump", false);
        Assert.True(EngineHost.RunUntil(() => machine.CurrentState is InputPhys2dMovement, 300));
        Assert.Equal(1f, player.position.y, 2);

        // Jump, let go, press again: the jetpack lifts while fuel lasts, then the player falls back.
        Pad.SetButton("Jump", true);
        EngineHost.RunFrames(3);
        Pad.SetButton("Jump", false);
        EngineHost.RunFrames(2);
        Pad.SetButton("Jump", true);
        Assert.True(EngineHost.RunUntil(() => machine.CurrentState is InputJetpackMovement, 60));
        float start = player.position.y;
        EngineHost.RunFrames(60);
        Assert.True(player.position.y > start + 2f);
        Assert.True(EngineHost.RunUntil(() => pd.PlayerSharedData.JetpackSharedData.JetpackTime <= 0, 120));
        Assert.True(EngineHost.RunUntil(() => machine.CurrentState is InputPhys2dMovement, 600));
        Assert.Equal(1f, player.position.y, 2);
        Pad.SetButton("Jump", false);

        Pad.SetAxis("Move Horizontal", 1);
        EngineHost.RunFrames(20);
        Assert.True(player.position.x > 1f);
        EngineHost.RunFrames(120);
        Assert.InRange(player.position.x, 4.9f, 5.1f);
    }
}
