using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Lobby, store, customization, challenges and names, run through the game's own scripts.</summary>
public class LoadoutTests : EngineTest
{
    // ---- scene building ----
    static GameObject Go(string name, GameObject parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }

    static T Add<T>(string name, GameObject parent = null) where T : Component
    {
        return Go(name, parent).AddComponent<T>();
    }

    /// <summary>A button as the UI prefabs hold it: an Image, the Button and a Text label.</summary>
    static Button Btn(string name, GameObject parent)
    {
        GameObject go = Go(name, parent);
        go.AddComponent<Image>();
        Add<Text>("Text", go);
        return go.AddComponent<Button>();
    }

    static Challenge NewChallenge(string key, string path, Challenge.DURATION duration, Challenge.TYPE type)
    {
        Challenge c = new Challenge();
        Set(c, "key", key); Set(c, "serverPath", path); Set(c, "duration", duration); Set(c, "type", type);
        return c;
    }

    /// <summary>Every loaded scene gets the SceneContainer GameInfoManager looks for, as scene data would hold.</summary>
    static void AddContainer(Scene scene, LoadSceneMode mode)
    {
        GameObject root = Go(scene.name + " Root", null, false);
        SceneContainer container = root.AddComponent<SceneContainer>();
        Set(container, "sceneName", scene.name);
        Set(container, "objectsContainer", Go("Objects", root));
        root.SetActive(true);
    }

    /// <summary>The boot object: GameInfoManager with its camera, fade and a child NetControllerImpl.</summary>
    protected GameInfoManager Boot(params Challenge[] challenges)
    {
        GameObject camera = EngineHost.NewPrefab("Main Camera");
        camera.AddComponent<Camera>();
        GameObject boot = Go("Boot", null, false);
        GameInfoManager info = boot.AddComponent<GameInfoManager>();
        boot.AddComponent<MenuHighlight>();
        GameObject fade = Go("Fade", boot);
        fade.AddComponent<CanvasGroup>();
        Set(info, "universalFadeUI", fade.AddComponent<FadeUI>());
        Set(info, "netController", Add<NetControllerImpl>("Net", boot));
        Set(info, "mainCameraPrefab", camera);
        Set(info, "challenges", challenges);
        Set(info, "languages", new[] { "English" });
        Set(info, "dialogueUI", Add<DialogueUI>("Dialogue", boot));
        boot.AddComponent<SteamManager>();
        boot.AddComponent<SteamLeaderboards>();
        boot.AddComponent<SteamGameManager>();
        boot.SetActive(true);
        SceneManager.sceneLoaded += AddContainer;
        AddContainer(SceneManager.GetActiveScene(), LoadSceneMode.Single);
        info.Initialize();
        Singleton<SteamGameManager>.Instance.Initialize();
        EngineHost.RunFrame();
        return info;
    }

    public override void Dispose()
    {
        SceneManager.sceneLoaded -= AddContainer;
        base.Dispose();
    }

    static PlayerDescription Join(GameInfoManager info, int number, string profile)
    {
        PlayerDescription player = new PlayerDescription(number, NetPlayer.Players[number]);
        player.Profile = new ProfileData(profile);
        info.SetPlayerDescription(player);
        return player;
    }

    // ---- names ----
    [Fact]
    public void NamesAreUnusedUntilAListRunsOutThenRepeat()
    {
        NameGenerator names = Add<NameGenerator>("Names");
        foreach (string sex in new[] { "female", "male", "unisex", "robot" })
            Set(names, sex + "NamesPath", "Names/" + sex);
        names.InitializeNamesList();

        string[] robots = File.ReadAllText(Path.Combine(Application.dataPath, "Resources/Names/robot.txt")).Split('\n');
        string[] drawn = robots.Select(_ => names.GetRandomName((int)Sex.robot)).ToArray();
        Assert.Equal(robots.OrderBy(n => n), drawn.OrderBy(n => n));
        Assert.Contains(names.GetRandomName((int)Sex.robot), robots);
    }

