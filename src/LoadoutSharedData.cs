/*
 * Loadout lobby scene controller. It exposes the scene's serialized suppliers and UI references,
 * and handles lobby-wide actions called from buttons and state messages: local/online mode
 * switching, the exit door, Steam lobby visibility and matchmaking, menus and per-player status
 * panels. Start subscribes RemovePlayer to the GameInfoManager player-left event and caches the
 * StateMachine that SetLobbyMode and SwitchLobbyMode message; OnDestroy unsubscribes. OpenMenu
 * blocks input for every player description, and CloseMenu restores it a frame later. Once
 * LoadScene starts a load, isLoadingScene stays set, so later CloseMenu and CloseLeaderboards
 * calls do nothing.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using Rewired;
using Steamworks;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using HiveJump.Campaign;
using UnityEngine.UI;

public class LoadoutSharedData : MonoBehaviour {

    /// <summary>
    /// Static, so every instance shares one lock; OpenDoor holds it while it resets and sets the
    /// paired door and light triggers.
    /// </summary>
    private static readonly object doorLock = new object();

    public WeaponSupplier WeaponSupplier { get { return weaponSupplier; } }
    [SerializeField] private WeaponSupplier weaponSupplier;
    public UtilitySupplier UtilitySupplier { get { return utilitySupplier; } }
    [SerializeField]
    private UtilitySupplier utilitySupplier;
    public SkinSupplier SkinSupplier { get { return skinSupplier; } }
    [SerializeField]
    private SkinSupplier skinSupplier;
    public NameGenerator NameGenerator { get { return nameGenerator; } }
    [SerializeField]
    private NameGenerator nameGenerator;
    public Canvas MainCanvas { get { return mainCanvas; } }
    [SerializeField]
    public Canvas mainCanvas;
    public PromptContainer[] HostInputPrompts { get { return hostInputPrompts; } }
    [SerializeField]
    private PromptContainer[] hostInputPrompts;
    public LoadoutUIController[] PlayerUI { get { return playerUI; } }
    /// <summary>
    /// Indexed by PlayerDescription.playerNumber in RemovePlayer and InitializeLocalPlayerUI. The
    /// serialized array can replace the default four slots, and its length bounds the valid player
    /// numbers.
    /// </summary>
    [SerializeField]
    private LoadoutUIController[] playerUI = new LoadoutUIController[4];
    public LoadoutSceneUI LoadoutUI { get { return loadoutUI; } }
    [SerializeField]
    private LoadoutSceneUI loadoutUI;
    [SerializeField] private Image BetaTag;

    public bool DialogOpen{ get { return dialogOpen; } }

    /// <summary>
    /// Slot that KickPlayer drops; it is only stored here, with no range check.
    /// </summary>
    public int CurrentSelectedPlayer{ get { return currentSelectedPlayer; } set { currentSelectedPlayer = value; } }
    
    public bool CanSwitchLobbyMode{ get { return canSwitchMode; } set { canSwitchMode = value; } }

    /// <summary>
    /// Set by SetupLoadoutDoor, which must run before OpenDoor, since OpenDoor uses both animators
    /// without a null check.
    /// </summary>
    private Animator exitDoorAnimator;
    private Animator exitLightAnimator;

    private StateMachine stateMachine;

    private bool dialogOpen = false;
    /// <summary>
    /// True only while SetLobbyMode runs; SwitchLobbyMode skips the mode change if it is called
    /// again during that window.
    /// </summary>
    private bool switchingMode = false;
    private bool canSwitchMode = true;

    /// <summary>
    /// Set once by LoadScene and never cleared here, so it also blocks repeat loads for the rest of
    /// the component's life.
    /// </summary>
    private bool isLoadingScene = false;

    public enum LobbyMode { Local, Online, Challenge }

    private int currentSelectedPlayer;

    public void Start() {
        // RemovePlayer resets a leaving player's loadout UI slot; the matching unsubscribe is in
        // OnDestroy.
        Singleton<GameInfoManager>.Instance.onPlayerLeft += RemovePlayer;
        stateMachine = GetComponent<StateMachine>();
        switchingMode = false;
    }

    public void SetupLoadoutDoor(GameObject aExitDoor) {
        // Expects children named Door and Light, each with an Animator.
        exitDoorAnimator = aExitDoor.transform.FindChild("Door").GetComponent<Animator>();
        exitLightAnimator = aExitDoor.transform.FindChild("Light").GetComponent<Animator>();
    }

    public void OpenDoor(bool aOpen = true) {
		lock (doorLock) {
			if (aOpen) {
				// Opening only goes ahead when layer 0 of the door is in the Closed state, so
				// repeated open calls add no trigger and replay no sound. Resetting the opposite
				// triggers first keeps an earlier queued Close or Off from firing after this Open.
				if (exitDoorAnimator.GetCurrentAnimatorStateInfo (0).IsName ("Closed")) {
					exitDoorAnimator.ResetTrigger ("Close");
					exitLightAnimator.ResetTrigger ("Off");
					exitDoorAnimator.SetTrigger ("Open");
					exitLightAnimator.SetTrigger ("On");
					AudioController.PlayOneShot ("event:/Doors/SHIP-DoorOpen", transform.position);
				}
			} else {
				// Closing has no state check: each call re-triggers Close and Off and plays the
				// close sound again.
				exitDoorAnimator.ResetTrigger ("Open");
				exitLightAnimator.ResetTrigger ("On");
				exitDoorAnimator.SetTrigger ("Close");
				exitLightAnimator.SetTrigger ("Off");
				AudioController.PlayOneShot ("event:/Doors/SHIP-DoorClose", transform.position);
			}
		}
    }

    public void ReturnToMainMenu() {
        // Online play is switched back to local before any scene load. A campaign game returns to
        // the scene of the host profile's current campaign level, and every other game type goes
        // to MainMenu.
        if (draterex.Status.isOnline) { GetComponent<LoadoutOnline>().SwitchToLocalMode(); }
        if (Singleton<GameInfoManager>.Instance.GameType == GAME_TYPE.Campaign) {
            LoadScene(CampaignInfo.GetSceneName(Singleton<GameInfoManager>.Instance.HostDescription.Profile.campaignData.campaignLevel));
        } else {
            LoadScene("MainMenu");
        }
    }

    public void LoadScene(string aSceneName) {
        // Voting is reset on every call, even when a load is already under way and the request
        // below is ignored.
        PlayerVotingManager.Instance.ResetVoting();
        if (!isLoadingScene) {
            isLoadingScene = true;
            Singleton<GameInfoManager>.Instance.LoadScene(aSceneName, false);
        }
    }

    public void SetLobbyMode(LobbyMode lobbyMode, bool aClearProfiles = true) {
        // Challenge hits the default branch and only logs an error, but the dialog is still closed
        // and switchingMode still cleared.
        switchingMode = true;
        switch (lobbyMode) {
            case LobbyMode.Local:
                AudioController.PlayOneShot("event:/UI/BTN_Back", transform.position);
                // hostInputPrompts must hold at least one prompt; the first one shows the lobby
                // label.
                hostInputPrompts[0].TextField.text = "Lobby:Local";
                if (BetaTag != null) {
                    BetaTag.enabled = false;
                }
                // The message selects the state machine's next state. SwitchLobbyMode later reads
                // that state's type to decide the next toggle.
                stateMachine.ReceiveMessage("Local");
                break;
            case LobbyMode.Online:
                // Only the online switch clears profiles, and only when asked; passing false keeps
                // the current players through the switch.
                if (aClearProfiles) {
                    Singleton<GameInfoManager>.Instance.ClearProfiles(false);
                }
                hostInputPrompts[0].TextField.text = "Lobby:Online";
                if (BetaTag != null) {
                    BetaTag.enabled = true;
                }
                stateMachine.ReceiveMessage("Online");
                break;
            default:
                Debug.LogError("Can't switch to " + lobbyMode);
                break;
        }
        if (dialogOpen) {
            CloseMenu();
        }
        switchingMode = false;
    }

    public void SwitchLobbyMode(bool aClearProfiles = true) {
        if (!canSwitchMode) {
            return;
        }
        if (!switchingMode) {
            Debug.Log(stateMachine.CurrentState.GetType());
            // The toggle depends on the state's runtime type: a LoadoutOnline state switches to
            // Local, and any other state switches to Online.
            var newMode = stateMachine.CurrentState.GetType() == typeof(LoadoutOnline) ? LobbyMode.Local : LobbyMode.Online;
            SetLobbyMode(newMode, aClearProfiles);
        }

        // Runs when switchingMode skips the switch, but not when canSwitchMode caused the early
        // return above.
        EventSystem.current.SetSelectedGameObject(null);
    }

    public void UpdateLobbyType() {
        AudioController.PlayOneShot("event:/UI/BTN_Select",transform.position);
        Text lobbyTypeText = loadoutUI.OnlineVisibilityButton.GetComponentInChildren<Text>();
        if (draterex.MP.hasSteam) {
            // Without Steam the label is always LAN. With Steam, lobby types other than the three
            // below, such as invisible, leave the label text unchanged.
            switch ((ELobbyType)draterex.steam.SteamLobby.lobbyType) {
                case ELobbyType.k_ELobbyTypePrivate:
                    lobbyTypeText.text = "Locked";
                    break;
                case ELobbyType.k_ELobbyTypeFriendsOnly:
                    lobbyTypeText.text = "Friends";
                    break;
                case ELobbyType.k_ELobbyTypePublic:
                    lobbyTypeText.text = "Public";
                    break;
            }
        } else {
            lobbyTypeText.text = "LAN";
        }
    }

    public void OpenMatchmaking() {
        // Does nothing unless the matchmaker button is showing. The call toggles: during a search
        // it stops the search, hosts and refreshes the visibility label; otherwise it joins the
        // hub if needed and starts a search.
        if (loadoutUI.MatchmakerButton.gameObject.activeSelf) {
            if (!draterex.steam.Steam.isActive) {
                FiniteSingleton<ChatController>.Instance.AddMessage("You have to enable Steam for matchmaking.", -1);
            } else {
                if (draterex.Hub.wasSearching) {
                    draterex.Hub.stopSearch();
                    FiniteSingleton<ChatController>.Instance.AddMessage("Stopping matchmaker.", -1);
                    draterex.MP.host(1);

                    UpdateLobbyType();
                } else {
                    if (!draterex.Hub.isActive) { draterex.MP.joinHub(); }
                    FiniteSingleton<ChatController>.Instance.AddMessage("Looking for a match...", -1);
                    draterex.Hub.findMatch();
                }
            }
        }
    }

    /// <summary>
    /// Decrease and increase each shift the shared delay by exactly one and play the same highlight
    /// sound.
    /// </summary>
    public void DecreaseDelay() {
        AudioController.PlayOneShot("event:/UI/BTN_Highlight", transform.position);
        draterex.Status.delay -= 1;
    }

    public void IncreaseDelay() {
        AudioController.PlayOneShot("event:/UI/BTN_Highlight", transform.position);
        draterex.Status.delay += 1;
    }

    public void OpenOnlineLobby() {
        // Cycles visibility between friends-only and public. Steamworks values are Private 0,
        // FriendsOnly 1, Public 2 and Invisible 3. From 1, Repeat(2, 3) gives 2 (public). From 2,
        // Repeat(3, 3) gives 0, which the clamp lifts to 1. From 0 the result is 1.
        int type = (int)Mathf.Clamp(Mathf.Repeat(draterex.steam.SteamLobby.lobbyType + 1, (int)ELobbyType.k_ELobbyTypeInvisible), (int)ELobbyType.k_ELobbyTypeFriendsOnly, 999);
        // The cached lobbyType only changes when Steam accepts the new type. On failure the chat
        // shows a message, and the refresh below redraws the old type.
        if (draterex.steam.SteamLobby.setType(type)) {
            draterex.steam.SteamLobby.lobbyType = type;
        }
        else {
            FiniteSingleton<ChatController>.Instance.AddMessage(
                 "Failed to switch lobby type. May be a problem with Steam or internet connection.", -1);
        }
        UpdateLobbyType();
        EventSystem.current.SetSelectedGameObject(null);
    }

    public void KickPlayer() {
        // Drops the slot stored in currentSelectedPlayer, so that must be set before the kick
        // action is used.
        draterex.Slot.drop(currentSelectedPlayer); 
        CloseMenu();
    }

    public void OpenLeaderboards(System.Action aClosingCallback = null) {
        loadoutUI.LeaderboardsUI.Open(Singleton<GameInfoManager>.Instance.CurrentChallenge, 0, aClosingCallback);        
    }

    public void CloseLeaderboards() {
        if (!isLoadingScene) {
            loadoutUI.LeaderboardsUI.Close();
        }
    }

    public void OpenMenu(Menu aNewMenu = null) {
        // Input and chat are blocked for every player description while a menu is open; CloseMenu
        // reverses this.
        dialogOpen = true;

        foreach (var description in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions) {
            description.CanInput = false;
            description.CanInputChat = false;
        }

        loadoutUI.DisplayMenu(true, aNewMenu);
    }

    public void CloseMenu() {
        if (!isLoadingScene) {
            dialogOpen = false;
            // Input comes back one frame later through a coroutine, so it is not restored in the
            // same frame the menu closes.
            StartCoroutine(EnableInputs());
            loadoutUI.DisplayMenu(false, null);
        }
    }

    IEnumerator EnableInputs() {
        // Waits one network-timed frame, then re-enables input and chat for every player
        // description present at that moment.
        yield return NetWaitFor.Frames(1);

            var players = Singleton<GameInfoManager>.Instance.AllPlayerDescriptions;
            foreach (var descriptor in players) {
                descriptor.CanInput = true;
                descriptor.CanInputChat = true;
            }
    }

    public void ActivePlayerStatus(PlayerDescription aPlayerDescription) {
        // The status panel is picked by the description's player number, which must be a valid
        // index into StatusUI.
        LoadoutSceneOnlineUI.PlayerStatusUI statusUI = loadoutUI.OnlineUI.StatusUI[aPlayerDescription.playerNumber];

        if (aPlayerDescription != null) {
            // A filled slot hides the empty placeholder and shows the player's palette colour,
            // icon and profile name.
            statusUI.EmptySlot.SetActive(false);
            statusUI.FilledSlot.Container.SetActive(true);
            statusUI.FilledSlot.Background.color = aPlayerDescription.palette.primaryColor;
            statusUI.FilledSlot.Icon.sprite = aPlayerDescription.icon;
            statusUI.FilledSlot.NameTextField.text = aPlayerDescription.Profile.name;

        } else {
            statusUI.FilledSlot.Container.SetActive(false);
            statusUI.EmptySlot.SetActive(true);
        }
    }

    public void UpdatePlayerStatus(PlayerDescription aPlayerDescription) {
        // Refreshes only colour and icon; the name set by ActivePlayerStatus stays as it was.
        LoadoutSceneOnlineUI.PlayerStatusUI statusUI = loadoutUI.OnlineUI.StatusUI[aPlayerDescription.playerNumber];

        statusUI.FilledSlot.Background.color = aPlayerDescription.palette.primaryColor;
        statusUI.FilledSlot.Icon.sprite = aPlayerDescription.icon;
    }


    public void ReadyPlayerStatus(PlayerDescription aPlayerDescription, bool aReady) {
        LoadoutSceneOnlineUI.PlayerStatusUI statusUI = loadoutUI.OnlineUI.StatusUI[aPlayerDescription.playerNumber];
        if (aReady) {
            //This vote should called only for the local player because is the only one whose ready state can change
            //The other ones are coming from the network
            PlayerVotingManager.Instance.Vote(aPlayerDescription.playerNumber, true, true);
            // Ready shows the ready text and stops the waiting animation; not ready does the
            // reverse. Each case records the matching vote.
            statusUI.FilledSlot.ReadyTextField.enabled = true;
            statusUI.FilledSlot.WaitingAnimator.enabled = false;
        } else {
            PlayerVotingManager.Instance.Vote(aPlayerDescription.playerNumber, false, true);
            statusUI.FilledSlot.ReadyTextField.enabled = false;
            statusUI.FilledSlot.WaitingAnimator.enabled = true;
        }
    }

    public void RemovePlayer(PlayerDescription aPlayerDescription) {
        // Called through onPlayerLeft; resets the loadout UI slot at the leaving player's number.
        playerUI[aPlayerDescription.playerNumber].Reset();
    }

    public void InitializeLocalPlayerUI(PlayerDescription aPlayerDescription) {
        // Binds the description to its slot, then links the slot jumper's PlayerSharedData back
        // onto the description. Both sides point at each other before the slot's state machine
        // receives Finished.
        PlayerUI[aPlayerDescription.playerNumber].PlayerDescription = aPlayerDescription;

        aPlayerDescription.PlayerSharedData = PlayerUI[aPlayerDescription.playerNumber]
                .Jumper.GetComponent<PlayerSharedData>();

        PlayerUI[aPlayerDescription.playerNumber]
            .omniUI.EnableMenusMouseInput(aPlayerDescription.InputDevice.hasMouse || aPlayerDescription.InputDevice.isWiiUGamePad);

        PlayerUI[aPlayerDescription.playerNumber].StateMachine.ReceiveMessage("Finished");
    }

    private void OnDestroy() {
        var info = Singleton<GameInfoManager>.Instance;

        // The null check lets teardown proceed when no GameInfoManager instance is available.
        if (info != null) {
            info.onPlayerLeft -= RemovePlayer;
        }
    }
}
