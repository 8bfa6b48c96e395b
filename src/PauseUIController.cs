/*
 * Drives the pause screen for the player who opened it. It walks a tree of Menu objects, sending
 * that player's input either to menu navigation or to the settings controller, and it shows
 * collected relic icons with their counts. It also offers kicking other players and quitting.
 * Initialize must run before use, because it sets the starting menu, the settings controller and
 * the static Instance. Kicks and pause exit travel as network messages when online and act locally
 * when offline. Quit saves each player's stats before loading the next scene. Audio follows the
 * component's enabled state, but only offline.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PauseUIController : BaseUIController
{
    [Header("Relics")]
    [SerializeField]
    private ScrollRect relicIconsContainer;
    [SerializeField]
    private GameObject relicIconPrefab;
    [Header("Menus")]
    [SerializeField]
    private Menu startingMenu;
    [SerializeField]
    private Menu kickMenu;
    [SerializeField]
    private Menu settingsMenu;
    [SerializeField]
    private Text kickTextField;
    [Header("Slots")]
    [SerializeField]
    private PlayerSlot[] playerSlots;
    /// <summary>
    /// Assigned in Initialize rather than on load, so Instance stays null until Initialize has run.
    /// </summary>
    private static PauseUIController instance;
    /// <summary>
    /// The player whose input device drives the menus; Update reads it every frame, so it must be
    /// assigned before this component is enabled.
    /// </summary>
    private PlayerDescription pausedPlayerDescription;
    private SettingsController settingsController;
    /// <summary>
    /// The menu now shown; LoadMenu moves it down to a submenu by name, and LoadParentMenu moves it
    /// back up through ParentMenu.
    /// </summary>
    private Menu currentMenu;
    /// <summary>
    /// Seconds since the last horizontal settings step; another step is allowed once this reaches
    /// inputDelay.
    /// </summary>
    private float settingValueInputDelay;
    /// <summary>
    /// The same timer for vertical steps, which cycle between settings.
    /// </summary>
    private float settingInputDelay;
    /// <summary>
    /// One icon per RelicID, so obtaining a relic again updates its existing icon instead of adding
    /// another.
    /// </summary>
    private Dictionary<string, RelicIcon> obtainedRelics = new Dictionary<string, RelicIcon>();
    /// <summary>
    /// Cleared by the first Quit, so a repeated Quit does not unload and load scenes again.
    /// </summary>
    private bool canInput = true;
    private float inputDelay = 0.2f;

    public PlayerDescription PausedPlayerDescription
    {
        get { return pausedPlayerDescription; }
        set { pausedPlayerDescription = value; }
    }
    /// <summary>
    /// Treats button 1 of the starting menu as the kick entry; setting the value also redraws that
    /// button as highlighted or disabled, so its look matches its state.
    /// </summary>
    public bool KickMenuInteractable
    {
        get { return startingMenu.Buttons[1].interactable; }
        set
        {
            startingMenu.Buttons[1].interactable = value;
            if (value)
            {
                startingMenu.Highlight.HighlightButton(startingMenu.Buttons[1], false);
            }
            else
            {
                startingMenu.Highlight.DisplayDisabledButton(startingMenu.Buttons[1]);
            }
        }
    }
    public static PauseUIController Instance
    {
        get { return PauseUIController.instance; }
    }

    /// <summary>
    /// One slot per kick button; slot i stands for player number i + 1.
    /// </summary>
    [Serializable]
    private class PlayerSlot
    {
        [SerializeField]
        private Button button;
        [SerializeField]
        private Text nameField;
        [SerializeField]
        private Image icon;
        [SerializeField]
        private Image connectionQuality;

        public Button Button
        {
            get { return button; }
        }
        public Text NameField
        {
            get { return nameField; }
        }
        public Image Icon
        {
            get { return icon; }
        }
        public Image ConnectionQuality
        {
            get { return connectionQuality; }
        }
    }

    /// <summary>
    /// Sets the first menu and syncs the kick slots, then hands the game UI canvas to the settings
    /// controller; Instance is published only after all of that.
    /// </summary>
    public void Initialize()
    {
        currentMenu = startingMenu;
        SyncKickMenu();
        settingsController = GetComponent<SettingsController>();
        settingsController.Initialize(HiveManager.Instance.LevelSharedData.GameUI.GetComponent<Canvas>());
        instance = this;
    }
    /// <summary>
    /// Kicking needs more than one player, and online it also needs draterex.Slot.isLocal(0). When
    /// allowed, slot i is filled from player number i + 1 (slot 0 from player 1), named by profile
    /// offline or by alias online. A player number with no player hides that slot's icon and
    /// disables its button. When kicking is not allowed, the slots are left untouched.
    /// </summary>
    public void SyncKickMenu()
    {
        if (draterex.Status.isOnline)
        {
            KickMenuInteractable = (Singleton<GameInfoManager>.Instance.PlayerDescriptionCount > 1 && draterex.Slot.isLocal(0));
        }
        else
        {
            KickMenuInteractable = (Singleton<GameInfoManager>.Instance.PlayerDescriptionCount > 1);
        }
        if (KickMenuInteractable)
        {
            for (int i = 0; i < playerSlots.Length; i++)
            {
                PlayerDescription playerDescription = Singleton<GameInfoManager>.Instance.GetPlayerDescriptionByPlayerNumber(i + 1);
                if (playerDescription != null)
                {
                    playerSlots[i].Icon.sprite = playerDescription.icon;
                    playerSlots[i].Icon.color = playerDescription.palette.primaryColor;
                    playerSlots[i].NameField.text = "Kick " + (!draterex.Status.isOnline ? playerDescription.Profile.name : draterex.Slot.getAlias(playerDescription.playerNumber));
                }
                else
                {
                    playerSlots[i].Icon.gameObject.SetActive(false);
                    playerSlots[i].Button.interactable = false;
                }
            }
        }
    }

    /// <summary>
    /// Sounds are paused only offline (see PauseSoundAndMusic), so in an online session audio keeps
    /// playing while this menu is open.
    /// </summary>
    private void OnEnable()
    {
        PauseSoundAndMusic(true);
    }
    private void OnDisable()
    {
        PauseSoundAndMusic(false);
    }
    private void PauseSoundAndMusic(bool aPause)
    {
        if (!draterex.Status.isOnline)
        {
            AudioController.PauseSounds(aPause);
        }
    }

    /// <summary>
    /// Adds an icon for a newly obtained relic,
    /// or increments the count of an already obtained one
    /// </summary>
    /// <param name="aData">the RelicData of the relic that was obtained</param>
    public void AddRelic(RelicData aData)
    {
        if (obtainedRelics.ContainsKey(aData.RelicID))
        {
            // There is an upper cap of 4 per relic
            if (obtainedRelics[aData.RelicID].Count < 4)
            {
                obtainedRelics[aData.RelicID].IncrementCount();
            }
        }
        else
        {
            GameObject gObj = Instantiate(relicIconPrefab);
            // SetParent with false keeps the prefab's local transform values inside the scroll
            // view content instead of preserving its world position.
            gObj.transform.SetParent(relicIconsContainer.content, false);
            RelicIcon temp = gObj.GetComponent<RelicIcon>();
            temp.Initialize(aData);
            obtainedRelics[aData.RelicID] = temp;
        }
    }

    /// <summary>
    /// Searches the Dictionary of Relic Icons for Count
    /// </summary>
    /// <param name="aData">the RelicData of the relic icon being searched for</param>
    /// <returns>Returns 0 if it doesn't exist</returns>
    public int GetRelicCount(RelicData aData)
    {
        if (obtainedRelics.ContainsKey(aData.RelicID))
        {
            return obtainedRelics[aData.RelicID].Count;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Runs only while the paused player's shared data reports paused. The settings menu reads raw
    /// directional input, while any other menu does its own navigation. Back handling and the
    /// connection quality refresh follow in both cases.
    /// </summary>
    private void Update()
    {
        if (pausedPlayerDescription.PlayerSharedData.IsPaused)
        {
            if (currentMenu == settingsMenu)
            {
                float xInput = InputUtilities.GetMenuInput(MENU_DIRECTION.horizontal, pausedPlayerDescription.InputDevice);
                // Held-input repeat: when the timer is full, a push past 0.1 steps once and zeroes
                // the timer, and while the stick stays held the timer grows by NetTime.deltaTime.
                // With the 0.2 s delay, holding right for 0.5 s steps at 0 s, about 0.2 s and
                // about 0.4 s. Input of exactly zero refills the timer, so a fresh press acts at
                // once.
                if (settingValueInputDelay >= inputDelay)
                {
                    if (xInput > 0.1f)
                    {
                        settingsController.UpdateSetting(1);
                        settingValueInputDelay = 0;
                    }
                    else if (xInput < -0.1f)
                    {
                        settingsController.UpdateSetting(-1);
                        settingValueInputDelay = 0;
                    }
                }
                else if (xInput == 0)
                {
                    settingValueInputDelay = inputDelay;
                }
                else
                {
                    settingValueInputDelay += NetTime.deltaTime;
                }

                // Vertical input reuses xInput and the same repeat rule, but it cycles which
                // setting is selected instead of changing its value.
                xInput = InputUtilities.GetMenuInput(MENU_DIRECTION.vertical, pausedPlayerDescription.InputDevice);
                if (settingInputDelay >= inputDelay)
                {
                    if (xInput > 0.1f)
                    {
                        settingsController.CycleSetting(1);
                        settingInputDelay = 0;
                    }
                    else if (xInput < -0.1f)
                    {
                        settingsController.CycleSetting(-1);
                        settingInputDelay = 0;
                    }
                }
                else if (xInput == 0)
                {
                    settingInputDelay = inputDelay;
                }
                else
                {
                    settingInputDelay += NetTime.deltaTime;
                }
                if (pausedPlayerDescription.InputDevice.GetButtonUp("mAccept"))
                {
                    // A successful click returns early, skipping back-button handling and the
                    // connection quality refresh for this frame.
                    if (settingsController.AttemptToClick())
                    {
                        return;
                    }
                }
            }
            else
            {
                currentMenu.ProcessMenuNavigation(pausedPlayerDescription.InputDevice);

                if (pausedPlayerDescription.InputDevice.GetButtonUp("mAccept"))
                {
                    currentMenu.ClickButton();
                }
            }

            // Back means Start or Back on devices without a mouse, and Escape on devices with one.
            if (!pausedPlayerDescription.InputDevice.hasMouse && (pausedPlayerDescription.InputDevice.GetButtonUp("mStart") || pausedPlayerDescription.InputDevice.GetButtonUp("mBack")) || 
                pausedPlayerDescription.InputDevice.hasMouse && pausedPlayerDescription.InputDevice.GetButtonUp("mEscape"))
            {
                // The root menu has no parent to return to, so back closes the pause screen
                // instead of calling LoadParentMenu.
                if (currentMenu.MenuName == "Root")
                {
                    ClosePauseMenu();
                }
                else
                {
                    LoadParentMenu();
                }
            }

            // Refreshed every frame: slot i shows the NetPlayer quality for the index that
            // draterex.Slot.findRemote(i) returns.
            for (int i = 0; i < playerSlots.Length; i++)
            {
                int playerIndex = draterex.Slot.findRemote(i);
                int quality = NetPlayer.GetConnectionQuality(playerIndex);
                ConnectionQualityUI playerConnectionQualityUI = playerSlots[i].ConnectionQuality.gameObject.GetComponent<ConnectionQualityUI>();
                playerConnectionQualityUI.SetQuality(quality);
            }
        }
    }

    /// <summary>
    /// Searches only the current menu's SubMenus; a null or unknown name leaves the current menu
    /// unchanged.
    /// </summary>
    public void LoadMenu(string aMenuName = null)
    {
        Menu menu = Array.Find(currentMenu.SubMenus, m => m.MenuName == aMenuName);
        if (menu != null)
        {
            currentMenu.Display(false);
            // Before switching, each button of the menu being left is redrawn in its normal or
            // disabled look, so it appears correctly when that menu is shown again.
            if (currentMenu.AutoHighlight)
            {
                foreach (Button b in currentMenu.Buttons)
                {
                    if (b.interactable)
                    {
                        currentMenu.Highlight.HighlightButton(b, false);
                    }
                    else
                    {
                        currentMenu.Highlight.DisplayDisabledButton(b);
                    }
                }
            }
            currentMenu = menu;
            // The kick dialog names the player under the kick menu's cursor; for example,
            // CurrentIndex 2 means player 3.
            if (currentMenu.MenuName == "Kick Dialog")
            {
                string playerName = !draterex.Status.isOnline ? Singleton<GameInfoManager>.Instance.GetPlayerDescriptionByPlayerNumber(kickMenu.CurrentIndex + 1).Profile.name : draterex.Slot.getAlias(kickMenu.CurrentIndex + 1);
                kickTextField.text = string.Format("Kick player {0}?", playerName);
            }
            currentMenu.Display(true);
        }
    }
    /// <summary>
    /// Expects currentMenu.ParentMenu to exist; Update sends back from the root menu to
    /// ClosePauseMenu instead of here.
    /// </summary>
    public void LoadParentMenu()
    {
        currentMenu.Display(false);
        if (currentMenu.AutoHighlight)
        {
            foreach (Button b in currentMenu.Buttons)
            {
                if (b.interactable)
                {
                    currentMenu.Highlight.HighlightButton(b, false);
                }
                else
                {
                    currentMenu.Highlight.DisplayDisabledButton(b);
                }
            }
        }
        // Leaving the settings menu resets the settings controller before the parent is shown.
        if (currentMenu == settingsMenu)
        {
            settingsController.Reset();
        }
        currentMenu = currentMenu.ParentMenu;
        currentMenu.Display(true);
    }

    /// <summary>
    /// Does not kick directly: it sends a sync-kick message for player number kickMenu.CurrentIndex
    /// + 1, tagged with the pausing player's input device, in a 128-byte buffer.
    /// </summary>
    public void KickPlayer()
    {
        draterex.Buffer buffer = new draterex.Buffer(128);
        NetMsg.WriteSyncKick(buffer, pausedPlayerDescription.InputDevice, kickMenu.CurrentIndex + 1);
        NetMsg.Send(buffer);
    }
    /// <summary>
    /// Online, the kick becomes a text command for slot 1 + aSlot; offline, the player with number
    /// aSlot is removed from GameInfoManager. The slot UI is cleared for kickMenu.CurrentIndex, not
    /// aSlot, and only if kicking was allowed before this call. Kick availability is then
    /// recomputed as in SyncKickMenu, and the menu returns to its parent.
    /// </summary>
    public void ProcessKickPlayer(int aSlot)
    {
        if (draterex.Status.isOnline)
        {
            draterex.input.Text.send(string.Concat("/kickplayer ", (1 + aSlot)));
        }
        else
        {
            Singleton<GameInfoManager>.Instance.RemovePlayer(Singleton<GameInfoManager>.Instance.GetPlayerDescriptionByPlayerNumber(aSlot), true);
        }
        if (KickMenuInteractable)
        {
            if (draterex.Status.isOnline)
            {
                KickMenuInteractable = (Singleton<GameInfoManager>.Instance.PlayerDescriptionCount > 1 && draterex.Slot.isLocal(0));
            }
            else
            {
                KickMenuInteractable = (Singleton<GameInfoManager>.Instance.PlayerDescriptionCount > 1);
            }
            playerSlots[kickMenu.CurrentIndex].Button.interactable = false;
            playerSlots[kickMenu.CurrentIndex].NameField.text = "Empty Slot";
            playerSlots[kickMenu.CurrentIndex].Icon.gameObject.SetActive(false);
            kickMenu.Highlight.DisplayDisabledButton(kickMenu.CurrentButton);
            kickMenu.ResetMenu();
            LoadParentMenu();
        }
    }

    /// <summary>
    /// The canInput guard lets only the first call leave the session and load a scene, while
    /// SteamStats.DeltaEventCreate at the end runs on every call.
    /// </summary>
    public void Quit()
    {
        if (canInput)
        {
            canInput = false;
            PlayerDescription aPlayerDescription;
            // Online, the local player's profiles are cleared and the player is reverted to local
            // before multiplayer state is reset; offline, only the time scale is set back to 1.
            if (draterex.Status.isOnline)
            {
                aPlayerDescription = Singleton<GameInfoManager>.Instance.GetPlayerDescriptionByPlayerNumber(draterex.Slot.findLocal());
                Singleton<GameInfoManager>.Instance.ClearProfiles(aPlayerDescription);
                Singleton<GameInfoManager>.Instance.RevertToLocal(aPlayerDescription);
                draterex.MP.reset();
            }
            else
            {
                Time.timeScale = 1;
            }
            // UnloadHive saves stats from the hive being left, so it runs before the next scene is
            // loaded.
            UnloadHive();
            // Campaign games load the scene for the host profile's campaign level; every other
            // game type loads MainMenu.
            switch (Singleton<GameInfoManager>.Instance.GameType)
            {
                case GAME_TYPE.Campaign:
                Singleton<GameInfoManager>.Instance.LoadScene(HiveJump.Campaign.CampaignInfo.GetSceneName(Singleton<GameInfoManager>.Instance.HostDescription.Profile.campaignData.campaignLevel), false);
                break;
                default:
                Singleton<GameInfoManager>.Instance.LoadScene("MainMenu");
                break;
            }
        }
        SteamStats.Instance.DeltaEventCreate();
    }

    /// <summary>
    /// Stops the backpack sound event and player spawning, then restores the crystal palette and
    /// normal lighting. Each player's stats are saved before HiveManager and the main camera are
    /// cleared.
    /// </summary>
    private void UnloadHive()
    {
        if (HiveManager.Instance.Backpack != null)
        {
            HiveManager.Instance.Backpack.UnloadFMODEvent();
        }
        HiveManager.Instance.LevelSharedData.EnablePlayerSpawning(false, true);
        HiveManager.Instance.LevelSharedData.CurrentPalette = Array.Find(HiveManager.Instance.LevelSharedData.LevelPalettes, lp => lp.paletteType == LevelPalette.PALETTE_TYPE.crystal);
        HiveManager.Instance.InitLevel.SetLevelLighting(LightingPalette.LightType.Normal, false, true);
        foreach (PlayerDescription pDis in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
        {
            // Every player gets the mission time added to time played, and the goo held by their
            // GooManager is subtracted from the profile's goo stat (500 - 120 = 380) before the
            // profile is saved.
            pDis.Profile.Stats.TimePlayed += HiveManager.Instance.HiveMissionTime;
            if (pDis.PlayerSharedData.PlayerBackpack.HasBackpack)
            {
                pDis.PlayerSharedData.PlayerBackpack.UpdateCarryingTime();
            }
            pDis.Profile.Stats.Goo -= pDis.PlayerSharedData.GooManager.goo;
            Singleton<GameInfoManager>.Instance.SavePlayerProfile(pDis);
        }
        // HiveMissionTime is read here, before HiveManager.Instance.Clear() below.
        SteamStats.Instance.IncrementStat("time_InHive", HiveManager.Instance.HiveMissionTime);
        SteamStats.Instance.IncrementStat("time_InHivePersonal", HiveManager.Instance.HiveMissionTime);
        SteamStats.Instance.Sync();
        HiveManager.Instance.Clear();
        Singleton<GameInfoManager>.Instance.MainCameraSharedData.Reset(true, true);
    }

    /// <summary>
    /// Online, the exit is sent as a network message; offline, the game UI, when present, hides the
    /// pause menu directly.
    /// </summary>
    public void ClosePauseMenu()
    {
        if (draterex.Status.isOnline)
        {
            NetMsg.SendPauseExit(pausedPlayerDescription.InputDevice);
        }
        else
        {
            if (HiveManager.Instance.GameUI != null)
            {
                HiveManager.Instance.GameUI.TogglePauseMenu(pausedPlayerDescription, false);
            }
        }
    }

    /// <summary>
    /// Showing the menu with more than one player lets only the host kick; with a single player,
    /// kick availability is left as it was. Hiding re-highlights the starting menu's first button,
    /// so the next opening starts there.
    /// </summary>
    public override bool DisplayUI
    {
        set
        {
            if (value)
            {
                if (Singleton<GameInfoManager>.Instance.PlayerDescriptionCount > 1)
                {
                    KickMenuInteractable = pausedPlayerDescription == Singleton<GameInfoManager>.Instance.HostDescription;
                }
                
            }
            else
            {
                startingMenu.HightlightMenuButton(0);
            }

            base.DisplayUI = value;
        }
    }
}
