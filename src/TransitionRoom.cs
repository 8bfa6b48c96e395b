/*
 * Runs the transition room between hive floors. DoEnable records ambush survival, switches players
 * to the loadout map and pauses them. On the last floor or in the tutorial it sends HiveCompleted;
 * otherwise it fades in with EnterFadeOutComplete as the callback. That callback moves everyone
 * into the room and fades out to EnterFadeInComplete, which enables input and voting. DoAction
 * then runs a countdown to ProcessContinue, whose fade leads to ExitTransitionRoom and
 * RebuildLevel.
 */
using System.Collections.Generic;
using UnityEngine;

public class TransitionRoom : State
{
	[SerializeField]
	private CountdownTimerUI countdownUI = null;
	[SerializeField]
	private GameObject noBackpackUI;
	private InitLevelSharedData sharedData;
	/// <summary>
	/// Gates DoAction: it stays false from entry until the entry fades finish, and becomes false
	/// again once continue is processed.
	/// </summary>
	private bool canInput = false;

	public override List<string> SetupTransitionKeys()
	{
		List<string> transitionKeys = new List<string>();
		transitionKeys.Add("RebuildLevel");
		transitionKeys.Add("HiveCompleted");

		return transitionKeys;
	}

	public override void Initialize()
	{
		base.Initialize();
		sharedData = gameObject.GetComponent<InitLevelSharedData>();
	}

