/*
 * Builds a two-player hive level by hand, with its pause menu, and drives that menu through
 * simulated button presses. It checks which player owns the menu, that time stops, that other
 * players' menu input is ignored, and what quitting saves. Hive assembles the camera, the level's
 * state machine, the game UI with its pause menu, settings and kick slots, and the offscreen
 * markers; it joins HiveManager to the level and only then initializes the UI. Player builds each
 * player inactive and activates it before its shared data is initialized. Press gives an action
 * one frame down and two frames up, and every error or exception logged during the run is
 * collected and must be absent at the end.
 */
using System;
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The pause menu of a hive run with two players.</summary>
public class PauseTests : EngineTest
{
    /// <summary>
    /// Filled by the log handler the test installs; the final Assert.Empty makes any logged error
    /// or exception fail the test even when every other check passes.
    /// </summary>
    readonly List<string> errors = new List<string>();

    /// <summary>
    /// A menu button with an Image and a child Text; the kick slots later find that label with
    /// GetComponentInChildren. A null click leaves the button without a listener, as for Kick and
    /// the slots.
    /// </summary>
    static Button Btn(GameObject parent, string name, UnityEngine.Events.UnityAction click)
    {
        GameObject go = Child(parent, name);
        go.AddComponent<Image>();
        Child(go, "Text").AddComponent<Text>();
        Button button = go.AddComponent<Button>();
        if (click != null) button.onClick.AddListener(click);
        return button;
    }

    /// <summary>
    /// Holds the action down for exactly one frame, releases it, then runs two more frames so that
    /// both the press and its release have been seen before the caller asserts.
    /// </summary>
    static void Press(int player, string action)
    {
        ReInput.players.GetPlayer(player).SetButton(action, true);
        EngineHost.RunFrame();
        ReInput.players.GetPlayer(player).SetButton(action, false);
        EngineHost.RunFrames(2);
    }

    /// <summary>The hive as the scene holds it: the level machine idling, the game UI with its pause menu
    /// (Resume, Kick, Quit; a kick slot per other player), and two players carrying goo: the host on the
    /// keyboard, the second on a pad.</summary>
    PlayerDescription[] Hive(GameInfoManager info)
    {
        GameObject camera = info.MainCamera.gameObject;
        // The camera is inactive while its state machine gets its single follow state, so Unity
        // runs none of its Awake or OnEnable until the state list is in place.
        camera.SetActive(false);
        FollowAveragingTargets follow = camera.AddComponent<FollowAveragingTargets>();
        StateList(camera.AddComponent<StateMachine>(), follow, follow);
        camera.SetActive(true);
        // Players are made before the level so that its UI and offscreen markers can be built for
        // both of them.
        PlayerDescription[] players = { Player(info, 0), Player(info, 1) };

        GameObject level = new GameObject("Level");
        // Kept inactive, like the camera, until HiveManager has been joined to it.
        level.SetActive(false);
        IdleLevel idle = level.AddComponent<IdleLevel>();
        StateList(level.AddComponent<StateMachine>(), idle, idle);
        InitLevelSharedData data = level.AddComponent<InitLevelSharedData>();
        // The level data's only palette: a crystal palette with an empty lighting palette array.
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
        // Two values, "0" and "100", for the sound setting, which also gets its description and
        // value texts, its button and three indicator objects.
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
        // The button order gives the indices the test relies on: Resume 0, Kick 1, Quit 2. From
        // index 0, two mDown presses reach Quit, and mAccept then calls pauseUI.Quit.
        Set(root, "buttons", new[] { Btn(root.gameObject, "Resume", pauseUI.ClosePauseMenu), Btn(root.gameObject, "Kick", null), Btn(root.gameObject, "Quit", pauseUI.Quit) });
        Set(pauseUI, "startingMenu", root);
        // PlayerSlot is private to PauseUIController, so it is found with NonPublic binding flags
        // and instantiated with Activator; the array must have exactly that element type to be
        // stored in playerSlots.
        Type slotType = typeof(PauseUIController).GetNestedType("PlayerSlot", System.Reflection.BindingFlags.NonPublic);
        Array slots = Array.CreateInstance(slotType, 3);
        for (int i = 0; i < slots.Length; i++)
        {
            object slot = Activator.CreateInstance(slotType);
            Button kick = Btn(pause, "Slot " + i, null);
            Set(slot, "button", kick);
            // The true argument lets the name field be found even when the label is inactive.
            Set(slot, "nameField", kick.GetComponentInChildren<Text>(true));
            Set(slot, "icon", Child(kick.gameObject, "Icon").AddComponent<Image>());
            Image quality = Child(kick.gameObject, "Quality").AddComponent<Image>();
            quality.gameObject.AddComponent<ConnectionQualityUI>();
            Set(slot, "connectionQuality", quality);
            slots.SetValue(slot, i);
        }
        Set(pauseUI, "playerSlots", slots);
        OffscreenMarkerController markers = Child(ui, "Markers").AddComponent<OffscreenMarkerController>();
        // The marker controller is disabled and gets one marker per player, each with no target
        // and its own Image object.
        markers.enabled = false;
        Set(markers, "playerMarkers", Array.ConvertAll(players, p => new OffscreenMarkerController.OffscreenMarker(null, Child(ui, "Marker").AddComponent<Image>().gameObject)));
        Set(gameUI, "pauseUI", pauseUI);
        Set(gameUI, "offscreenMarkerController", markers);
        Set(data, "gameUI", gameUI);
        InitLevel init = level.AddComponent<InitLevel>();
        Set(init, "sharedData", data); // as its Initialize left it when the floor was built
        // HiveManager is joined to the still inactive level; the level is activated and gameUI
        // initialized only after that.
        HiveManager.Instance.Initialize(init, null);
        level.SetActive(true);
        gameUI.Initialize();
        return players;
    }