    // ---- challenges ----
    LoadChallengeMode ChallengeMenu(out MainMenuSharedData menu, out LeaderboardsUIController board)
    {
        GameObject go = Go("Main Menu", null, false);
        menu = go.AddComponent<MainMenuSharedData>();
        menu.CanInput = true;
        LoadChallengeMode load = go.AddComponent<LoadChallengeMode>();
        Set(load, "detailsTextField", Add<Text>("Details", go));
        Set(load, "cancelButton", Go("Cancel", go));
        Set(load, "fadeOverlay", Go("Overlay", go));
        Menu challengeMenu = Add<Menu>("Challenge Menu", go);
        Set(challengeMenu, "container", Go("Container", challengeMenu.gameObject));
        Set(challengeMenu, "buttons", new[] { Btn("Back", challengeMenu.gameObject) });
        Set(load, "associatedMenu", challengeMenu);
        menu.CurrentMenu = challengeMenu;

        GameObject ui = Go("Leaderboards", go, false);
        board = ui.AddComponent<LeaderboardsUIController>();
        foreach (string f in new[] { "rowsContainer", "loadingContainer", "errorContainer" }) Set(board, f, Go(f, ui));
        Set(board, "arrowUp", Btn("Up", ui)); Set(board, "arrowDown", Btn("Down", ui));
        Set(board, "challengeCountdown", Add<Text>("Countdown", ui)); Set(board, "boardTitle", Add<Text>("Title", ui));
        Set(board, "typeTabs", Enumerable.Range(0, 3).Select(i => Btn("Type", ui)).ToArray());
        Set(board, "categoryTabs", Enumerable.Range(0, 3).Select(i => { Button b = Btn("Category", ui); b.gameObject.AddComponent<ButtonHighlight>(); return b; }).ToArray());
        Type column = typeof(LeaderboardsUIController).GetNestedType("LeaderborardColumn", System.Reflection.BindingFlags.NonPublic);
        Array columns = Array.CreateInstance(column, 5);
        for (int i = 0; i < 5; i++) columns.SetValue(Set(Activator.CreateInstance(column), "highlight", Go("Highlight", ui)), i);
        Set(board, "columns", columns);
        Set(menu, "leaderboardsUI", board);
        go.SetActive(true);
        return load;
    }

    string ChallengeFile(string seedAndDate)
    {
        string path = Path.Combine(SaveDir, "challenge.txt");
        File.WriteAllText(path, seedAndDate);
        return "file://" + path;
    }

    [Fact]
    public void StarterChallengeSetsTheHiveAndLoadsTheLoadout()
    {
        Challenge daily = NewChallenge("Daily", ChallengeFile("1234\n2024-05-01"), Challenge.DURATION.Daily, Challenge.TYPE.Starter);
        GameInfoManager info = Boot(daily);
        PlayerDescription host = Join(info, 0, "Host");
        host.Profile.Goo = 500;
        Join(info, 1, "Guest 1");
        info.GameType = GAME_TYPE.Challenge;
        LoadChallengeMode load = ChallengeMenu(out MainMenuSharedData menu, out LeaderboardsUIController board);
        EngineHost.RunFrames(3);

        load.LoadChallenge("Daily");
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetSceneByName("Loadout").isLoaded, 600));

        Assert.Equal(1234, daily.Seed);
        Assert.Equal(new DateTime(2024, 5, 1), daily.Date);
        Assert.Equal(9, HiveManager.Instance.HiveDepth);
        Assert.False(HiveManager.Instance.HasQueen);
        Assert.True(HiveManager.Instance.AmbushesEnabled && HiveManager.Instance.BackpackEnabled);
        Assert.Equal(0, host.Profile.Goo);
        Assert.True(host.Profile.HasDataInconsistencies);
        Assert.Equal(1, info.PlayerDescriptionCount);
        Assert.False(board.gameObject.activeSelf);
    }

    [Fact]
    public void ChallengeRulesPerTypeAndAlreadyPlayedDailyGoesToLeaderboards()
    {
        Challenge daily = NewChallenge("Daily", ChallengeFile("7\n2024-05-01"), Challenge.DURATION.Daily, Challenge.TYPE.Hardcore);
        Challenge weekly = NewChallenge("Weekly", daily.ServerPath, Challenge.DURATION.Weekly, Challenge.TYPE.Endless);
        GameInfoManager info = Boot(daily, weekly);
        Join(info, 0, "Host");
        LoadChallengeMode load = ChallengeMenu(out MainMenuSharedData menu, out LeaderboardsUIController board);
        EngineHost.RunFrames(3);
        Singleton<SteamLeaderboards>.Instance.UploadScore(daily, 100);
        EngineHost.RunFrames(3);

        load.LoadChallenge("Daily");
        EngineHost.RunFrames(200);
        Assert.True(board.gameObject.activeSelf);
        Assert.False(info.IsLoading);
        Assert.False(menu.CanInput);

        // A weekly challenge is not checked against the leaderboard.
        board.Close();
        Assert.True(EngineHost.RunUntil(() => menu.CanInput, 60));
        load.LoadChallenge("Weekly");
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetSceneByName("Loadout").isLoaded, 600));
        Assert.Equal(99, HiveManager.Instance.HiveDepth);
        Assert.False(HiveManager.Instance.HasQueen);
    }
}