	public override void DoEnable()
	{
		NetRandom.Log("TransitionRoom: DoEnable");
		canInput = false;

		// This check comes before CurrentLevelType is overwritten with Transition below, so the
		// previous floor's type is still readable.
		if (sharedData.CurrentLevelType == LEVEL_TYPE.Ambush)
		{
			SteamStats.Instance.IncrementStat("ambushes_Survived", 1);
			sharedData.StatsManager.IncrementAmbushesSurvived();

			if (AudioController.currentTrack == AudioController.MusicTrackList.Ambush)
			{
				AudioController.MusicEvent.setParameterValue("End", 1);
			}

			foreach (PlayerDescription pd in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
			{
				pd.Profile.Stats.AmbushesSurvived++;
			}
		}

		sharedData.CurrentLevelType = LEVEL_TYPE.Transition;
		PlayerVotingManager.Instance.ResetVoting();

		HiveManager.Instance.CleanupAmbush();
		sharedData.MarkPlayersForTransition(true);
		sharedData.MakePlayersInvincible(true);
		sharedData.EnableBackpackThrow(false);
		//PausePlayers
		sharedData.PausePlayers(true, "PausePlayer");
		sharedData.OutOfBounds.StopCheck();

		foreach (PlayerDescription pd in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
		{
			pd.SetActiveControllerMap("Loadout Menu");
			pd.PlayerSharedData.UtilityManager.ClearUtilityDeployables();
		}

		sharedData.ReadyPlayersForTransition(false);

		HiveManager.Instance.GameUI.OffscreenMarkerController.Reset();

		if (sharedData.GameUI.BackpackHealthUI.isActiveAndEnabled)
		{
			sharedData.GameUI.BackpackHealthUI.DisplayUI = false;
		}

		// The last floor or the tutorial ends the hive at once, without building the store.
		if (sharedData.CurrentLevel == sharedData.HiveDepth || Singleton<GameInfoManager>.Instance.GameType == GAME_TYPE.Tutorial)
		{
			sharedData.StatsManager.won = true;
			parentStateMachine.ReceiveMessage("HiveCompleted");
		}
		else
		{
			sharedData.GameUI.FadeUI.FadeIn(EnterFadeOutComplete);

			AudioController.MusicEvent.setParameterValue("Intensity", 0);
		}
	}

	public override void DoAction()
	{
		if (canInput)
		{
			foreach (PlayerDescription pd in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
			{
				if (pd.CanInput && pd.IsPauseButtonPressed("mStart", "mEscape"))
				{
					HiveManager.Instance.GameUI.TogglePauseMenu(pd, true);
				}
			}

			// With no living backpack, the countdown starts whatever the votes and is never
			// stopped here. With one, it runs only while every player has voted and stops as soon
			// as a vote is missing.
			if (HiveManager.Instance.Backpack == null || HiveManager.Instance.Backpack.IsDead)
			{
				if (!countdownUI.InProgress)
				{
					countdownUI.StartCountdown(ProcessContinue);
				}
			}
			else
			{
				bool allVoted = PlayerVotingManager.Instance.AllPlayersVoted();
				if (countdownUI.InProgress)
				{
					if (!allVoted)
					{
						countdownUI.StopCountdown();
					}
				}
				else if (allVoted)
				{
					countdownUI.StartCountdown(ProcessContinue);
				}
			}
		}
	}

	/// <summary>
	/// A mouse click is sent as a network message from the host's input device, carrying the
	/// clicked object's ID, instead of continuing directly.
	/// </summary>
	public void ProcessContinueByMouse(ObjectIdentifier aIdentifier)
	{
		NetMsg.SendInterfaceType(Singleton<GameInfoManager>.Instance.HostDescription.InputDevice, aIdentifier.ID, 2);
	}

	public void ProcessContinue()
	{
		canInput = false;
		HiveManager.Instance.LevelSharedData.EnablePlayerInput(false);
		AudioController.PlayOneShot("event:/UI/BTN_Start", transform.position);
		PlayerVotingManager.Instance.EnableVoting(false);

		SteamStats.Instance.Sync();

		if (sharedData.GameUI.PauseUI.Displayed)
		{
			sharedData.GameUI.PauseUI.ClosePauseMenu();
		}

		sharedData.GameUI.FadeUI.FadeIn(ExitTransitionRoom);
	}

	public void ProcessAbortByMouse(ObjectIdentifier aIdentifier)
	{
		NetMsg.SendInterfaceType(Singleton<GameInfoManager>.Instance.HostDescription.InputDevice, aIdentifier.ID, 2);
	}

	public void ProcessAbort()
	{		
		foreach (PlayerDescription pd in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
		{
			// Each player's goo collected this run is added to their profile and saved before the
			// hive ends.
			pd.Profile.Goo += pd.Player.GetComponent<GooManager>().goo;
			Singleton<GameInfoManager>.Instance.SavePlayerProfile(pd);
		}

		if(draterex.Status.isOnline)
		{
			draterex.MP.reset();
		}

		HiveManager.Instance.LevelStateMachine.ReceiveMessage("HiveCompleted");
	}

	void EnterFadeInComplete()
	{
		HiveManager.Instance.BlockEnterDoor();
		HiveManager.Instance.LevelSharedData.EnablePlayerInput(true);
		PlayerVotingManager.Instance.EnableVoting(true);
		canInput = true;
	}

	void EnterFadeOutComplete()
	{
		NetRandom.Log("TransitionRoom: EnterFadeOutComplete");
		if(NetPlayer.UseNet)
		{
			NetMsg.SendSyncData();
		}

		// Runs as the FadeIn callback from DoEnable: the old level, pooled objects and camera
		// state are cleared before players are moved in.
		MonoBehaviour.Destroy(sharedData.thisLevel);

		HiveManager.Instance.CleanupActivePoolableObjects();

		//Reset Camera
		Singleton<GameInfoManager>.Instance.MainCameraSharedData.Reset(false, false);

		sharedData.AIManager.LevelTransitionCleanup();

		sharedData.GameUI.DisablePlayerUI();
		sharedData.GameUI.AlertUI.DisableUI();

		// The same backpack test as in DoAction decides between noBackpackUI and the store.
		if (HiveManager.Instance.Backpack == null || HiveManager.Instance.Backpack.IsDead)
		{
			noBackpackUI.SetActive(true);
		}
		else
		{
			sharedData.GameUI.EnableStoreUI();
		}


		HiveManager.Instance.InitLevel.SetLevelLighting(LightingPalette.LightType.Normal, false, false);

		//Move the players
		foreach (PlayerDescription pd in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
		{
			if (pd.PlayerSharedData.Health.isDead == false)
			{
				sharedData.MovePlayerToMarker(pd);
				pd.PlayerSharedData.IdleInDirection((int)DIRECTION.down, true, true, false);
			}
		}

		Singleton<GameInfoManager>.Instance.MainCameraSharedData.Clear(false);
		// The transition room must have at least one camera marker; the camera locks onto the
		// first.
		GameObject CameraMarkerObject = sharedData.TransitionRoom.CameraMarkers[0].gameObject;
		Singleton<GameInfoManager>.Instance.MainCameraSharedData.LockedAnchor = CameraMarkerObject;
		Singleton<GameInfoManager>.Instance.MainCameraStateMachine.ReceiveMessage("Store");

		//Account for the half tile at the top for camera.
		sharedData.MoveCamera(Singleton<GameInfoManager>.Instance.MainCamera, CameraMarkerObject.transform.position, true);

		// Fade out

		sharedData.GameUI.FadeUI.FadeOut(EnterFadeInComplete);
	}

	void ExitTransitionRoom()
	{
		countdownUI.DisplayUI = false;

		//ready UI's to leave
		noBackpackUI.SetActive(false);
		PlayerVotingManager.Instance.ResetVoting();

		foreach (PlayerDescription pd in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
		{
			pd.SetActiveControllerMap("Default");
			pd.PlayerSharedData.UtilityManager.EnableUtility(true); 
		}

		sharedData.GameUI.EnablePlayerUI();

		// The same backpack test decides how the store UI is closed.
		bool aBackpackAlive = (HiveManager.Instance.Backpack != null) && (!HiveManager.Instance.Backpack.IsDead);
		sharedData.GameUI.DisableStoreUI(aBackpackAlive);

		// Undoes DoEnable's transition marking, invincibility and throw lock before asking for the
		// next floor.
		sharedData.MarkPlayersForTransition(false);
		sharedData.MakePlayersInvincible(false);
		sharedData.EnableBackpackThrow(true);

		parentStateMachine.ReceiveMessage("RebuildLevel");
	}

	void MoveObject(GameObject aObject, Vector3 aPosition)
	{
		aPosition.z = 0;
		aObject.transform.position = aPosition;
	}

	public override void DoDisable()
	{
	}
}
