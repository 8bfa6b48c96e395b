/*
 * Runs the local-play lobby as a state whose only transition key is "Online". After DoEnable,
 * input stays off for 0.2 seconds. From then on, DoAction runs each frame: it starts or stops the
 * start countdown from the voting result, and adds a player for any unassigned device that
 * releases a button. It also routes the host device's buttons either to lobby actions or, while a
 * dialog is open, to the current menu. OnPlayerLeft briefly blocks joining.
 */
using System.Collections;
using System.Collections.Generic;

public class LoadoutLocal : State
{
	private LoadoutSharedData loadoutSharedData;
	private PlayerDescription host;
	/// <summary>
	/// Static, so every LoadoutLocal instance shares it. AddPlayer holds it while it checks the
	/// count, picks a number and registers the description, so those steps run as one unit.
	/// </summary>
	private static readonly object deviceLock = new object();
	/// <summary>
	/// Gates all of DoAction. It is false from DoEnable until FinishEnable's delay ends, after
	/// HandleStart, and after DoDisable.
	/// </summary>
	private bool canInput;
	/// <summary>
	/// Lets unassigned devices join in DoAction. FinishOnPlayerLeft clears it for one frame after
	/// someone leaves.
	/// </summary>
	private bool canJoin;

	public override List<string> SetupTransitionKeys()
	{
		List<string> keys = new List<string>();
		keys.Add("Online");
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
		loadoutSharedData.CanSwitchLobbyMode = false;
		host = Singleton<GameInfoManager>.Instance.HostDescription;
		PlayerVotingManager.Instance.ResetVoting();

		// Paired with the removals in DoDisable and OnDestroy, so OnPlayerLeft only reacts while
		// this state is enabled.
		Singleton<GameInfoManager>.Instance.onPlayerLeft += OnPlayerLeft;

		StartCoroutine(FinishEnable());
	}

	IEnumerator FinishEnable()
	{
		yield return NetWaitFor.Seconds(this, 0.2f);
		canInput = true;
		loadoutSharedData.CanSwitchLobbyMode = true;
		canJoin = true;
	}

	public override void DoAction()
	{
		if (canInput)
		{

			// The countdown follows the vote: it starts with HandleStart as its callback once all
			// players have voted, and stops as soon as one has not. With no players, neither
			// happens.
			if (Singleton<GameInfoManager>.Instance.PlayerDescriptionCount > 0)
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
				foreach (NetPlayer inputDevice in NetPlayer.Players)
				{
					// A device joins only when joining is allowed, it released a button this
					// frame, and no description uses it yet, so an already joined device pressing
					// again is ignored.
					if (canJoin && inputDevice.GetAnyButtonUp() && Singleton<GameInfoManager>.Instance.GetPlayerDescription(inputDevice) == null)
					{
						AddPlayer(inputDevice);
					}
				}
				// Only the host's device drives lobby menus. mEscape always opens the leave menu,
				// but mStart does so only when that device has no mouse.
				if (host.InputDevice.GetButtonUp("mOption"))
				{
					BeginModeSwitch();
				}
				else if (host.InputDevice.GetButtonUp("mEscape") || (!host.InputDevice.hasMouse && host.InputDevice.GetButtonUp("mStart")))
				{
					loadoutSharedData.OpenMenu(loadoutSharedData.LoadoutUI.LeaveMenu);
				}
			}
			else
			{
				// While a dialog is open, joins are suspended and the host's input goes to the
				// current menu instead.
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
	}

	void HandleStart()
	{
		// Clearing canInput stops DoAction, so the countdown and menus are not processed again
		// while the Hive scene loads.
		canInput = false;
		AudioController.PlayOneShot("event:/UI/BTN_Start", transform.position);
		loadoutSharedData.LoadScene("Hive");
	}

	void BeginModeSwitch()
	{
		// With two or more players the switch goes through a confirmation menu; a lone player
		// switches straight away.
		if (Singleton<GameInfoManager>.Instance.PlayerDescriptionCount > 1)
		{
			loadoutSharedData.OpenMenu(loadoutSharedData.LoadoutUI.ModeSwitchMenu);
		}
		else
		{
			loadoutSharedData.SwitchLobbyMode(true);
		}
	}

	private void AddPlayer(NetPlayer aInputDevice)
	{
		lock (deviceLock)
		{
			// At four descriptions, further devices are refused.
			if (Singleton<GameInfoManager>.Instance.PlayerDescriptionCount == 4)
			{
				return;
			}
			// Takes the lowest free number: with players 0 and 2 present, the loop stops at 1.
			int playerNumber = 0;
			while (Singleton<GameInfoManager>.Instance.GetPlayerDescriptionByPlayerNumber(playerNumber) != null)
			{
				playerNumber += 1;
			}

			PlayerDescription playerDescription = new PlayerDescription(playerNumber, aInputDevice);
			Singleton<GameInfoManager>.Instance.SetPlayerDescription(playerDescription);
			loadoutSharedData.InitializeLocalPlayerUI(playerDescription);
		}
	}

	void OnPlayerLeft(PlayerDescription playerDescription)
	{
		StartCoroutine(FinishOnPlayerLeft());
	}

	IEnumerator FinishOnPlayerLeft()
	{
		// Joining is blocked for the frame after a player leaves, then allowed again.
		canJoin = false;
		yield return NetWaitFor.Frames(1);
		canJoin = true;
	}

	public override void DoDisable()
	{
		base.DoDisable();
		loadoutSharedData.LoadoutUI.ModeSwitchMenu.Container.SetActive(false);
		Singleton<GameInfoManager>.Instance.onPlayerLeft -= OnPlayerLeft;

		canInput = false;
		loadoutSharedData.CanSwitchLobbyMode = false;
	}

	void OnDestroy()
	{
		// Guarded by a null check, since the handler can only be removed from an existing manager
		// instance.
		if (Singleton<GameInfoManager>.Instance != null)
		{
			Singleton<GameInfoManager>.Instance.onPlayerLeft -= OnPlayerLeft;
		}
	}
}
