using System;
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Issue 7: the pause menu of a hive run.</summary>
public class PauseTests : EngineTest
{
    readonly List<string> errors = new List<string>();

    static Button Btn(GameObject parent, string name, UnityEngine.Events.UnityAction click)
    {
        GameObject go = Child(parent, name);
        go.AddComponent<Image>();
        Child(go, "Text").AddComponent<Text>();
        Button button = go.AddComponent<Button>();
        if (click != null) button.onClick.AddListener(click);
        return button;
    }

    static void Press(string action)
    {
        ReInput.players.GetPlayer(0).SetButton(action, true);
        EngineHost.RunFrame();
        ReInput.players.GetPlayer(0).SetButton(action, false);
        EngineHost.RunFrames(2);
    }

    /// <summary>The hive as the scene holds it: the level machine idling, the game UI with its pause menu
    /// (Resume, Kick, Quit), and one keyboard player carrying goo.</summary>
    PlayerDescription Hive(GameInfoManager info)
    {
        GameObject camera = info.MainCamera.gameObject;
        camera.SetActive(false);
        FollowAveragingTargets follow = camera.AddComponent<FollowAveragingTargets>();
        StateList(camera.AddComponent<StateMachine>(), follow, follow);
        camera.SetActive(true);

        GameObject go = new GameObject("Player 1");
        go.SetActive(false);
        foreach (Type t in new[] { typeof(BoxCollider2D), typeof(Phys2dCollision), typeof(Health), typeof(Phys2dSharedData), typeof(UtilityManager), typeof(CheckForModification), typeof(PlayerBackpack), typeof(GooManager), typeof(PlayerDeathState) })
            go.AddComponent(t);
        go.AddComponent<MasterAnimator>().animators = new[] { Child(go, "Legs").AddComponent<Animator>(), Child(go, "Torso").AddComponent<Animator>() };
        InputWeaponManager weapons = go.AddComponent<InputWeaponManager>();
        weapons.enabled = false;
        weapons.weaponAnimator = Child(go, "Weapon").AddComponent<Animator>();
        Set(weapons, "currentWeapon", Child(go, "Rifle").AddComponent<LaunchThrownWeapon>());
        PlayerSharedData shared = go.AddComponent<PlayerSharedData>();
        PlayerDescription pd = new PlayerDescription(0, NetPlayer.Players[0]);
        pd.Profile = new ProfileData("Ann") { Goo = 100 };
        pd.Profile.Stats.Goo = 50;
        pd.palette = Child(go, "Palette").AddComponent<PlayerPalette>();
        info.SetPlayerDescription(pd);
        go.SetActive(true);
        pd.Player = go;
        pd.PlayerSharedData = shared;
        shared.Initialize(pd);
        shared.GooManager.goo = 30;

        GameObject level = new GameObject("Level");
        level.SetActive(false);
        IdleLevel idle = level.AddComponent<IdleLevel>();
        StateList(level.AddComponent<StateMachine>(), idle, idle);
        InitLevelSharedData data = level.AddComponent<InitLevelSharedData>();
        LevelPalette crystal = new GameObject("Crystal").AddComponent<LevelPalette>();
        crystal.paletteType = LevelPalette.PALETTE_TYPE.crystal;
        Set(crystal, "lightingPalettes", new LightingPalette[0]);
        Set(data, "levelPalettes", new[] { crystal });

        GameObject ui = Child(level, "GameUI");
        GameUIController gameUI = ui.AddComponent<GameUIController>();
        GameObject pause = Child(ui, "Pause");
        PauseUIController pauseUI = pause.AddComponent<PauseUIController>();
        GameSetting sound = Child(pause, "Sound").AddComponent<GameSetting>();
        Set(sound, "key", "Sound");
        Set(sound, "values", new List<string> { "0", "100" });
        Set(sound, "description", Child(sound.gameObject, "Description").AddComponent<Text>());
        Set(sound, "value", Child(sound.gameObject, "Value").AddComponent<Text>());
        Set(sound, "button", Btn(sound.gameObject, "Button", null));
        Set(sound, "indicators", new[] { Child(sound.gameObject, "Highlight"), Child(sound.gameObject, "Left"), Child(sound.gameObject, "Right") });
        Set(pause.AddComponent<SettingsController>(), "settings", new[] { sound });
        Menu root = Child(pause, "Root").AddComponent<Menu>();
        Set(root, "menuName", "Root");
        Set(root, "menuDirection", MENU_DIRECTION.vertical);
        Set(root, "container", root.gameObject);
        Set(root, "buttons", new[] { Btn(root.gameObject, "Resume", pauseUI.ClosePauseMenu), Btn(root.gameObject, "Kick", null), Btn(root.gameObject, "Quit", pauseUI.Quit) });
        Set(pauseUI, "startingMenu", root);
        OffscreenMarkerController markers = Child(ui, "Markers").AddComponent<OffscreenMarkerController>();
        markers.enabled = false;
        Set(markers, "playerMarkers", new[] { new OffscreenMarkerController.OffscreenMarker(null, Child(ui, "Marker").AddComponent<Image>().gameObject) });
        Set(gameUI, "pauseUI", pauseUI);
        Set(gameUI, "offscreenMarkerController", markers);
        Set(data, "gameUI", gameUI);
        InitLevel init = level.AddComponent<InitLevel>();
        Set(init, "sharedData", data); // as its Initialize left it when the floor was built
        HiveManager.Instance.Initialize(init, null);
        level.SetActive(true);
        gameUI.Initialize();
        return pd;
    }

    [Fact]
    public void PauseOpensForThePlayerStopsTimeAndQuitBanksTimeAndGooAndSavesTheProfile()
    {
        GameInfoManager info = Boot.Build(1);
        EngineHost.RunFrames(2);
        Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Error || type == LogType.Exception) errors.Add(text + " " + stack); };
        PlayerDescription pd = Hive(info);
        PauseUIController pauseUI = HiveManager.Instance.GameUI.PauseUI;
        EngineHost.RunFrames(60);

        Press("Escape");
        Assert.True(pauseUI.Displayed);
        Assert.Same(pd, pauseUI.PausedPlayerDescription);
        Assert.True(pd.PlayerSharedData.IsPaused && !pd.CanInput);
        Assert.Equal("Menu", pd.InputDevice.currentMapState);
        Assert.Equal(0f, Time.timeScale);
        float missionTime = HiveManager.Instance.HiveMissionTime;
        Assert.True(missionTime * Application.targetFrameRate >= 60);

        EngineHost.RunFrames(120);
        Press("mDown");
        Press("mAccept");
        Assert.Equal(1f, Time.timeScale);
        Assert.True(info.IsLoading);
        ProfileData saved = SaveLoadUtilities.LoadProfile("Ann");
        // The paused time is not played time; the goo still carried is not banked.
        Assert.Equal(missionTime, (float)saved.Stats.TimePlayed, 3);
        Assert.Equal(20, saved.Stats.Goo);
        Assert.Equal(100, saved.Goo);
        Assert.Null(HiveManager.Instance.LevelSharedData);
        Assert.Empty(errors);
    }
}
