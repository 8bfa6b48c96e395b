/*
 * Drives the game's platform layer inside the test engine host: Steam stats, achievements and
 * leaderboards, FMOD music and sound volumes, and the leaderboard screens. BootAndInitialize
 * builds a GameInfoManager holding three challenges whose seed files are written to the save
 * directory, adds the leaderboard and game managers, clears SteamStats' flags and runs a few
 * engine frames so its callbacks complete before any assertion. Private fields and nonpublic
 * nested types are filled through Set, Get and Activator, so these tests depend on those member
 * names. The leaderboard test chains the score uploader into the board screen and reads the
 * uploaded entries back page by page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FMOD.Studio;
using FMODUnity;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlatformTests : EngineTest
{
    /// <summary>
    /// GameInfoManager of the running test, assigned by BootAndInitialize or directly by the music
    /// test; the leaderboard test reads its challenges and sets the current one.
    /// </summary>
    GameInfoManager info;

    /// <summary>
    /// Builds a challenge whose serverPath points at a local file holding a seed line and a
    /// start-date line; key, duration, type, ranking and sort order are written into private
    /// fields.
    /// </summary>
    Challenge MakeChallenge(string key, Challenge.DURATION duration, Challenge.TYPE type, Challenge.RANK_METHOD rank, ELeaderboardSortMethod sort, string date)
    {
        // Naming the file after the key gives each challenge its own seed file in the save
        // directory.
        string seed = Path.Combine(SaveDir, key + ".txt");
        File.WriteAllText(seed, "1234\n" + date + "\n");
        Challenge c = new Challenge();
        Set(c, "key", key); Set(c, "serverPath", "file://" + seed); Set(c, "duration", duration);
        Set(c, "type", type); Set(c, "rankMethod", rank); Set(c, "sortMethod", sort);
        return c;
    }

    object App(uint id, bool dlc)
    {
        // SteamApp is a private nested type, so it is created by reflection; the true argument
        // allows its nonpublic constructor.
        object app = Activator.CreateInstance(typeof(SteamGameManager).GetNestedType("SteamApp", System.Reflection.BindingFlags.NonPublic), true);
        Set(app, "id", id); Set(app, "isDLC", dlc);
        return app;
    }

    void BootAndInitialize()
    {
        GameObject go = new GameObject("GameInfoManager");
        info = go.AddComponent<GameInfoManager>();
        Set(info, "challenges", new[] {
            MakeChallenge("Daily", Challenge.DURATION.Daily, Challenge.TYPE.Starter, Challenge.RANK_METHOD.Score, ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending, "2024-03-05 00:00:00Z"),
            MakeChallenge("Weekly", Challenge.DURATION.Weekly, Challenge.TYPE.Starter, Challenge.RANK_METHOD.Score, ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending, "2024-03-04 00:00:00Z"),
            MakeChallenge("Speedrun", Challenge.DURATION.Weekly, Challenge.TYPE.Speedrun, Challenge.RANK_METHOD.Speed, ELeaderboardSortMethod.k_ELeaderboardSortMethodAscending, "2024-03-04 00:00:00Z") });
        go.AddComponent<SteamLeaderboards>();
        SteamGameManager steam = go.AddComponent<SteamGameManager>();
        // The element type can only be named at run time, so App(0, false) is built just to obtain
        // it; the second entry, marked DLC, carries the id the first test gives a locked item.
        Array apps = Array.CreateInstance(App(0, false).GetType(), 2);
        apps.SetValue(App(480, false), 0); apps.SetValue(App(9001, true), 1);
        Set(steam, "apps", apps);
        // Clearing both flags makes Initialize start from an uninitialized state, so StatsReceived
        // afterwards reflects this run and not an earlier one.
        Set(Set(SteamStats.Instance, "initialized", false), "statsReceived", false);
        steam.Initialize();
        // The frames let the stats and leaderboard lookups started by Initialize deliver their
        // results.
        EngineHost.RunFrames(3);
    }

    [Fact]
    public void InitializeRequestsStatsFindsBoardsAndKeepsDlcLocked()
    {
        BootAndInitialize();

        Assert.True(SteamStats.Instance.StatsReceived);
        var boards = new HashSet<SteamLeaderboard_t>();
        // Each challenge maps to its own board; a set of three handles with no default value means
        // every lookup found a distinct board.
        foreach (Challenge c in info.Challenges) boards.Add(Singleton<SteamLeaderboards>.Instance.GetLeaderboard(c).SteamLeaderboard);
        Assert.Equal(3, boards.Count);
        Assert.DoesNotContain(default(SteamLeaderboard_t), boards);
        // The Weekly challenge's seed date is a midnight start, and its reset time lands exactly
        // seven days later.
        Assert.Equal(new DateTime(2024, 3, 11, 0, 0, 0, DateTimeKind.Utc), Singleton<SteamLeaderboards>.Instance.GetLeaderboard(info.Challenges[1]).ResetTime);

        LockEquipmentData dlcItem = Set(new LockEquipmentData(), "appId", 9001u);
        // An item tied to the DLC app id is locked here; one with no app id set is met.
        Assert.False(dlcItem.AreRequirementsMet(null));
        Assert.True(new LockEquipmentData().AreRequirementsMet(null));
    }

    [Fact]
    public void UnlockedAchievementIsStoredAndStatsKeepTheirTotals()
    {
        var log = new List<string>();
        // Captures every log line so the Steam result messages can be checked; the handler is
        // removed before any assertion so it cannot collect lines from other tests.
        Application.LogCallback listen = (text, stack, type) => log.Add(text);
        Application.logMessageReceived += listen;
        SteamAchievements achievements = new GameObject("SteamAchievements").AddComponent<SteamAchievements>();
        EngineHost.RunFrames(2);
        achievements.TriggerAndUnlock(SteamAchievements.Achievement.ACH_JUMP_FIRST_HIVE);
        EngineHost.RunFrames(2);
        Application.logMessageReceived -= listen;

        bool achieved;
        Assert.True(SteamUserStats.GetAchievement("ACH_JUMP_FIRST_HIVE", out achieved) && achieved);
        Assert.Contains("StoreStats - success", log);
        Assert.Contains("Achievement 'ACH_JUMP_FIRST_HIVE' unlocked!", log);

        // Clearing initialized lets Initialize run again so the stat increments below start from a
        // fresh load.
        Set(SteamStats.Instance, "initialized", false);
        SteamStats.Instance.Initialize();
        // Increments add up before Sync stores them: 1 + 2 gives 3 NPCs and 1.5 + 2 gives 3.5 hive
        // time.
        SteamStats.Instance.IncrementStat("collected_NPCs", 1);
        SteamStats.Instance.IncrementStat("collected_NPCs", 2);
        SteamStats.Instance.IncrementStat("time_InHive", 1.5f);
        SteamStats.Instance.IncrementStat("time_InHive", 2f);
        SteamStats.Instance.Sync();
        EngineHost.RunFrame();
        int npcs; float hive;
        SteamUserStats.GetStat("collected_NPCs", out npcs);
        SteamUserStats.GetStat("time_InHive", out hive);
        Assert.Equal(3, npcs);
        Assert.Equal(3.5f, hive);
    }

    [Fact]
    public void MusicSwitchesTracksAndSoundsUseSettingsVolumes()
    {
        info = new GameObject("GameInfoManager").AddComponent<GameInfoManager>();
        // Volumes are percentages: 40 becomes 0.4 on the music event and 70 becomes 0.7 on
        // one-shots.
        info.GameSettings = new GameSettingsData { musicVolume = 40, soundVolume = 70 };
        // currentTrack is static, so it is reset to None; otherwise the first Title request could
        // match a track left from another test and be ignored.
        AudioController.currentTrack = AudioController.MusicTrackList.None;

        AudioController.PlayTrack(AudioController.MusicTrackList.Title);
        EventInstance title = AudioController.MusicEvent;
        // Requesting the playing track again reuses the same instance, which is why only two event
        // paths are ever created.
        AudioController.PlayTrack(AudioController.MusicTrackList.Title);
        Assert.Same(title, AudioController.MusicEvent);
        AudioController.PlayTrack(AudioController.MusicTrackList.Campaign);
        EventInstance campaign = AudioController.MusicEvent;
        Assert.Equal(new[] { "event:/Music/Title", "event:/Music/Campaign" }, RuntimeManager.Instances.ConvertAll(i => i.path));
        Assert.False(title.playing);
        // The old track is stopped with a fade-out rather than cut off.
        Assert.Equal(STOP_MODE.ALLOWFADEOUT, title.lastStopMode);
        Assert.True(campaign.playing);
        Assert.Equal(0.4f, campaign.volume);

        AudioController.PauseMusic();
        Assert.True(AudioController.IsPaused());
        // Pausing the music does not block sound effects, which still play at the sound volume.
        AudioController.PlayOneShot("event:/SFX/Explosion", new Vector3(1, 2, 0));
        Assert.Equal(0.7f, RuntimeManager.Played[0].volume);
        Assert.Equal("event:/SFX/Explosion", RuntimeManager.Played[0].path);
    }

    /// <summary>
    /// Creates a private nested type of LeaderboardsUIController and fills it from alternating
    /// field-name and value arguments; an odd count would index past the array.
    /// </summary>
    static object Nested(string type, params object[] fieldThenValue)
    {
        object o = Activator.CreateInstance(typeof(LeaderboardsUIController).GetNestedType(type, System.Reflection.BindingFlags.NonPublic), true);
        for (int i = 0; i < fieldThenValue.Length; i += 2) Set(o, (string)fieldThenValue[i], fieldThenValue[i + 1]);
        return o;
    }

    static T Child<T>(Transform parent, string name = "UI") where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// ButtonHighlight receives the sprite shown on the player's own row; buttons made without one
    /// get null. A Text child serves as the label.
    /// </summary>
    static Button MakeButton(Transform parent, Sprite highlight = null)
    {
        Button b = Child<Image>(parent, "Button").gameObject.AddComponent<Button>();
        Set(b.gameObject.AddComponent<ButtonHighlight>(), "highlightButtonImage", highlight);
        Child<Text>(b.transform);
        return b;
    }

    [Fact]
    public void UploadedScoresShowRankedWithOwnRowHighlighted()
    {
        BootAndInitialize();
        // Player 0 gets a description so the board has a local player, shown as "Player".
        info.SetPlayerDescription(new PlayerDescription(0, new NetPlayer(0, Rewired.ReInput.players.GetPlayer(0))));
        Challenge speedrun = info.Challenges[2];
        info.CurrentChallenge = speedrun;
        SteamLeaderboard_t board = Singleton<SteamLeaderboards>.Instance.GetLeaderboard(speedrun).SteamLeaderboard;
        CSteamID ann = new CSteamID(76561197960265800ul), bob = new CSteamID(76561197960265801ul);
        SteamFriends.AddUser(ann, "Ann", true);
        SteamFriends.AddUser(bob, "Bob", true);
        // For the speedrun board the uploaded score is the time in milliseconds, followed by the
        // displayed score and depth: 61000 appears as 01:01.000 with score 900 and depth 4.
        SteamUserStats.UploadLeaderboardScoreFor(bob, board, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, 99000, 300, 2);
        SteamUserStats.UploadLeaderboardScoreFor(ann, board, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, 61000, 900, 4);
        for (ulong i = 4; i <= 9; i++) {
            // Non-friends ranked 4 to 9: the global board holds one entry more than two pages of four rows.
            SteamFriends.AddUser(new CSteamID(76561197960265800ul + i), "Rank" + i, false);
            // Times of 104000 to 109000 ms all sort after Bob's 99000 on the ascending board,
            // giving ranks 4 to 9.
            SteamUserStats.UploadLeaderboardScoreFor(new CSteamID(76561197960265800ul + i), board, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, 100000 + (int)i * 1000, 100, 1);
        }

        GameObject uploaderObject = new GameObject("Upload");
        LeaderboardsUploadUIController uploader = uploaderObject.AddComponent<LeaderboardsUploadUIController>();
        GameObject menuObject = new GameObject("ErrorMenu");
        // The error menu and its dialog start hidden; the uploader only needs a place to report
        // failures.
        menuObject.SetActive(false);
        Menu errorMenu = menuObject.AddComponent<Menu>();
        Set(errorMenu, "container", new GameObject("ErrorDialog"));
        errorMenu.Container.SetActive(false);
        Set(uploader, "submittingUI", new GameObject("Submitting"));
        Set(uploader, "errorMenu", errorMenu);
        // Uploads score 1200, depth 7 and 75.5 s; the second, slower run of 80 s is not the one
        // shown later, since the rows still read 1200 and 01:15.500.
        uploader.UploadScore(1200, 7, 75.5f);
        // Each upload must finish before the next starts; RunUntil gives it at most 200 frames.
        Assert.True(EngineHost.RunUntil(() => !uploader.IsUploading, 200));
        uploader.UploadScore(1500, 9, 80f);
        Assert.True(EngineHost.RunUntil(() => !uploader.IsUploading, 200));

        Sprite highlight = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
        GameObject panel = new GameObject("Leaderboards");
        // The panel is inactive while its controller is added and wired, so the controller's
        // startup code waits until Open activates it with all fields set.
        panel.SetActive(false);
        LeaderboardsUIController ui = panel.AddComponent<LeaderboardsUIController>();
        // Four rows of five cells: rank, name, score, time and depth.
        Array rows = Array.CreateInstance(Nested("LeaderboardRow").GetType(), 4), columns = Array.CreateInstance(Nested("LeaderborardColumn").GetType(), 5);
        var cells = new Text[4, 5];
        for (int i = 0; i < 4; i++)
        {
            GameObject row = Child<RectTransform>(panel.transform, "Row").gameObject;
            for (int c = 0; c < 5; c++) cells[i, c] = Child<Text>(row.transform);
            rows.SetValue(Nested("LeaderboardRow", "container", row, "button", MakeButton(row.transform, highlight), "rank", cells[i, 0], "id", cells[i, 1], "score", cells[i, 2], "time", cells[i, 3], "depth", cells[i, 4]), i);
        }
        for (int c = 0; c < 5; c++) columns.SetValue(Nested("LeaderborardColumn", "highlight", new GameObject("Highlight")), c);
        Set(ui, "rows", rows); Set(ui, "columns", columns);
        Set(ui, "typeTabs", new[] { MakeButton(panel.transform), MakeButton(panel.transform), MakeButton(panel.transform) });
        Set(ui, "categoryTabs", new[] { MakeButton(panel.transform), MakeButton(panel.transform), MakeButton(panel.transform) });
        Set(ui, "arrowUp", MakeButton(panel.transform)); Set(ui, "arrowDown", MakeButton(panel.transform));
        foreach (string text in new[] { "boardTitle", "challengeCountdown" }) Set(ui, text, Child<Text>(panel.transform));
        foreach (string container in new[] { "rowsContainer", "loadingContainer", "errorContainer" }) Set(ui, container, new GameObject(container));

        ui.Open(speedrun);
        EngineHost.RunFrames(3);
        Rewired.Player host = Rewired.ReInput.players.GetPlayer(0);
        // The back button is pressed and released over two frames, which closes the panel before
        // it is opened again.
        host.SetButton("mBack", true);
        EngineHost.RunFrame();
        host.SetButton("mBack", false);
        EngineHost.RunFrame();
        Assert.False(panel.activeSelf);
        ui.Open(speedrun);
        EngineHost.RunFrames(3);

        Assert.True(((GameObject)Get(ui, "rowsContainer")).activeSelf);
        string[][] shown = new string[3][];
        for (int i = 0; i < 3; i++) shown[i] = new[] { cells[i, 0].text, cells[i, 1].text, cells[i, 2].text, cells[i, 3].text, cells[i, 4].text };
        Assert.Equal(new[] { "1", "Ann", "900", "01:01.000", "4" }, shown[0]);
        Assert.Equal(new[] { "2", "Player", "1200", "01:15.500", "7" }, shown[1]);
        Assert.Equal(new[] { "3", "Bob", "300", "01:39.000", "2" }, shown[2]);
        // The friends board holds only Ann, the player and Bob, so the fourth row stays hidden.
        Assert.False(cells[3, 0].transform.parent.gameObject.activeSelf);
        Func<int, Sprite> rowSprite = i => cells[i, 0].transform.parent.GetComponentInChildren<Button>().image.overrideSprite;
        // Only the player's own row shows the highlight sprite.
        Assert.Same(highlight, rowSprite(1));
        Assert.Null(rowSprite(0));

        // Global pages: consecutive ranks, none skipped or repeated; the arrows follow the pages.
        GameObject up = ((Button)Get(ui, "arrowUp")).gameObject, down = ((Button)Get(ui, "arrowDown")).gameObject;
        Func<string> page = () => {
            var ranks = new List<string>();
            for (int i = 0; i < 4; i++) if (cells[i, 0].transform.parent.gameObject.activeSelf) ranks.Add(cells[i, 0].text);
            return string.Join(",", ranks) + (up.activeSelf ? " up" : "") + (down.activeSelf ? " down" : "");
        };
        // From the friends board this moves to the global board, nine entries in pages of four: 1
        // to 4, 5 to 8, then 9 alone with no down arrow.
        ui.CycleCategory(1);
        EngineHost.RunFrames(3);
        Assert.Equal("1,2,3,4 down", page());
        ui.CycleRow(1);
        EngineHost.RunFrames(3);
        Assert.Equal("5,6,7,8 up down", page());
        ui.CycleRow(1);
        EngineHost.RunFrames(3);
        Assert.Equal("9 up", page());
        ui.CycleRow(-1);
        EngineHost.RunFrames(3);
        Assert.Equal("5,6,7,8 up down", page());
        ui.CycleRow(-1);
        EngineHost.RunFrames(3);
        Assert.Equal("1,2,3,4 down", page());

        // Closed during a friends page turn, the board loads again when reopened.
        for (ulong i = 4; i <= 5; i++) SteamFriends.AddUser(new CSteamID(76561197960265800ul + i), "Rank" + i, true);
        // With Rank4 and Rank5 now friends the friends board holds five entries; the page turn
        // requested next is cut short by Close.
        ui.CycleCategory(-1);
        EngineHost.RunFrames(3);
        ui.CycleRow(1);
        ui.Close();
        ui.Open(speedrun);
        EngineHost.RunFrames(3);
        // After reopening, the board loads from its first page rather than the page the
        // interrupted turn asked for.
        Assert.Equal("1,2,3,4 down", page());
        // The own-rank category opens on the page holding the player's rank 2.
        ui.CycleCategory(-1);
        EngineHost.RunFrames(3);
        // Rank 2 lies on the first page of four, and the down arrow shows because five more global
        // entries follow.
        Assert.Equal("1,2,3,4 down", page());
    }
}
