/*
 * Runs the online lobby as a state whose only transition key is "Local". DoEnable starts hosting
 * when no lobby is active and removes the host's description, so that SyncSlots re-adds it at the
 * slot the network layer reports. Each frame, DoAction handles the countdown and host input,
 * unless transitioning is set. It then sends the loadout requests SyncSlots queued, resyncs slots
 * and status panels, and refreshes the delay display and buttons. lastLocalSlot is shared by
 * SyncSlots and ReevaluateHost. DoDisable sets transitioning and reverts the game to local mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class LoadoutOnline : State
{
	private LoadoutSharedData loadoutSharedData;
	private PlayerDescription host;

	private PlayerDescription localPlayerDescription;
	/// <summary>
	/// Slot indexes whose players need a loadout request. SyncSlots fills it, and the next DoAction
	/// drains it; requests queued by DoAction's own SyncSlots call therefore go out a frame later.
	/// </summary>
	private LinkedList<int> sendLoadoutRequestsTo = new LinkedList<int>();

	private bool canInput;
	/// <summary>
	/// Set by DoDisable and cleared by DoEnable. While set, DoAction skips sending requests and all
	/// slot and UI syncing.
	/// </summary>
	private bool transitioning;
	private int lastActiveCount;
	/// <summary>
	/// -1 matches no real slot, so the first ReevaluateHost that finds a local slot above 0 treats
	/// it as a change.
	/// </summary>
	private int lastLocalSlot = -1;

	public override List<string> SetupTransitionKeys()
	{
		List<string> keys = new List<string>();
		keys.Add("Local");
		return keys;
	}

	public override void Initialize()
	{
		base.Initialize();
		loadoutSharedData = GetComponent<LoadoutSharedData>();
	}

	public override void DoEnable()
	{
		base.DoEnable();
		canInput = false;
		lastLocalSlot = -1;
		loadoutSharedData.CanSwitchLobbyMode = false;
		PlayerVotingManager.Instance.ResetVoting();

		// Get host data
		localPlayerDescription = Singleton<GameInfoManager>.Instance.HostDescription;

		// cover fade out and online contents fade in
		loadoutSharedData.LoadoutUI.OnlineUI.Contents.SetAlpha(0);
		loadoutSharedData.LoadoutUI.Cover.FadeIn(FinishFadeIn);

		host = Singleton<GameInfoManager>.Instance.HostDescription;

		// SELECT HOST INFO
		ChangeSelectedPlayerStatus(0);
		// Player UI 0 is the host's panel; its vote is withdrawn so the lobby starts unready.
		loadoutSharedData.ActivePlayerStatus(Singleton<GameInfoManager>.Instance.HostDescription);

		// WIPE READY STATUS
		OmniUIController omniUIController = loadoutSharedData.PlayerUI[0].omniUI;
		if (omniUIController.HasVoted)
		{
			omniUIController.GetComponent<StateMachine>().ReceiveMessage("Back");
		}
		
		// Hosting with an argument of 1 starts only when there is no active lobby or the game is
		// offline; an existing online lobby is kept.
		if (!draterex.Lobby.isActive || !draterex.Status.isOnline)
		{
		  draterex.MP.host(1);
		}

		// Removed here so that SyncSlots finds the local slot empty and re-registers this same
		// description with the slot's number and net player.
		Singleton<GameInfoManager>.Instance.RemovePlayer(localPlayerDescription, false);

		// Sync Status UI with slots
		SyncSlots();

		// Only the server sets the lobby type, copying the current game type.
		if (draterex.Status.isServer)
		{
			HiveManager.Instance.LobbyType = Singleton<GameInfoManager>.Instance.GameType;
		}

		transitioning = false;
		loadoutSharedData.UpdateLobbyType();
	}

	void FinishFadeIn()
	{
		loadoutSharedData.LoadoutUI.OnlineUI.Contents.FadeIn();
		StartCoroutine(FinishEnable());
	}

	IEnumerator FinishEnable()
	{
		yield return NetWaitFor.Seconds(this, 0.2f);
		loadoutSharedData.CanSwitchLobbyMode = true;
		canInput = true;
	}

	/// <summary>
	/// Sets lobby UI permissions from the local slot. On the server, the visibility button shows,
	/// and status panels are clickable only when the local description's device has a mouse. On a
	/// client, every panel is unclickable and its selector hidden.
	/// </summary>
	void ReevaluateHost(){
		int aLocal = draterex.Slot.findLocal();
		if (draterex.Status.isServer)
		{
			PlayerDescription localDescription = Singleton<GameInfoManager>.Instance.GetPlayerDescriptionByPlayerNumber(aLocal);
			bool usesMouse = localDescription != null && localDescription.InputDevice.hasMouse;

			// Enable host-specific options
			// It doesn't make sense for clients to see this as an option.
			loadoutSharedData.LoadoutUI.OnlineVisibilityButton.gameObject.SetActive(true);

			foreach (var status in loadoutSharedData.LoadoutUI.OnlineUI.StatusUI)
			{
				status.ContainerButton.interactable = usesMouse;
			}
		}
		else
		{
			// Disable all player status UI interaction
			foreach (var status in loadoutSharedData.LoadoutUI.OnlineUI.StatusUI)
			{
				status.ContainerButton.interactable = false;
				status.Selector.SetActive(false);
			}
		}
		// A local player in a later slot has their vote withdrawn when the local slot changes, so a
		// client starts unready after moving slots.
		if (aLocal > 0 && aLocal != lastLocalSlot)
		{
			OmniUIController omniUIController = loadoutSharedData.PlayerUI[draterex.Slot.findLocal()].omniUI;
			if (omniUIController.HasVoted)
			{
				omniUIController.GetComponent<StateMachine>().ReceiveMessage("Back");
			}
		}
		lastLocalSlot = aLocal;
	}

	public override void DoAction()
	{
		// Input is handled only after the enable delay and while the network flow is inactive. The
		// sync work below still runs.
		if (canInput && !draterex.Flow.isActive)
		{
			// The countdown works as in local play, but only while a lobby is active.
			if (Singleton<GameInfoManager>.Instance.PlayerDescriptionCount > 0 && draterex.Lobby.isActive)
			{
				bool allVoted = PlayerVotingManager.Instance.AllPlayersVoted();

				if (loadoutSharedData.LoadoutUI.CountdownTimer.InProgress)
				{
					if (!allVoted)
					{
						loadoutSharedData.LoadoutUI.CountdownTimer.StopCountdown();
					}
				}
				else
				{
					if (allVoted)
					{
						loadoutSharedData.LoadoutUI.CountdownTimer.StartCountdown(HandleStart);
					}
				}
			}

			if (!loadoutSharedData.DialogOpen)
			{
				if (host.CanInput)
				{
					if (host.InputDevice.GetButtonUp("mOption"))
					{
						BeginModeSwitch();
					}
					else if (host.InputDevice.GetButtonUp("mAltOption"))
					{
						loadoutSharedData.OpenOnlineLobby();
					}
					else if (host.InputDevice.GetButtonUp("mAltAccept"))
					{
						loadoutSharedData.OpenMatchmaking();
					}
					else if (host.InputDevice.GetButtonUp("mTabLeft") && draterex.Status.isServer)
					{
						ChangeSelectedPlayerStatus(-1);
					}
					else if (host.InputDevice.GetButtonUp("mTabRight") && draterex.Status.isServer)
					{
						ChangeSelectedPlayerStatus(1);
					}
					else if (host.InputDevice.GetButtonUp("mAltInteract") && draterex.Status.isServer)
					{
						Debug.Log("Alt Interact 1");
						PerformPlayerStatusAction();
					}
					else if (host.InputDevice.GetButtonUp("mEscape") || (!host.InputDevice.hasMouse && host.InputDevice.GetButtonUp("mStart")))
					{
						// With chat open, the leave menu is not shown.
						if (!ChatController.IsOpen)
						{
							loadoutSharedData.OpenMenu(loadoutSharedData.LoadoutUI.LeaveMenu);
						}
					}
				}
			}
			else
			{
				loadoutSharedData.LoadoutUI.CurrentMenu.ProcessMenuNavigation(host.InputDevice);

				if (host.InputDevice.GetButtonUp("mAccept"))
				{
					loadoutSharedData.LoadoutUI.CurrentMenu.CurrentButton.onClick.Invoke();
				}
				else if (host.InputDevice.GetButtonUp("mEscape") || host.InputDevice.GetButtonUp("mBack") || (!host.InputDevice.hasMouse && host.InputDevice.GetButtonUp("mStart")))
				{
					loadoutSharedData.CloseMenu();
				}
			}
		}

		if (transitioning)
		{
			return;
		}

		GameInfoManager gameInfoManager = Singleton<GameInfoManager>.Instance;
		LoadoutSceneOnlineUI onlineUI = loadoutSharedData.LoadoutUI.OnlineUI;

		// Sent before clearing, because a list must not change while foreach walks it.
		foreach (int tryIndex in sendLoadoutRequestsTo)
		{
			NetMsg.SendLoadoutRequest(tryIndex);
		}
		
		sendLoadoutRequestsTo.Clear();

		if (draterex.Lobby.isActive)
		{
			SyncSlots();

			// Check for mid-session changes (just players joining and leaving)
			for (int x = 0; x < 4; x++)
			{
				SyncPlayerInfo(x, onlineUI);
			}
		}

		loadoutSharedData.LoadoutUI.OnlineUI.UpdateGameDescription(HiveManager.Instance.Difficulty, HiveManager.Instance.LobbyType);
		var delayUI = onlineUI.DelayUI;
		delayUI.DelayField.text = draterex.Status.delayMs + "ms";
		delayUI.WarningField.gameObject.SetActive(!draterex.Lobby.inputDelaySufficient());
		delayUI.DecreaseButton.gameObject.SetActive(draterex.Status.isServer);
		delayUI.IncreaseButton.gameObject.SetActive(draterex.Status.isServer);
		// The matchmaker button shows only with exactly one player outside Campaign.
		if (gameInfoManager.PlayerDescriptionCount == 1 && Singleton<GameInfoManager>.Instance.GameType != GAME_TYPE.Campaign)
		{
			loadoutSharedData.LoadoutUI.MatchmakerButton.gameObject.SetActive(true);
		}
		else
		{
			loadoutSharedData.LoadoutUI.MatchmakerButton.gameObject.SetActive(false);
		}
		loadoutSharedData.LoadoutUI.OnlineVisibilityButton.gameObject.SetActive(draterex.Status.isServer);

		// debug code
		for (int i = 0; i < 4; i++)
		{
			// One line per slot with 1-based numbers. For example, slot 1 holding player number 1
			// on device index 2 logs "P2: <alias> <profile> G2 D3".
			string tBus = "P"+(i+1)+":";
			if(draterex.Slot.isActive(i)){
				tBus += " "+draterex.Slot.getAlias(i);
			} else {
				tBus += " (no dp)";
			}
			PlayerDescription tPlayerDesc = gameInfoManager.GetPlayerDescriptionByPlayerNumber(i);
			if(tPlayerDesc != null){
				tBus += " "+tPlayerDesc.Profile.name;
				tBus += " G"+(tPlayerDesc.playerNumber+1);
				tBus += " D"+(tPlayerDesc.InputDevice.index+1);
			} else {
				tBus += " (no gp)";
			}
			NetTools.Log(tBus);
		}
	}

	void HandleStart()
	{
		// Rechecked when the callback runs; if a vote was withdrawn, nothing happens. Clients only
		// stop input and play the sound. Only the server sends the load message, changes the lobby
		// type and locks the lobby.
		if (PlayerVotingManager.Instance.AllPlayersVoted())
		{
			canInput = false;
			loadoutSharedData.CanSwitchLobbyMode = false;
			AudioController.PlayOneShot("event:/UI/BTN_Start", transform.position);
			if (draterex.Status.isServer)
			{
			  NetMsg.SendLoadHiveScene();
			  draterex.steam.SteamLobby.setType(0);
			  draterex.Lobby.isLocked = true;
			}
		}
	}

	public void SelectPlayerStatus(int aIndex)
	{
		// Works only while the currently selected panel is clickable, which ReevaluateHost allows
		// just for a server with a mouse. The selector then moves to aIndex and is refreshed with
		// a step of 0.
		LoadoutSceneOnlineUI.PlayerStatusUI activeStatus = loadoutSharedData.LoadoutUI.OnlineUI.StatusUI[loadoutSharedData.CurrentSelectedPlayer];
		if (activeStatus.ContainerButton.interactable)
		{
			activeStatus.Selector.SetActive(false);
			loadoutSharedData.CurrentSelectedPlayer = aIndex;
			ChangeSelectedPlayerStatus(0);
		}
	}

	public void PerformPlayerStatusAction()
	{
		// Slot 0 has no action. For other slots, a filled one opens the kick menu and an empty one
		// opens the Steam invite overlay for the current lobby.
		if (loadoutSharedData.CurrentSelectedPlayer != 0)
		{
			LoadoutSceneOnlineUI.PlayerStatusUI activeStatus = loadoutSharedData.LoadoutUI.OnlineUI.StatusUI[loadoutSharedData.CurrentSelectedPlayer];
			if (activeStatus.FilledSlot.Container.activeSelf)
			{
				loadoutSharedData.OpenMenu(loadoutSharedData.LoadoutUI.KickMenu);
			}
			else
			{
				Debug.Log("Alt Interact Final");
				Steamworks.SteamFriends.ActivateGameOverlayInviteDialog(draterex.steam.SteamLobbyImpl.current);
			}
		}
	}

	void ChangeSelectedPlayerStatus(int aDirection)
	{
		LoadoutSceneOnlineUI onlineUI = loadoutSharedData.LoadoutUI.OnlineUI;
		onlineUI.StatusUI[loadoutSharedData.CurrentSelectedPlayer].Selector.SetActive(false);
		// Mathf.Repeat wraps the index. With four panels, 0 and -1 give Repeat(-1, 4) = 3, and 3
		// and +1 give 0. A step of 0 just redraws the selection.
		loadoutSharedData.CurrentSelectedPlayer = (int)Mathf.Repeat(loadoutSharedData.CurrentSelectedPlayer + aDirection, loadoutSharedData.LoadoutUI.OnlineUI.StatusUI.Length);
		onlineUI.StatusUI[loadoutSharedData.CurrentSelectedPlayer].Selector.SetActive(true);
		// The host's own slot shows no prompt. Other slots show "to Kick" when filled and "to
		// Invite" when empty.
		if(loadoutSharedData.CurrentSelectedPlayer==0){
			onlineUI.StatusUI[loadoutSharedData.CurrentSelectedPlayer].FilledSlot.ActionPrompt.gameObject.SetActive(false);
		} else if (onlineUI.StatusUI[loadoutSharedData.CurrentSelectedPlayer].FilledSlot.Container.activeSelf) {
			onlineUI.StatusUI[loadoutSharedData.CurrentSelectedPlayer].FilledSlot.ActionPrompt.TextField.text = "to Kick";
		} else {
			onlineUI.StatusUI[loadoutSharedData.CurrentSelectedPlayer].FilledSlot.ActionPrompt.TextField.text = "to Invite";
		}
		
	}

	void BeginModeSwitch()
	{
		if (Singleton<GameInfoManager>.Instance.PlayerDescriptionCount > 1)
		{
			loadoutSharedData.OpenMenu(loadoutSharedData.LoadoutUI.ModeSwitchMenu);
		}
		else
		{
			loadoutSharedData.SwitchLobbyMode(true);
		}
	}

	public void SwitchToLocalMode()
	{
		// Only hiding the cover waits for the fade. Profiles are cleared, the game reverts to
		// local and the network session resets immediately.
		loadoutSharedData.LoadoutUI.OnlineUI.Contents.FadeOut(FinishSwitchToLocalMode);


		Singleton<GameInfoManager>.Instance.ClearProfiles(localPlayerDescription, false);
		Singleton<GameInfoManager>.Instance.RevertToLocal(localPlayerDescription);
		draterex.MP.reset();



	}

	void FinishSwitchToLocalMode()
	{
		loadoutSharedData.LoadoutUI.Cover.gameObject.SetActive(false);
	}

	public PlayerDescription LocalPlayerDescription{
		get{
			return localPlayerDescription;
		}
	}

	/// <summary>
	/// Without a net player, it uses the one at aIndex in NetPlayer.Players. Index 1 gives "Remote
	/// Player 2" as a guest with the default palette. SyncSlots queues a loadout request alongside
	/// it.
	/// </summary>
	private PlayerDescription CreateRemoteDescription(int aIndex, NetPlayer aNetPlayer = null)
	{
		if (aNetPlayer == null)
		{
			aNetPlayer = NetPlayer.Players[aIndex];
		}

		PlayerDescription remote = new PlayerDescription(aIndex, aNetPlayer);

		remote.Profile = new ProfileData("Remote Player " + (aIndex + 1));
		remote.Profile.Type = PROFILE_TYPE.guest;
		remote.Profile.GuestNumber = 8 + aIndex;  // 9 = p2
		remote.palette = loadoutSharedData.SkinSupplier.defaultPalette;
		return remote;
	}

	/// <summary>
	/// Loads the "Guest" profile into the editor of the UI slot matching the player's number, or
	/// logs an error when that slot has no editor.
	/// </summary>
	private void ResetRemoteDescription(PlayerDescription aPlayerDescription)
	{
		ProfileEditorData profileEditor = loadoutSharedData.PlayerUI[aPlayerDescription.playerNumber].ProfileEditorData;
		if (profileEditor != null)
		{
			profileEditor.Initialize(aPlayerDescription, loadoutSharedData.WeaponSupplier, loadoutSharedData.UtilitySupplier);
			profileEditor.LoadProfileData("Guest", PROFILE_TYPE.guest);
		}
		else
		{
			Debug.LogError("Where's ProfileEditorData for P" + (aPlayerDescription.playerNumber + 1) + "?");
		}
	}

	/// <summary>
	/// removeIndex treats one slot as inactive even if the network still reports it, so
	/// SyncSlots(2) drops slot 2's description. The default -1 matches no slot. Offline, nothing is
	/// synced.
	/// </summary>
	public void SyncSlots(int removeIndex = -1)
	{

		if (!draterex.Status.isOnline)
		{
			return;
		}

		GameInfoManager gameInfoManager = Singleton<GameInfoManager>.Instance;
		List<NetPlayer> netPlayers = NetPlayer.Players;
		int localSlot = draterex.Slot.findLocal();

		// fix localPlayer's input device
		int localPlayerIndex = localPlayerDescription.playerNumber;
		Rewired.Player localInputDevice = localPlayerDescription.InputDevice.source;
		// When the network moves the local player, the input source follows. With the description
		// at 0 and local slot 2, slot 2's net player takes slot 0's source, slot 0's is set to
		// null, and the description is removed. The loop below then re-adds it at 2.
		if (localSlot != localPlayerIndex && localSlot >= 0)
		{
			netPlayers[localSlot].source = netPlayers[localPlayerIndex].source;
			netPlayers[localPlayerIndex].source = null;
			if (gameInfoManager.AllPlayerDescriptions.Contains(localPlayerDescription))
			{
				gameInfoManager.RemovePlayer(localPlayerDescription, false);
			}
		}

		for (int x = 0; x < 4; x++)
		{
			PlayerDescription playerDesc = gameInfoManager.GetPlayerDescriptionByPlayerNumber(x);
			// Every active slot not being removed gets a description, local or remote. Every other
			// slot loses any description it has.
			if (draterex.Slot.isActive(x) && x != removeIndex)
			{
				if (playerDesc == null)
				{

					NetPlayer netPlayer = NetPlayer.FindWithIndex(x);


					if (x == localSlot)
					{
						playerDesc = localPlayerDescription;
						playerDesc.playerNumber = x;
						playerDesc.SetInputDevice(netPlayer);
						// Uses the source captured before the swap above, so it survives slot 0's
						// source being set to null.
						netPlayers[x].source = localInputDevice;
					}
					else
					{
						playerDesc = CreateRemoteDescription(x, netPlayer);

						// ask the player to send us their loadout data
						sendLoadoutRequestsTo.AddLast(x);

					}
					gameInfoManager.SetPlayerDescription(playerDesc);
				}
			}
			else if (playerDesc != null)
			{
				gameInfoManager.RemovePlayer(playerDesc, false);
			}
		}
		// Runs after membership is settled, so permissions and vote withdrawal use the current
		// local slot.
		ReevaluateHost();
	}

	/// <summary>
	/// Updates one status panel. Filled and empty containers are toggled only when they differ from
	/// the slot's state, while the alias is rewritten every call. Without a description or profile,
	/// the ready state and skin are left alone.
	/// </summary>
	void SyncPlayerInfo(int aSlotIndex, LoadoutSceneOnlineUI aOnlineUI)
	{
		LoadoutSceneOnlineUI.PlayerStatusUI status = aOnlineUI.StatusUI[aSlotIndex];
		if (draterex.Slot.isActive(aSlotIndex))
		{
			if (!status.FilledSlot.Container.activeSelf)
			{
				status.EmptySlot.SetActive(false);
				status.FilledSlot.Container.SetActive(true);
			}
			status.FilledSlot.NameTextField.text = draterex.Slot.getAlias(aSlotIndex);
			PlayerDescription playerDescription;
			playerDescription = Singleton<GameInfoManager>.Instance.GetPlayerDescriptionByPlayerNumber(aSlotIndex);

			if (playerDescription == null || playerDescription.Profile == null)
			{
				return;
			}

			bool readyChanged = false;
			if (status.Readied != playerDescription.Ready)
			{
				status.ReadySlot(playerDescription.Ready);
				readyChanged = true;
			}

			// The skin is refreshed every frame while the player is unready, and once more when
			// ready changes. A readied panel keeps its last skin.
			if (!status.Readied || readyChanged)
			{
				Sprite aSkin;
				PlayerPalette aPalette;
				loadoutSharedData.SkinSupplier.GetProfileCustomizations(playerDescription.Profile, out aSkin, out aPalette);
				playerDescription.SetSkin(aPalette, aSkin);
				status.FilledSlot.Background.color = aPalette.primaryColor;
				status.FilledSlot.Icon.sprite = aSkin;
			}
		}
		else if (aOnlineUI.StatusUI[aSlotIndex].EmptySlot.activeSelf == false)
		{
			status.EmptySlot.SetActive(true);
			status.FilledSlot.Container.SetActive(false);
		}
	}

	public override void DoDisable()
	{
		base.DoDisable();
		loadoutSharedData.LoadoutUI.OnlineVisibilityButton.gameObject.SetActive(false);
		loadoutSharedData.LoadoutUI.MatchmakerButton.gameObject.SetActive(false);
		loadoutSharedData.LoadoutUI.ModeSwitchMenu.Container.SetActive(false);

		canInput = false;
		loadoutSharedData.CanSwitchLobbyMode = false;

		// Set before SwitchToLocalMode, so DoAction stops syncing network slots once local mode
		// begins.
		transitioning = true;

		SwitchToLocalMode();
	}
}
