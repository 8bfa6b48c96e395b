/*
 * Drives a leaderboard panel for Steam challenge boards. Open takes input away from all players,
 * picks the friends category and the board that matches the given challenge, and starts a
 * download. Type changes (ActivateType), category changes (ActivateCategory) and paging (CycleRow)
 * all lead into LoadScores. LoadScores sets the loading flag and hands a callback to
 * SteamLeaderboards, and UpdateRows, reached directly or through FinishGlobalCategoryActivation,
 * fills the rows and clears the flag. While loading is set, Update ignores everything but Back,
 * and the activation and paging methods return early. leaderboardEntryOffset,
 * cachedLeaderboardEntries and the arrow visibility together describe the current page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardsUIController : BaseUIController {

    /// <summary>
    /// Three tabs: index 0 shows the previous challenge key and index 2 the next one (see
    /// CycleTypes); index 1 is never relabeled or given a mouse highlight here.
    /// </summary>
    [SerializeField, Header("Buttons")]
    private Button[] typeTabs;
    /// <summary>
    /// Indexed by category: 0 is friends, 1 is global from the top, and 2 is global starting at the
    /// local user's page; see ActivateCategory.
    /// </summary>
    [SerializeField]
    private Button[] categoryTabs;
    [SerializeField]
    private Button closeButton;

    [SerializeField, Header("Text Fields")]
    private Text boardTitle;
    [SerializeField]
    private Text challengeCountdown;

    [Header("Containers"), SerializeField]
    private GameObject rowsContainer;
    [SerializeField]
    private GameObject loadingContainer;
    [SerializeField]
    private GameObject errorContainer;

    /// <summary>
    /// Indexes 2, 3 and 4 hold the score, time and depth highlights that HighlightRankedColumn
    /// lights.
    /// </summary>
    [SerializeField, Header("Columns")]
    private LeaderborardColumn[] columns;

    /// <summary>
    /// One entry per visible row; rows.Length is also the page size behind every offset and
    /// download range.
    /// </summary>
    [SerializeField, Header("Rows")]
    private LeaderboardRow[] rows;
    [SerializeField]
    private Button arrowUp;
    [SerializeField]
    private Button arrowDown;

    [Header("Inputs"), SerializeField]
    private PromptContainer[] inputPrompts;
    /// <summary>
    /// Seconds a held direction must accumulate before it repeats; also the value a counter snaps
    /// to on release, so the next press acts at once.
    /// </summary>
    [Tooltip("Delay between inputs"), SerializeField]
    private float inputDelay;

    private PlayerDescription controllingPlayer;
    private string steamName;
    /// <summary>
    /// Row last clicked through OpenSteamProfile; RevertRowHighlighting returns the highlight to
    /// it.
    /// </summary>
    private int currentRow;
    /// <summary>
    /// Position in GameInfoManager.Challenges of the board shown, kept in range by Mathf.Repeat in
    /// ActivateType.
    /// </summary>
    private int leaderboardIndex;
    /// <summary>
    /// Zero-based index of the first entry on the current page, kept at a multiple of rows.Length
    /// and never negative; global downloads ask for ranks offset+1 to offset+rows.Length.
    /// </summary>
    private int leaderboardEntryOffset;
    /// <summary>
    /// Set by LoadScores and DelayUpdatingCachedRows, and cleared by UpdateRows (through Loading)
    /// or OnDisable.
    /// </summary>
    private bool loading;
    /// <summary>
    /// False between Close and the end of Open, which forces ActivateType and ActivateCategory to
    /// run even when the index is unchanged.
    /// </summary>
    private bool opened;
    private bool inFriendsCategory;
    /// <summary>
    /// Repeat counters for the horizontal and vertical axes, counting seconds of held input since
    /// the last step.
    /// </summary>
    private float categoryInputDelay;
    private float rowInputDelay;
    /// <summary>
    /// Full friends download, kept so friends pages can be shown by offset without new requests; an
    /// empty struct (entry count 0) means pages must be downloaded.
    /// </summary>
    private Steamworks.LeaderboardScoresDownloaded_t cachedLeaderboardEntries;
    /// <summary>
    /// Starts at -1 so the first CycleCategory wraps to 0 and ActivateCategory(0) counts as a
    /// change.
    /// </summary>
    private int currentCategory = -1;
    private Steamworks.ELeaderboardDataRequest currentLeadboardCategory = Steamworks.ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends;
    private Action closingCallback;
    private Coroutine countdownCoroutine;
    private Coroutine tabCoroutine;

    /// <summary>
    /// Order matters: ActivateCategory runs while opened is still false, so it only selects the
    /// friends request without downloading. ActivateType then always loads, also because opened is
    /// false, using that request. Setting opened last lets later calls skip unchanged indexes.
    /// </summary>
    public void Open(Challenge aLeaderboard, int aCategoryType = 0, Action aClosingCallback = null) {
        controllingPlayer = Singleton<GameInfoManager>.Instance.HostDescription;
        InputPromptManager.SetPromptSprite(controllingPlayer, inputPrompts, false);

        EnablePlayerInput(false);

        rowsContainer.SetActive(false);
        arrowDown.gameObject.SetActive(false);
        arrowUp.gameObject.SetActive(false);
        challengeCountdown.gameObject.SetActive(false);
        DisplayUI = true;

        // UpdateRows compares this name with each entry's persona name to highlight the local
        // user's row.
        steamName = Steamworks.SteamFriends.GetPersonaName();
        closingCallback = aClosingCallback;

        ActivateCategory(0);
        // Maps the challenge to a position in the challenge list: a daily Starter to 0, any other
        // Starter to 1, then Speedrun 2, Hardcore 3, Endless 4 and Dark 5; any other type calls no
        // ActivateType, so nothing is loaded.
        switch (aLeaderboard.Type) {
            case Challenge.TYPE.Starter:
                if (aLeaderboard.Duration == Challenge.DURATION.Daily) {
                    ActivateType(0);
                }
                else {
                    ActivateType(1);
                }
                break;
            case Challenge.TYPE.Speedrun:
                ActivateType(2);
                break;
            case Challenge.TYPE.Hardcore:
                ActivateType(3);
                break;
            case Challenge.TYPE.Endless:
                ActivateType(4);
                break;
            case Challenge.TYPE.Dark:
                ActivateType(5);
                break;
        }
        opened = true;
    }

    private void Update() {
        if (!loading) {
            // Cycle category tabs
            float categoryInput = InputUtilities.GetMenuInput(MENU_DIRECTION.horizontal, controllingPlayer.InputDevice);
            // A step fires only once the counter reaches inputDelay and then resets it to 0. While
            // the direction is held, the counter grows by NetTime.deltaTime, so with inputDelay
            // 0.3 holding right steps at once and again every 0.3 s. Releasing to exactly 0 snaps
            // the counter to inputDelay, so the next press fires immediately.
            if (categoryInputDelay >= inputDelay) {
                if (categoryInput > 0.1f) {
                    CycleCategory(1);
                    categoryInputDelay = 0f;
                }
                else if (categoryInput < -0.1f) {
                    CycleCategory(-1);
                    categoryInputDelay = 0f;
                }
            }
            else {
                if (categoryInput == 0f) {
                    categoryInputDelay = inputDelay;
                }
                else {
                    categoryInputDelay += NetTime.deltaTime;
                }
            }

            // Cycle rows
            float rowInput = InputUtilities.GetMenuInput(MENU_DIRECTION.vertical, controllingPlayer.InputDevice, true);
            // Same repeat rule as the category axis; a positive value pages forward (the offset
            // grows) and a negative one pages back.
            if (rowInputDelay >= inputDelay) {
                if (rowInput > 0.1f) {
                    CycleRow(1);
                    rowInputDelay = 0f;
                }
                else if (rowInput < -0.1f) {
                    CycleRow(-1);
                    rowInputDelay = 0f;
                }
            }
            else {
                if (rowInput == 0f) {
                    rowInputDelay = inputDelay;
                }
                else {
                    rowInputDelay += NetTime.deltaTime;
                }
            }

            // Cycle challenge type
            if (controllingPlayer.InputDevice.GetButtonUp("mTabLeft")) {
                ActivateType(leaderboardIndex - 1);
                if (tabCoroutine != null) {
                    StopCoroutine(tabCoroutine);
                }
                tabCoroutine = StartCoroutine(HighlightTab(typeTabs[0]));
            }
            else if (controllingPlayer.InputDevice.GetButtonUp("mTabRight")) {
                ActivateType(leaderboardIndex + 1);
                if (tabCoroutine != null) {
                    StopCoroutine(tabCoroutine);
                }
                tabCoroutine = StartCoroutine(HighlightTab(typeTabs[2]));
            }
        }
        // Back is checked outside the loading guard, so the panel can close during a download.
        if (controllingPlayer.InputDevice.GetButtonUp("mBack")) {
            Close();
        }
    }

    /// <summary>
    /// Download callback that fills every row, sets the paging arrows and ends loading. In the
    /// friends category the download holds the whole list and row i reads entry i+offset, so with
    /// 10 rows at offset 10 row 3 shows entry 13. In global categories each download is already the
    /// requested page, so row i reads entry i.
    /// </summary>
    private void UpdateRows(Steamworks.LeaderboardScoresDownloaded_t aLeaderboardEntries) {
        if (inFriendsCategory) {
            cachedLeaderboardEntries = aLeaderboardEntries;
        }

        // Clears all highlights; the loop re-highlights the row whose persona name matches the
        // local one.
        HighlightRow(-1);
        // Receives the two detail values stored with each score, which LeaderboardRow.Update
        // decodes by rank method.
        var details = new int[2];
        var challenge = Singleton<GameInfoManager>.Instance.Challenges[leaderboardIndex];
        for (int i = 0; i < rows.Length; ++i) {
            int leaderboardRank = !inFriendsCategory ? i : i + leaderboardEntryOffset;
            if (leaderboardRank < aLeaderboardEntries.m_cEntryCount) {
                var steamLeaderboardEntry = new Steamworks.LeaderboardEntry_t();
                if (Steamworks.SteamUserStats.GetDownloadedLeaderboardEntry(aLeaderboardEntries.m_hSteamLeaderboardEntries, leaderboardRank, out steamLeaderboardEntry, details, 2)) {
                    if (Steamworks.SteamFriends.GetFriendPersonaName(steamLeaderboardEntry.m_steamIDUser) == steamName) {
                        HighlightRow(i);
                    }
                    rows[i].Update(steamLeaderboardEntry, challenge.RankMethod, details);
                    rows[i].Container.SetActive(true);
                }
            }
            else {
                arrowDown.gameObject.SetActive(false);
                rows[i].Container.SetActive(false);
            }
        }
        // Global totals come from SteamLeaderboards, friends totals from the cached set.
        int entryCount = !inFriendsCategory ? Singleton<SteamLeaderboards>.Instance.GetLeaderboardEntryCount(challenge) : cachedLeaderboardEntries.m_cEntryCount;
        // The down arrow shows only when a further page exists: with 10 rows, offset 10 and 25
        // entries, 20 < 25 so it shows, while at offset 20 it hides. CycleRow reads both arrows to
        // decide whether it may page.
        if (leaderboardEntryOffset + rows.Length < entryCount) {
            arrowDown.gameObject.SetActive(true);
        }
        else {
            arrowDown.gameObject.SetActive(false);
        }
        if (leaderboardEntryOffset != 0) {
            arrowUp.gameObject.SetActive(true);
        }
        else {
            arrowUp.gameObject.SetActive(false);
        }
        // Shows the rows container again and lifts the input block.
        Loading(false);
    }

    /// <summary>
    /// Steps the board relative to the one shown.
    /// </summary>
    public void ActivateTypeByMouse(int aDirection) {
        ActivateType(leaderboardIndex + aDirection);
    }
    /// <summary>
    /// Ignored while loading. The index wraps over the challenge list, so with 6 challenges -1
    /// becomes 5 and 6 becomes 0. A new board resets to the first page and reloads in the current
    /// request type. LoadLeaderboard returns true only when a request started (Steam logged on),
    /// and only then is the reset countdown restarted.
    /// </summary>
    private void ActivateType(int aIndex) {
        if (loading) {
            return;
        }

        // This local shadows the field; the comparison below reads this.leaderboardIndex.
        int leaderboardIndex = (int)Mathf.Repeat(aIndex, Singleton<GameInfoManager>.Instance.Challenges.Length);
        if (leaderboardIndex != this.leaderboardIndex || !opened) {
            this.leaderboardIndex = leaderboardIndex;
            CycleTypes();
            var challenge = Singleton<GameInfoManager>.Instance.Challenges[this.leaderboardIndex];
            boardTitle.text = SmartLocalization.LanguageManager.Instance.GetTextValue("UI-Leaderboard-Title_" + challenge.Key);
            HighlightRankedColumn(challenge);
            leaderboardEntryOffset = 0;

            bool needsCountdown = LoadLeaderboard();
            if (needsCountdown == true) {
                DisplayLeaderboardResetCountdown();
            }
        }
    }
    /// <summary>
    /// Labels the side tabs with the raw Key of the neighbouring challenges, wrapping at both ends.
    /// </summary>
    private void CycleTypes() {
        typeTabs[0].GetComponentInChildren<Text>().text = Singleton<GameInfoManager>.Instance.Challenges[(int)Mathf.Repeat(leaderboardIndex - 1, Singleton<GameInfoManager>.Instance.Challenges.Length)].Key;
        typeTabs[2].GetComponentInChildren<Text>().text = Singleton<GameInfoManager>.Instance.Challenges[(int)Mathf.Repeat(leaderboardIndex + 1, Singleton<GameInfoManager>.Instance.Challenges.Length)].Key;
    }

    public void CycleCategory(int aDirection) {
        // From the initial -1, a step of +1 gives category 0.
        int categoryIndex = (int)Mathf.Repeat(currentCategory + aDirection, categoryTabs.Length);
        ActivateCategory(categoryIndex);
    }
    /// <summary>
    /// Ignored while loading. Each case empties the cache, so CycleRow downloads pages until a
    /// friends download refills it. After Open it resets to the first page and loads; during Open
    /// (opened false) the load is left to ActivateType.
    /// </summary>
    public void ActivateCategory(int aIndex) {
        if (loading) {
            return;
        }

        if (aIndex != currentCategory || !opened) {
            currentCategory = aIndex;
            bool loadGlobalEntries = false;
            // An index outside 0 to 2 keeps the previous request type and flags.
            switch (currentCategory) {
                case 0:
                    inFriendsCategory = true;
                    currentLeadboardCategory = Steamworks.ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends;
                    cachedLeaderboardEntries = new Steamworks.LeaderboardScoresDownloaded_t();
                    break;
                case 1:
                    inFriendsCategory = false;
                    currentLeadboardCategory = Steamworks.ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal;
                    cachedLeaderboardEntries = new Steamworks.LeaderboardScoresDownloaded_t();
                    break;
                case 2:
                    loadGlobalEntries = true;
                    inFriendsCategory = false;
                    currentLeadboardCategory = Steamworks.ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal;
                    cachedLeaderboardEntries = new Steamworks.LeaderboardScoresDownloaded_t();
                    break;
            }
            HighlightCategory(currentCategory);
            leaderboardEntryOffset = 0;
            if (opened) {
                LoadScores(0, rows.Length, loadGlobalEntries);
            }
        }
    }
    /// <summary>
    /// Ignored while loading. Moves a whole page only if the arrow in that direction is showing,
    /// since UpdateRows shows an arrow only when such a page exists. With 10 rows at offset 10,
    /// paging down gives offset 20 and, with no cache, downloads ranks 21 to 30.
    /// </summary>
    public void CycleRow(int aDirection) {
        if (loading) {
            return;
        }

        // Logic exist to check how much to offset by for each row.
        var needsToPullScores = false;
        if (aDirection < 0) {
            if (arrowUp.gameObject.activeSelf) {
                needsToPullScores = true;
                leaderboardEntryOffset -= rows.Length;
            }
        }
        else {
            if (arrowDown.gameObject.activeSelf) {
                needsToPullScores = true;
                leaderboardEntryOffset += rows.Length;
            }
        }
		// Keeps the offset non-negative.
		leaderboardEntryOffset = Mathf.Clamp(leaderboardEntryOffset, 0, int.MaxValue);
		if (needsToPullScores) {
            // A filled cache (friends only) is re-rendered locally; otherwise the global page is
            // downloaded and UpdateRows reads it from row 0.
            if (cachedLeaderboardEntries.m_cEntryCount > 0) {
                StartCoroutine(DelayUpdatingCachedRows());
            }
            else {
                LoadScores(leaderboardEntryOffset + 1, leaderboardEntryOffset + rows.Length);
            }
        }
    }
    /// <summary>
    /// Holds the loading state, which blocks input, for 0.25 s before re-rendering the cached
    /// friends list at the new offset; OnDisable clears loading if this is stopped.
    /// </summary>
    private IEnumerator DelayUpdatingCachedRows() {
        Loading(true);
        yield return NetWaitFor.Seconds(this, .25f);
        UpdateRows(cachedLeaderboardEntries);
    }
    /// <summary>
    /// Ignored while loading. Remembers the clicked row so highlighting reverts to it, then opens
    /// the Steam overlay on the ID stored by that row's last LeaderboardRow.Update.
    /// </summary>
    public void OpenSteamProfile(int aIndex) {
        if (loading) {
            return;
        }

        if (aIndex != currentRow) {
            currentRow = aIndex;
            HighlightRow(currentRow);
        }

        Steamworks.SteamFriends.ActivateGameOverlayToUser("steamid", rows[aIndex].SteamID);
    }

    /// <summary>
    /// Shows the pressed sprite for 0.1 s after a button-driven tab switch; clearing tabCoroutine
    /// tells Update that no flash is running.
    /// </summary>
    private IEnumerator HighlightTab(Button aButton) {
        aButton.image.overrideSprite = aButton.spriteState.pressedSprite;
        yield return NetWaitFor.Seconds(this, .1f);
        aButton.image.overrideSprite = null;
        tabCoroutine = null;
    }

    /// <summary>
    /// All highlights are cleared first so the previous board's column goes dark; Score, Speed and
    /// Depth then light columns 2, 3 and 4, and any other method lights none.
    /// </summary>
    private void HighlightRankedColumn(Challenge aChallenge) {
        // First, turn off all the highlighted columns
        foreach (var column in columns) {
            if (column.Highlight != null) {
                column.Highlight.SetActive(false);
            }
        }
        // Now enable the column per challenge
        switch (aChallenge.RankMethod) {
            case Challenge.RANK_METHOD.Score:
                columns[2].Highlight.SetActive(true);
                break;
            case Challenge.RANK_METHOD.Speed:
                columns[3].Highlight.SetActive(true);
                break;
            case Challenge.RANK_METHOD.Depth:
                columns[4].Highlight.SetActive(true);
                break;
        }
    }
    /// <summary>
    /// Highlights only the row at aRowIndex and clears the rest; -1 clears them all.
    /// </summary>
    public void HighlightRow(int aRowIndex) {
        for (int i = 0; i < rows.Length; i++) {
            bool shouldBeHighlighted = (aRowIndex == i);
            rows[i].Button.GetComponent<ButtonHighlight>().HighlightButton(rows[i].Button, shouldBeHighlighted);
        }
    }
    public void RevertRowHighlighting() {
        HighlightRow(currentRow);
    }
    /// <summary>
    /// Index 1 is the centre tab, which never gets this highlight.
    /// </summary>
    public void HightlightTypeByMouse(int aTypeIndex) {
        if (aTypeIndex != 1) {
            typeTabs[aTypeIndex].GetComponent<ButtonHighlight>().HighlightButton(typeTabs[aTypeIndex], true);
        }
    }
    public void RevertTypeHighlightingByMouse(int aTypeIndex) {
        if (aTypeIndex != 1) {
            typeTabs[aTypeIndex].GetComponent<ButtonHighlight>().HighlightButton(typeTabs[aTypeIndex], false);
        }
    }
    /// <summary>
    /// Lights the requested tab and keeps the active one lit, so a different index leaves two tabs
    /// lit.
    /// </summary>
    public void HighlightCategory(int aCategoryIndex) {
        for (int i = 0; i < categoryTabs.Length; i++) {
            bool shouldBeHighlighted = (aCategoryIndex == i || currentCategory == i);
            categoryTabs[i].GetComponent<ButtonHighlight>().HighlightButton(categoryTabs[i], shouldBeHighlighted);
        }
    }
    public void RevertCategoryHighlighting() {
        HighlightCategory(currentCategory);
    }

    /// <summary>
    /// Loads ranks 1 to rows.Length in the current request type, whatever the category.
    /// </summary>
    private bool LoadLeaderboard() {
        return LoadScores(1, rows.Length);
    }
    /// <summary>
    /// Without a Steam logon it shows the error panel, hides the rows and returns false without
    /// setting loading, so input stays live. Otherwise it sets loading and starts an async request
    /// whose callback path ends it: the around-user path goes through
    /// FinishGlobalCategoryActivation, and every other through UpdateRows. Returns true when a
    /// request started.
    /// </summary>
    private bool LoadScores(int aStartRange, int aEndRange, bool aGlobalScores = false) {
        if (Steamworks.SteamUser.BLoggedOn()) {
            errorContainer.SetActive(false);
        }
        else {
            errorContainer.SetActive(true);
            rowsContainer.SetActive(false);
            return false;
        }

        Loading(true);
        if (aGlobalScores) {
            Singleton<SteamLeaderboards>.Instance.CheckIfUserIsInLeaderboard(Singleton<GameInfoManager>.Instance.Challenges[leaderboardIndex], FinishGlobalCategoryActivation);
        }
        else {
            Singleton<SteamLeaderboards>.Instance.DownloadScores(Singleton<GameInfoManager>.Instance.Challenges[leaderboardIndex], currentLeadboardCategory, UpdateRows, aStartRange, aEndRange);
        }
        return true;
    }
    /// <summary>
    /// Receives the local user's own entry, if any. A ranked user gets the page around that rank
    /// from the global request chosen in ActivateCategory; an unranked user gets the top page.
    /// loading stays set across the second request, since LoadScores does not check it.
    /// </summary>
    private void FinishGlobalCategoryActivation(Steamworks.LeaderboardScoresDownloaded_t aLeaderboardEntries) {
        Steamworks.LeaderboardEntry_t steamLeaderboardEntry = new Steamworks.LeaderboardEntry_t();
        if (aLeaderboardEntries.m_cEntryCount > 0) {
            if (Steamworks.SteamUserStats.GetDownloadedLeaderboardEntry(aLeaderboardEntries.m_hSteamLeaderboardEntries, 0, out steamLeaderboardEntry, null, 0)) {
                // Snaps the player's rank to the start of its page, so with 10 rows a rank of 37
                // loads ranks 31 to 40.
                leaderboardEntryOffset = Mathf.Clamp((steamLeaderboardEntry.m_nGlobalRank - 1) / rows.Length * rows.Length, 0, int.MaxValue);
                LoadScores(leaderboardEntryOffset + 1, leaderboardEntryOffset + rows.Length);
            }
        }
        else {
            LoadLeaderboard();
        }
    }

    /// <summary>
    /// Stops any earlier countdown so only one coroutine writes the text, then starts one for the
    /// current board.
    /// </summary>
    private void DisplayLeaderboardResetCountdown() {
        if (countdownCoroutine != null) {
            StopCoroutine(countdownCoroutine);
        }
        countdownCoroutine = StartCoroutine(DisplayTime());
        challengeCountdown.gameObject.SetActive(true);
    }
    /// <summary>
    /// Runs until stopped. The leaderboard is looked up once, so a board change needs a restart,
    /// which ActivateType performs. Each frame it shows the time left until ResetTime; once that
    /// time has passed, it asks the leaderboard to recalculate before formatting.
    /// </summary>
    private IEnumerator DisplayTime() {
        var currentLeaderboard = Singleton<SteamLeaderboards>.Instance.GetLeaderboard(Singleton<GameInfoManager>.Instance.Challenges[leaderboardIndex]);
        while (true) {
            TimeSpan timespan = currentLeaderboard.ResetTime - DateTime.UtcNow;
            if (timespan.TotalSeconds < 0d) {
                currentLeaderboard.RecalculateTime();
                timespan = currentLeaderboard.ResetTime - DateTime.UtcNow;
            }
            challengeCountdown.text = string.Format(LanguageManager.Instance.GetTextValue("UI-Leaderboard-Countdown"), ConvertTime(timespan));
            yield return null;
        }
    }
    /// <summary>
    /// Adds a day field only when Days is above zero, its width derived from the day count's
    /// digits; 5 h 6 min 7 s gives 05:06:07, and 1 day 2 h 3 min 4 s gives the day field followed
    /// by 02:03:04.
    /// </summary>
    private string ConvertTime(TimeSpan aTimeSpan) {
        if (aTimeSpan.Days > 0) {
            var dayCountFormat = StringUtilities.ConvertDigitCount(MathUtilities.DigitCount(aTimeSpan.Days));
            return string.Format("{0:" + dayCountFormat + "}:{1:00}:{2:00}:{3:00}", aTimeSpan.Days, aTimeSpan.Hours, aTimeSpan.Minutes, aTimeSpan.Seconds);
        }
        return string.Format("{0:00}:{1:00}:{2:00}", aTimeSpan.Hours, aTimeSpan.Minutes, aTimeSpan.Seconds);
    }

    /// <summary>
    /// Clearing opened makes the next Open reload even an unchanged board and category; input goes
    /// back to every player before the callback runs.
    /// </summary>
    public void Close() {
        EnablePlayerInput(true);
        DisplayUI = false;
        opened = false;
        if (closingCallback != null) {
            closingCallback();
        }
    }

    /// <summary>
    /// Swaps the rows for the loading container; the flag it sets gates Update and the activation
    /// methods.
    /// </summary>
    public void Loading(bool aIsLoading) {
        if (aIsLoading) {
            rowsContainer.SetActive(false);
            loadingContainer.SetActive(true);
        }
        else {
            rowsContainer.SetActive(true);
            loadingContainer.SetActive(false);
        }
        loading = aIsLoading;
    }

    /// <summary>
    /// Applies to every player description, not only the host.
    /// </summary>
    private void EnablePlayerInput(bool aEnable) {
        foreach (var players in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions) {
            players.CanInput = aEnable;
        }
    }
    /// <summary>
    /// Stops the countdown and delayed coroutines when the panel is hidden so they never update
    /// inactive UI; a stopped cached page turn never reaches UpdateRows, so loading is cleared here.
    /// </summary>
    private void OnDisable() {
        StopAllCoroutines();
        loading = false;
    }

    /// <summary>
    /// Inspector-bound widgets for one row, plus the Steam ID of the entry shown last.
    /// </summary>
    [Serializable]
    private class LeaderboardRow {
        [SerializeField]
        private GameObject container;
        [SerializeField]
        private Button button;
        [SerializeField]
        private Text rank;
        [SerializeField]
        private Text id;
        [SerializeField]
        private Text score;
        [SerializeField]
        private Text time;
        [SerializeField]
        private Text depth;

        private Steamworks.CSteamID steamID;

        public GameObject Container {
            get {
                return container;
            }
        }
        public Button Button {
            get {
                return button;
            }
        }
        public Text Rank {
            get {
                return rank;
            }
        }
        public Text ID {
            get {
                return id;
            }
        }
        public Text Score {
            get {
                return score;
            }
        }
        public Text Time {
            get {
                return time;
            }
        }
        public Text Depth {
            get {
                return depth;
            }
        }
        public Steamworks.CSteamID SteamID {
            get {
                return steamID;
            }
        }

        /// <summary>
        /// Decodes an entry the way LeaderboardsUploadUIController packs it: the Steam score is the
        /// ranked value, and the two details hold the others (Score: time in ms, then depth; Speed:
        /// score, then depth; Depth: score, then time in ms).
        /// </summary>
        public void Update(Steamworks.LeaderboardEntry_t aEntry, Challenge.RANK_METHOD aRankBy, int[] aDetails) {
            steamID = aEntry.m_steamIDUser;
            rank.text = aEntry.m_nGlobalRank.ToString();
            switch (aRankBy) {
                case Challenge.RANK_METHOD.Score:
                    score.text = aEntry.m_nScore.ToString();
                    time.text = ConvertTime(aDetails[0]);
                    depth.text = aDetails[1].ToString();
                    break;
                case Challenge.RANK_METHOD.Speed:
                    score.text = aDetails[0].ToString();
                    time.text = ConvertTime(aEntry.m_nScore);
                    depth.text = aDetails[1].ToString();
                    break;
                case Challenge.RANK_METHOD.Depth:
                    score.text = aDetails[0].ToString();
                    time.text = ConvertTime(aDetails[1]);
                    depth.text = aEntry.m_nScore.ToString();
                    break;
            }
            // RequestUserInformation returns false when the persona data is already available, so
            // the name is written only then; when it returns true, the text keeps its current
            // value.
            var hasFetchedName = Steamworks.SteamFriends.RequestUserInformation(steamID, true);
            if (!hasFetchedName) {
                id.text = Steamworks.SteamFriends.GetFriendPersonaName(steamID);
            }
        }

        /// <summary>
        /// Formats milliseconds as MM:SS.mmm, adding an hour field only when Hours is above zero;
        /// 83456 gives 01:23.456.
        /// </summary>
        private string ConvertTime(int aTime) {
            var timespan = TimeSpan.FromMilliseconds(aTime);
            if (timespan.Hours > 0) {
                var hourCountFormat = StringUtilities.ConvertDigitCount(MathUtilities.DigitCount(timespan.Hours));
                return string.Format("{0:" + hourCountFormat + "}:{1:00}:{2:00}.{3:000}", timespan.Hours, timespan.Minutes, timespan.Seconds, timespan.Milliseconds);
            }
            return string.Format("{0:00}:{1:00}.{2:000}", timespan.Minutes, timespan.Seconds, timespan.Milliseconds);
        }
    }
    /// <summary>
    /// Pairs a column's header with the highlight object that HighlightRankedColumn toggles.
    /// </summary>
    [Serializable]
    private class LeaderborardColumn {
        [SerializeField]
        GameObject header;
        [SerializeField]
        GameObject highlight;

        public GameObject Header {
            get {
                return header;
            }
        }
        public GameObject Highlight {
            get {
                return highlight;
            }
        }
    }
}