    /// <summary>Player n (Ann the host on the keyboard, then Bob on a pad) carrying goo; its weapon aims
    /// nothing and its utility is passive, as all an unpaused player's frames need here.</summary>
    static PlayerDescription Player(GameInfoManager info, int n)
    {
        GameObject go = new GameObject("Player " + (n + 1));
        // Inactive while its components are added, so none of them starts before the description
        // and shared data are linked at the end.
        go.SetActive(false);
        foreach (Type t in new[] { typeof(BoxCollider2D), typeof(Phys2dCollision), typeof(Health), typeof(Phys2dSharedData), typeof(UtilityManager), typeof(CheckForModification), typeof(PlayerBackpack), typeof(GooManager), typeof(PlayerDeathState) })
            go.AddComponent(t);
        go.AddComponent<MasterAnimator>().animators = new[] { Child(go, "Legs").AddComponent<Animator>(), Child(go, "Torso").AddComponent<Animator>() };
        InputWeaponManager weapons = go.AddComponent<InputWeaponManager>();
        // Weapons are disabled and cannot shoot, so unpaused frames fire nothing.
        weapons.enabled = false;
        weapons.allowShooting = false;
        weapons.weaponAnimator = Child(go, "Weapon").AddComponent<Animator>();
        Set(weapons, "currentWeapon", Child(go, "Rifle").AddComponent<LaunchThrownWeapon>());
        Set(go.GetComponent<UtilityManager>(), "currentUtility", Child(go, "Utility").AddComponent<RejuvenationField>());
        PlayerSharedData shared = go.AddComponent<PlayerSharedData>();
        PlayerDescription pd = new PlayerDescription(n, NetPlayer.Players[n]);
        // Worked numbers for the quit check: each profile starts at Goo 100 and Stats.Goo 50, and
        // carried goo is 30 for Ann (n 0) and 10 for Bob (n 1). The test expects saved Stats.Goo
        // of 50 - 30 = 20 and 50 - 10 = 40, with Goo left at 100.
        pd.Profile = new ProfileData(n == 0 ? "Ann" : "Bob") { Goo = 100 };
        pd.Profile.Stats.Goo = 50;
        pd.palette = Child(go, "Palette").AddComponent<PlayerPalette>();
        // The description is registered with the game while the player object is still inactive.
        info.SetPlayerDescription(pd);
        // Activation comes before the description is linked to the object and before
        // shared.Initialize reads it.
        go.SetActive(true);
        pd.Player = go;
        pd.PlayerSharedData = shared;
        shared.Initialize(pd);
        shared.GooManager.goo = 30 - 20 * n;
        Set(weapons, "playerDescription", pd);
        return pd;
    }

