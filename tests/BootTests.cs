/*
 * Drives the game's boot, main menu, profile editor, settings and credits code frame by frame
 * through EngineHost, and checks what they leave in save files, statics, players and scene
 * containers. Each test builds the scene objects it needs in code (menus, state machines with
 * their states, UI rows), fills their private fields with Set while the root is inactive, and only
 * then activates it, since Unity holds back Awake on inactive objects. Input is faked by holding a
 * Rewired button for some frames and then releasing it. The constructor resets game statics, and
 * Dispose closes Boot and unhooks every sceneLoaded handler that OnLoad added.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class BootTests : EngineTest
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test starts from these reset statics.
    /// </summary>
    public BootTests() { ResetStatics(); }

    /// <summary>
    /// Handlers that OnLoad adds. sceneLoaded is a static event, so a handler left on it would also
    /// run in later tests; Dispose removes each one.
    /// </summary>
    readonly List<Action<Scene, LoadSceneMode>> fills = new List<Action<Scene, LoadSceneMode>>();

    public override void Dispose()
    {
        Boot.Close();
        foreach (Action<Scene, LoadSceneMode> fill in fills) SceneManager.sceneLoaded -= fill;
        base.Dispose();
    }

    // What the scene holds besides its container, created when it loads.
    void OnLoad(string aScene, Action aFill)
    {
        // sceneLoaded fires for every scene that loads, so the fill runs only for the one named.
        Action<Scene, LoadSceneMode> fill = (scene, mode) => { if (scene.name == aScene) aFill(); };
        fills.Add(fill);
        SceneManager.sceneLoaded += fill;
    }

    // One-time setup the game keeps in statics, undone as a fresh start would.
    static void ResetStatics()
    {
        // These private statics are set back to false and null by reflection, so the next boot in
        // this process starts as a first one would. The first test relies on this for its second
        // Build.
        typeof(ApplicationLoadingManager).GetField("initialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        typeof(SteamStats).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        // The networked editor test turns this on. Resetting it keeps that from reaching other
        // tests.
        NetPlayer.UseNet = false;
    }

    /// <summary>
    /// The button is held for aHeldFrames frames and then released, with one more frame so the
    /// release is seen. Press(2, "mInteract", 80), for example, holds for 80 frames before letting
    /// go.
    /// </summary>
    static void Press(int aPlayer, string aAction, int aHeldFrames = 1)
    {
        ReInput.players.GetPlayer(aPlayer).SetButton(aAction, true);
        EngineHost.RunFrames(aHeldFrames);
        ReInput.players.GetPlayer(aPlayer).SetButton(aAction, false);
        EngineHost.RunFrame();
    }

    static GameObject Obj(string aName, GameObject aParent)
    {
        GameObject go = new GameObject(aName);
        // With worldPositionStays false, the new object keeps its default local transform under
        // the parent.
        go.transform.SetParent(aParent.transform, false);
        return go;
    }

    static Button Btn(string aName, GameObject aParent)
    {
        // Image plus a child Text, so each button has a label in its children that the tests can
        // read back.
        GameObject go = Obj(aName, aParent);
        go.AddComponent<Image>();
        Obj("Text", go).AddComponent<Text>();
        return go.AddComponent<Button>();
    }

    static Menu NewMenu(string aName, GameObject aParent, string aButton)
    {
        Menu menu = Obj(aName, aParent).AddComponent<Menu>();
        Set(menu, "menuName", aName);
        Set(menu, "container", Obj("Container", menu.gameObject));
        // The menu's single button is the one that MainMenuScene's click listener is added to.
        Set(menu, "buttons", new[] { Btn(aButton, menu.gameObject) });
        return menu;
    }

    // The profile editor's object: its state machine, data and the Idle/Select/Create screens.
    /// <summary>A release build's main menu with the host at the third input player and a second player on "AB", and the profile editor in it.</summary>
    static ProfileEditorData EditorInReleaseMainMenu(out PlayerDescription aHost)
    {
        // Two frames run before the build type becomes Release.
        // ReleaseBuildQuitsWhenSteamDoesNotConfirmOwnership shows that Release set right after
        // Build leads to a quit request on the next frame.
        Boot.Build(1);
        EngineHost.RunFrames(2);
        Set(Info, "buildType", BUILD_TYPE.Release);
        // Making the main menu the active scene is what gives the editor its release main-menu
        // listing, with no Guest entry.
        SceneManager.SetActiveScene(SceneManager.CreateScene(GameInfoManager.SceneMainMenu));
        aHost = new PlayerDescription(0, NetPlayer.Players[2]);
        Info.SetPlayerDescription(aHost);
        // This second player holds "AB", so the editor treats that profile as in use and leaves it
        // out of the list.
        Info.SetPlayerDescription(new PlayerDescription(1, NetPlayer.Players[3]) { Profile = SaveLoadUtilities.LoadProfile("AB") });
        GameObject root = new GameObject("UI");
        // Inactive until Editor has set every field, so the components' Awake sees them filled.
        root.SetActive(false);
        ProfileEditorData editor = Editor(root);
        root.SetActive(true);
        EngineHost.RunFrame();
        return editor;
    }

    static ProfileEditorData Editor(GameObject aRoot)
    {
        GameObject go = Obj("ProfileEditor", aRoot);
        StateMachine machine = go.AddComponent<StateMachine>();
        ProfileEditorData data = go.AddComponent<ProfileEditorData>();
        ProfileEditorIdle idle = go.AddComponent<ProfileEditorIdle>();
        ProfileEditorSelect select = go.AddComponent<ProfileEditorSelect>();
        ProfileEditorCreate create = go.AddComponent<ProfileEditorCreate>();
        GameObject selectScreen = Obj("Select", go), createScreen = Obj("Create", go);
        idle.selectScreen = selectScreen;
        idle.createScreen = createScreen;
        // Four listing buttons, each with a Delete child carrying an Animator.
        GameObject[] listings = new GameObject[4];
        for (int i = 0; i < listings.Length; i++)
        {
            listings[i] = Btn("Listing " + i, selectScreen).gameObject;
            Obj("Delete", listings[i]).AddComponent<Animator>();
        }
        Set(select, "selectScreen", selectScreen);
        Set(select, "profileFields", listings);
        Set(select, "arrowUp", Btn("Up", selectScreen));
        Set(select, "arrowDown", Btn("Down", selectScreen));
        Set(select, "deletePrompt", Obj("Delete Prompt", selectScreen));
        GameObject caret = Obj("Caret", createScreen);
        caret.AddComponent<Animator>();
        Set(create, "profileInputField", Obj("Name", createScreen).AddComponent<InputField>());
        Set(create, "inputCaret", caret.AddComponent<RectTransform>());
        Set(create, "selectScreen", selectScreen);
        Set(create, "createScreen", createScreen);
        Set(create, "controllerPromptsContianer", Obj("Prompts", createScreen));
        // Each Transitions call pairs an event name with the state it leads to. Idle only opens
        // Select; Select and Create can both close back to Idle.
        Transitions(idle, "Open", "ProfileEditorSelect");
        Transitions(select, "Create", "ProfileEditorCreate", "Close", "ProfileEditorIdle");
        Transitions(create, "Back", "ProfileEditorSelect", "Close", "ProfileEditorIdle");
        StateList(machine, idle, idle, select, create);
        return data;
    }

    // The main menu scene: Intro, ProfileSelect and Select states with one root menu button.
    static MainMenuSharedData MainMenuScene(Action<MainMenuSelect> aButton)
    {
        GameObject scene = new GameObject("Main Menu UI");
        scene.SetActive(false);
        GameObject go = Obj("Menus", scene);
        StateMachine machine = go.AddComponent<StateMachine>();
        MainMenuSharedData shared = go.AddComponent<MainMenuSharedData>();
        MainMenuIntro intro = go.AddComponent<MainMenuIntro>();
        MainMenuProfileSelect pick = go.AddComponent<MainMenuProfileSelect>();
        MainMenuSelect select = go.AddComponent<MainMenuSelect>();
        Set(intro, "pressStartTextBlock", Obj("Press Start", go));
        Set(intro, "pressStartTextBlockWiiU", Obj("Press Start WiiU", go));
        select.profileField = Obj("Profile Field", go);
        Obj("Profile Name", select.profileField).AddComponent<Text>();
        Menu root = NewMenu("Root", go, "Arcade");
        // A click on the root menu's only button hands the Select state to the test's callback.
        root.Buttons[0].onClick.AddListener(() => aButton(select));
        Set(shared, "interfaceAnimator", go.AddComponent<Animator>());
        Set(shared, "editorData", Editor(scene));
        Set(shared, "menus", new[] { root });
        Set(shared, "mainCanvas", go.AddComponent<Canvas>());
        Set(shared, "skinSupplier", go.AddComponent<SkinSupplier>());
        Transitions(intro, "ProfileSelect", "MainMenuProfileSelect", "Finished", "MainMenuSelect");
        Transitions(pick, "Finished", "MainMenuSelect");
        Transitions(select, "Intro", "MainMenuIntro", "ProfileSelect", "MainMenuProfileSelect");
        StateList(machine, intro, intro, pick, select);
        scene.SetActive(true);
        return shared;
    }

    static void Run(Func<bool> aUntil, int aMaxFrames = 3000)
    {
        // Each frame also fires Boot's logo events, so logo sequences finish without waiting for
        // animation.
        for (int i = 0; i < aMaxFrames && !aUntil(); i++)
        {
            EngineHost.RunFrame();
            Boot.FireLogoEvents();
        }
        // This checks the condition once more after the loop, so running out of frames (3000 by
        // default) fails the test instead of hanging it.
        Assert.True(aUntil());
    }

    /// <summary>
    /// Null until a boot has made the manager, which is why the first waits check Info != null.
    /// </summary>
    static GameInfoManager Info { get { return Singleton<GameInfoManager>.Instance; } }

    [Fact]
    public void StartWritesSettingsAndStatsBindsPlayersLoadsProfilesAndLogosEndInMainMenu()
    {
        SaveLoadUtilities.SaveProfile(new ProfileData("ANN"));
        // The in-memory cache is cleared, so the profile found later can only have come from disk
        // during boot.
        SaveLoadUtilities.profiles.Clear();

        Boot.Open(2);
        Run(() => Info != null && Info.ActiveScene.name == GameInfoManager.SceneMainMenu && !Info.IsLoading);

        string settingsPath = Path.Combine(SaveDir, "settings.json");
        GameSettingsData settings = JsonUtility.FromJson<GameSettingsData>(File.ReadAllText(settingsPath));
        Assert.Equal(100, settings.soundVolume);
        Assert.Equal("English", settings.language);
        Assert.True(File.Exists(Path.Combine(SaveDir, "stats.json")));
        Assert.True(SteamStats.Instance.StatsReceived);
        Assert.Equal(5, NetPlayer.Players.Count);
        Assert.True(NetPlayer.Players[0].hasMouse);
        Assert.Same(ReInput.players.GetPlayer(3), NetPlayer.Players[3].source);
        Assert.True(SaveLoadUtilities.profiles.ContainsKey("ANN"));
        // Once boot is done, only the main menu's container stays active. The boot and loading
        // containers are switched off.
        Assert.False(Info.FindSceneContainer(Boot.Scene).ObjectsContainer.activeSelf);
        Assert.False(Info.FindSceneContainer(GameInfoManager.SceneLoading).ObjectsContainer.activeSelf);
        Assert.True(Info.FindSceneContainer(GameInfoManager.SceneMainMenu).ObjectsContainer.activeSelf);

        // The next start reads the file back.
        settings.soundVolume = 40;
        File.WriteAllText(settingsPath, JsonUtility.ToJson(settings));
        // A second start in the same process: the engine and statics are reset, then Build reads
        // the edited file.
        EngineHost.Reset();
        ResetStatics();
        Boot.Build(1);
        Assert.Equal(40, Info.GameSettings.soundVolume);
    }

    [Fact]
    public void MainMenuPressMakesThatDeviceHostAndArcadeChoiceSetsDifficultyAndChangesScene()
    {
        // The joystick is given to input player 2, and the presses below are made as that player.
        ReInput.ConnectJoystick("Pad", Guid.NewGuid(), true, ReInput.players.GetPlayer(2));
        MainMenuSharedData menu = null;
        Boot.Open(0);
        OnLoad(GameInfoManager.SceneMainMenu, () =>
        {
            // Set when the main menu scene loads, before its objects are built.
            Set(Info.FindSceneContainer(GameInfoManager.SceneMainMenu), "requiresCompletionEvent", true);
            menu = MainMenuScene(select =>
            {
                select.SetGameType("Arcade");
                select.SetArcadeDifficulty("insane");
                // The arcade choice sets the game type and difficulty and then changes scene, as
                // the real button would.
                menu.ProcessSceneChange(GameInfoManager.SceneHive);
            });
        });
        Run(() => menu != null && menu.CanInput);
        Assert.False(Info.IsLoading);

        // The first Accept makes the pressing device the host with player number 0, and opens
        // profile selection together with the editor's Select screen.
        Press(2, "mAccept");
        PlayerDescription host = Info.HostDescription;
        StateMachine machine = menu.GetComponent<StateMachine>();
        Assert.Same(NetPlayer.Players[2], host.InputDevice);
        Assert.Equal(0, host.playerNumber);
        Assert.Equal("MainMenuProfileSelect", machine.CurrentStateName);
        Assert.Equal("ProfileEditorSelect", menu.ProfileEditorData.GetComponent<StateMachine>().CurrentStateName);

        Run(() => host.CanInput);
        // In this non-release build the first entry the cursor is on is "Guest 1", so Accept gives
        // the host that profile and moves the menu to Select.
        Press(2, "mAccept");
        Assert.Equal("Guest 1", host.Profile.name);
        Assert.Equal("MainMenuSelect", machine.CurrentStateName);

        Run(() => menu.CanInput);
        Press(2, "mAccept");
        Assert.Equal(GAME_TYPE.Arcade, Info.GameType);
        // "insane" gives a depth of 12 with a queen. The rows below show that easy, medium and
        // hard give 3, 6 and 9 and no queen.
        Assert.Equal(12, HiveManager.Instance.HiveDepth);
        Assert.True(HiveManager.Instance.HasQueen);
        Run(() => Info.ActiveScene.name == GameInfoManager.SceneHive && !Info.IsLoading);
        Assert.False(Info.FindSceneContainer(GameInfoManager.SceneMainMenu).ObjectsContainer.activeSelf);

        MainMenuSelect state = menu.GetComponent<MainMenuSelect>();
        foreach (var row in new[] { ("easy", 3), ("medium", 6), ("hard", 9) })
        {
            state.SetArcadeDifficulty(row.Item1);
            Assert.Equal(row.Item2, HiveManager.Instance.HiveDepth);
            Assert.False(HiveManager.Instance.HasQueen);
        }
    }

    [Fact]
    public void ProfileEditorListsDeletesRefusesDuplicateAndCreatesFromTypedLetters()
    {
        SaveLoadUtilities.SaveProfile(new ProfileData("AB"));
        SaveLoadUtilities.SaveProfile(new ProfileData("ANN"));
        ProfileEditorData editor = EditorInReleaseMainMenu(out PlayerDescription host);

        bool finished = false;
        editor.Initialize(host, null, null);
        editor.StartEditting(() => finished = true, null, null, null);
        Run(() => host.CanInput);
        // "AB" is in use, and no Guest entry in a release build's main menu.
        Text[] listings = editor.GetComponentsInChildren<Text>(true);
        Assert.Equal(new[] { "ANN", "New Profile" }, Array.ConvertAll(listings, t => t.text)[0..2]);
        // The third listing is hidden: two entries fill the list.
        Assert.False(listings[2].gameObject.activeInHierarchy);

        // Holding Interact for 80 frames deletes the profile under the cursor, "ANN": both its
        // file and its cache entry are removed.
        Press(2, "mInteract", 80);
        Assert.False(SaveLoadUtilities.DoesFileExist("ANN", DATA_TYPE.profile));
        Assert.False(SaveLoadUtilities.profiles.ContainsKey("ANN"));
        // The list drops "ANN" and the cursor is on the entry left, which Accept opens: no blank "ANN".
        Assert.Equal("New Profile", listings[0].text);
        Assert.False(listings[1].gameObject.activeInHierarchy);

        Press(2, "mAccept");
        StateMachine machine = editor.GetComponent<StateMachine>();
        Assert.Equal("ProfileEditorCreate", machine.CurrentStateName);
        // Accept on the entry left ("New Profile") opened Create and did not bring back the
        // deleted profile.
        Assert.False(SaveLoadUtilities.profiles.ContainsKey("ANN"));
        EngineHost.RunFrame();
        Press(2, "mAccept");
        Press(2, "mDown");
        Press(2, "mStart");
        // This Start is refused: the editor stays in Create and the host still has no profile.
        Assert.Equal("ProfileEditorCreate", machine.CurrentStateName);
        Assert.Null(host.Profile);

        Press(2, "mAccept");
        Press(2, "mStart");
        // One more Accept and Start give "ABA". It is saved to disk, the finish callback runs, and
        // the editor goes back to Idle.
        Assert.Equal("ABA", host.Profile.name);
        Assert.True(SaveLoadUtilities.DoesFileExist("ABA", DATA_TYPE.profile));
        Assert.True(finished && editor.IsNewProfile);
        Assert.Equal("ProfileEditorIdle", machine.CurrentStateName);
    }

    [Fact]
    public void ProfileEditorInANetworkedReleaseMainMenuWithNoFreeProfileListsNothing()
    {
        SaveLoadUtilities.SaveProfile(new ProfileData("AB"));
        ProfileEditorData editor = EditorInReleaseMainMenu(out PlayerDescription host);
        List<string> errors = new List<string>();
        // Exceptions are only logged during frames, not thrown into the test, so they are
        // collected here and checked at the end.
        Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Exception) errors.Add(text + " " + stack); };

        editor.Initialize(host, null, null);
        // This is set after Initialize and before StartEditting, so only the open sees the net
        // session.
        NetPlayer.UseNet = true; // as a running net session has it when the editor opens
        editor.StartEditting(() => { }, null, null, null);
        Run(() => host.CanInput);
        // Pressing Down on an empty list must not log an exception, as the final assert checks.
        Press(2, "mDown");
        // "AB" is in use; online there is no New Profile, and no Guest in a release build's main menu.
        Assert.All(editor.GetComponentsInChildren<Text>(true), t => Assert.False(t.gameObject.activeInHierarchy));
        Assert.Empty(errors);
    }

    static GameSetting Row(GameObject aParent, string aKey, params string[] aValues)
    {
        GameObject go = Obj(aKey, aParent);
        GameSetting row = go.AddComponent<GameSetting>();
        Set(row, "key", aKey);
        // Only Sound and Music are audio rows. Every other key is a game setting.
        Set(row, "type", aKey == "Sound" || aKey == "Music" ? GameSetting.TYPE.audio : GameSetting.TYPE.game);
        Set(row, "values", new List<string>(aValues));
        Set(row, "description", Obj("Description", go).AddComponent<Text>());
        Set(row, "value", Obj("Value", go).AddComponent<Text>());
        Set(row, "button", Btn("Button", go));
        // The order is highlight, then left and right arrow buttons.
        Set(row, "indicators", new[] { Obj("Highlight", go), Btn("Left", go).gameObject, Btn("Right", go).gameObject });
        return row;
    }

    [Fact]
    public void SettingsRowsChangeBothWaysSaveWritesTheFileAndRestartOnlyChangeOpensPrompt()
    {
        Boot.Build(1);
        EngineHost.RunFrames(2);
        Info.SetPlayerDescription(new PlayerDescription(0, NetPlayer.Players[0]));
        GameObject root = new GameObject("Options");
        root.SetActive(false);
        GameSetting[] rows =
        {
            Row(root, "Resolution"), Row(root, "VSync", "Off", "On"), Row(root, "Sound", "0", "50", "100"),
            Row(root, "Music", "0", "50", "100"), Row(root, "Particles", "Off", "On"), Row(root, "CursorMode", "Free", "Locked"),
            Row(root, "Language"), Row(root, "Lighting", "Off", "On"), Row(root, "DisplayMode", "Windowed", "Fullscreen")
        };
        SettingsController settings = Obj("Settings", root).AddComponent<SettingsController>();
        Set(settings, "settings", rows);
        SettingsSceneController scene = root.AddComponent<SettingsSceneController>();
        Set(scene, "settings", settings);
        Menu restart = NewMenu("Restart", root, "Ok");
        Set(scene, "menus", new[] { restart, NewMenu("Exit", root, "Leave") });
        root.SetActive(true);
        // The scene controller accepts input once its private canInput flag turns true.
        Run(() => (bool)Get(scene, "canInput"));

        string settingsPath = Path.Combine(SaveDir, "settings.json");
        // Each row is stepped right and back left, so it ends on the value it started with. The
        // cursor moves down between rows and not after the last, leaving it on DisplayMode.
        foreach (GameSetting row in rows)
        {
            string before = row.Value;
            Press(0, "mRight");
            // The code never steps the Language row.
            Assert.Equal(row.Key == "Language", row.Value == before);
            Press(0, "mLeft");
            Assert.Equal(before, row.Value);
            if (row != rows[rows.Length - 1])
                Press(0, "mDown");
        }

        // Back reverts an edit: the row shows the stored value again, so a save keeps it.
        Press(0, "mRight");
        Press(0, "mBack");
        scene.AttemptToSave();
        Assert.True(JsonUtility.FromJson<GameSettingsData>(File.ReadAllText(settingsPath)).isFullscreen);

        // Right here switches DisplayMode off fullscreen, and the save writes false.
        Press(0, "mRight");
        scene.AttemptToSave();
        Assert.False(JsonUtility.FromJson<GameSettingsData>(File.ReadAllText(settingsPath)).isFullscreen);

        // Up moves to Lighting. After changing it, saving shows the Restart menu's container and
        // writes lighting as on.
        Press(0, "mUp");
        Press(0, "mRight");
        scene.AttemptToSave();
        Assert.True(restart.Container.activeSelf);
        Assert.True(JsonUtility.FromJson<GameSettingsData>(File.ReadAllText(settingsPath)).lightingEnabled);
    }

    [Fact]
    public void ReleaseBuildQuitsWhenSteamDoesNotConfirmOwnership()
    {
        GameInfoManager info = Boot.Build(1);
        // Release is set right after Build, with no frame run before it. One frame later a quit
        // has been requested.
        Set(info, "buildType", BUILD_TYPE.Release);
        EngineHost.RunFrame();
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void CreditsReturnToMainMenuOnBack()
    {
        Boot.Open(0);
        Run(() => Info != null && Info.ActiveScene.name == GameInfoManager.SceneMainMenu && !Info.IsLoading);
        Info.SetPlayerDescription(new PlayerDescription(0, NetPlayer.Players[0]));
        OnLoad(GameInfoManager.SceneCredits, () =>
        {
            // Loading the credits scene will unload the main menu. Back from the credits then has
            // to load the main menu again.
            Set(Info.FindSceneContainer(GameInfoManager.SceneCredits), "scenesToUnload", new[] { GameInfoManager.SceneMainMenu });
            new GameObject("Credits").AddComponent<CreditsController>();
        });
        Info.LoadScene(GameInfoManager.SceneCredits);
        Run(() => Info.ActiveScene.name == GameInfoManager.SceneCredits && !Info.IsLoading);

        Press(0, "mBack");
        // Back starts the load at once, within the press's frames.
        Assert.True(Info.IsLoading);
        Run(() => Info.ActiveScene.name == GameInfoManager.SceneMainMenu && !Info.IsLoading);
        Assert.False(Info.FindSceneContainer(GameInfoManager.SceneCredits).ObjectsContainer.activeSelf);
    }
}