    [Fact]
    public void PauseOpensForThePlayerWhoPressedItStopsTimeAndQuitBanksTimeAndGooAndSavesEveryProfile()
    {
        // A pad is connected for Rewired player 1 before boot, so the second player's input comes
        // from a joystick while player 0 stays on the keyboard.
        ReInput.ConnectJoystick("Pad", Guid.NewGuid(), true, ReInput.players.GetPlayer(1));
        GameInfoManager info = Boot.Build(1);
        EngineHost.RunFrames(2);
        // Every scene loaded from now on, such as the main menu after Quit, gets its container by
        // scene name.
        SceneManager.sceneLoaded += (scene, mode) => Boot.Container(scene.name);
        Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Error || type == LogType.Exception) errors.Add(text + " " + stack); };
        PlayerDescription[] players = Hive(info);
        PlayerDescription host = players[0], pad = players[1];
        // The pad's map before pausing; resuming must restore exactly this map state.
        string padMap = pad.InputDevice.currentMapState;
        PauseUIController pauseUI = HiveManager.Instance.GameUI.PauseUI;
        Menu root = (Menu)Get(pauseUI, "startingMenu");
        // Sixty unpaused frames add played time before the first pause.
        EngineHost.RunFrames(60);

        // The pad player's menu: no kick (not the host), and the keyboard player's menu input does nothing.
        Press(1, "Start");
        Assert.True(pauseUI.Displayed);
        Assert.Same(pad, pauseUI.PausedPlayerDescription);
        Assert.True(pad.PlayerSharedData.IsPaused && !pad.CanInput);
        Assert.False(host.PlayerSharedData.IsPaused);
        Assert.Equal("Menu", pad.InputDevice.currentMapState);
        Assert.Equal(0f, Time.timeScale);
        Assert.False(pauseUI.KickMenuInteractable);
        // Menu navigation, accept and the host's own pause button pressed on the keyboard must
        // leave the pad's menu open, its selection at index 0 and no load started.
        foreach (string action in new[] { "mDown", "mAccept", "Escape" })
            Press(0, action);
        Assert.True(pauseUI.Displayed);
        Assert.Same(pad, pauseUI.PausedPlayerDescription);
        Assert.Equal(0, root.CurrentIndex);
        Assert.False(info.IsLoading);

        // The pad is now on its Menu map, whose mStart closes the menu and restores normal time
        // and input.
        Press(1, "mStart");
        Assert.False(pauseUI.Displayed);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(pad.PlayerSharedData.IsPaused);
        Assert.Equal(padMap, pad.InputDevice.currentMapState);
        EngineHost.RunFrames(60);

        // The host's menu can kick.
        Press(0, "Escape");
        Assert.Same(host, pauseUI.PausedPlayerDescription);
        Assert.True(host.PlayerSharedData.IsPaused && !host.CanInput);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(pauseUI.KickMenuInteractable);
        // Mission time is read at the host's pause. The two 60-frame unpaused runs make it at
        // least 120 frames' worth at the target frame rate, while frames spent paused at time
        // scale 0 add nothing.
        float missionTime = HiveManager.Instance.HiveMissionTime;
        Assert.True(missionTime * Application.targetFrameRate >= 120);

        // 120 frames spent paused; the saved TimePlayed must still equal missionTime to three
        // decimals.
        EngineHost.RunFrames(120);
        // Two mDown presses move from Resume to Kick to Quit, and mAccept quits.
        Press(0, "mDown");
        Press(0, "mDown");
        Press(0, "mAccept");
        // Quit restores time scale 1 and starts the load.
        Assert.Equal(1f, Time.timeScale);
        Assert.True(info.IsLoading);
        // The paused time is not played time; the goo still carried is not banked.
        foreach ((string name, int goo) in new[] { ("Ann", 20), ("Bob", 40) })
        {
            // Each profile is read back from save by name.
            ProfileData saved = SaveLoadUtilities.LoadProfile(name);
            Assert.Equal(missionTime, (float)saved.Stats.TimePlayed, 3);
            Assert.Equal(goo, saved.Stats.Goo);
            Assert.Equal(100, saved.Goo);
        }
        Assert.Null(HiveManager.Instance.LevelSharedData);
        // Up to 600 frames for the main menu scene to finish loading; the assertion after the loop
        // fails if it never does.
        for (int i = 0; i < 600 && !SceneManager.GetSceneByName(GameInfoManager.SceneMainMenu).isLoaded; i++)
            EngineHost.RunFrame();
        Assert.True(SceneManager.GetSceneByName(GameInfoManager.SceneMainMenu).isLoaded);
        Assert.Empty(errors);
    }
}
