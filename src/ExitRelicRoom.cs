/*
 * Takes the game from the relic room back to the main level as one state of a state machine.
 * DoEnable locks the players and starts a fade-in. The fade-in callback FinishEnable settles the
 * camera anchor and the backpack holder, cleans up the level modifiers and calls DelayMove.
 * DelayMove moves living players to the return position, restores the main level's cached layout
 * from RelicRoomSharedData, destroys the relic room and fades out. When that fade ends,
 * ExitFadeInComplete turns input, spawning and AI back on and sends "Finished".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExitRelicRoom : RebuildLevel
{
	RelicRoomSharedData relicRoomSharedData;
	public ExitRelicRoom() { }

	/// <summary>
	/// "Finished" is the only key, and ExitFadeInComplete sends it once the main level is fully
	/// live again.
	/// </summary>
	public override List<string> SetupTransitionKeys()
	{
		List<string> retList = new List<string>();
		retList.Add("Finished");

		return retList;
	}

	public override void Initialize()
	{
		base.Initialize();

		//can't include ref to RelicRoomSharedData in RebuildLevel class
		relicRoomSharedData = gameObject.GetComponent<RelicRoomSharedData>();
		// Both components are looked up on this same GameObject, so later calls throw if either
		// one is absent.
		sharedData = gameObject.GetComponent<InitLevelSharedData>();
	}

	/// <summary>
	/// Players are locked and invincible before the fade starts, so nothing can move or hurt them
	/// while the screen is covered; the rest runs in FinishEnable after the fade-in completes.
	/// </summary>
	public override void DoEnable()
	{
		sharedData.MarkPlayersForTransition(true);
		sharedData.MakePlayersInvincible(true);
		sharedData.EnablePlayerInput(false);
		sharedData.EnableBackpackThrow(false);
		sharedData.OutOfBounds.StopCheck();
		AudioController.MusicEvent.setParameterValue("Intensity", 1);

		sharedData.ClearRelicValues();

		sharedData.GameUI.FadeUI.FadeIn(FinishEnable);
	}

	private void FinishEnable()
	{
		HiveManager.Instance.LevelSharedData.ReadyPlayersForTransition(true);
		HiveManager.Instance.GameUI.OffscreenMarkerController.Reset();
		sharedData.CurrentLevelType = LEVEL_TYPE.Hive;
		HiveManager.Instance.CleanupActivePoolableObjects();

		if (sharedData.GameUI.PauseUI.Displayed)
		{
			sharedData.GameUI.PauseUI.ClosePauseMenu();
		}

		// The backpack is handled only if it exists and is not in its death state.
		if (HiveManager.Instance.Backpack != null && HiveManager.Instance.Backpack.IsInDeath == false)
		{
			// When draterex.Status.isOnline is true, the camera anchors to the backpack only if
			// the local player's description is missing or that player is dead; otherwise it
			// always anchors there.
			if(draterex.Status.isOnline)	//only switch backpack if player is dead
				{ var pd = GameInfoManager.Instance.GetPlayerDescriptionByPlayerNumber(draterex.Slot.findLocal()); if(pd == null || pd.PlayerSharedData.Health.isDead) GameInfoManager.Instance.MainCameraSharedData.Anchor = HiveManager.Instance.Backpack.gameObject; }
			else
				GameInfoManager.Instance.MainCameraSharedData.Anchor = HiveManager.Instance.Backpack.gameObject;

			// The last holder takes the backpack back if still alive; otherwise the first living
			// player in AllPlayerDescriptions takes it.
			if (relicRoomSharedData.LastBackpackHolder != null && relicRoomSharedData.LastBackpackHolder.Player != null && relicRoomSharedData.LastBackpackHolder.PlayerSharedData.Health.isDead == false)
			{
				relicRoomSharedData.LastBackpackHolder.PlayerSharedData.PlayerBackpack.PickupBackpack();

			} else
			{
				bool triedPickup = false;
				foreach(var pd in GameInfoManager.Instance.AllPlayerDescriptions)
				{
					if(pd.PlayerSharedData.Health.isDead == false)
					{
						pd.PlayerSharedData.PlayerBackpack.PickupBackpack();
						triedPickup = true;
						break;
					}
				}


				// With no living player, the backpack is dropped at the world origin.
				if(triedPickup == false)
				{
					HiveManager.Instance.Backpack.Dropped(Vector3.zero, false);
				}

			}
		}

		for (int i = 0; i < relicRoomSharedData.AllLevelModifiers.Count; ++i)
		{
			relicRoomSharedData.AllLevelModifiers[i].Cleanup();
		}

		DelayMove();
	}

	private void DelayMove()
	{
		StartCoroutine(MovePlayersToPosition(relicRoomSharedData.ReturnPosition));

		HiveManager.Instance.LevelSharedData.MoveCamera(GameInfoManager.Instance.MainCamera, relicRoomSharedData.ReturnPosition, true);

		// Keeps a reference before LoadCachedData overwrites sharedData.thisLevel, so the Destroy
		// below removes the relic room and not the restored main level.
		GameObject removeLevel = sharedData.thisLevel;

		LoadCachedData();

		// Runs after LoadCachedData, once sharedData describes the main level again.
		GameInfoManager.Instance.MainCameraSharedData.InitializeCameraBounds();

		ResetPlayers();

		UnityEngine.Object.Destroy(removeLevel);

		sharedData.GameUI.FadeUI.FadeOut(ExitFadeInComplete);
	}

	/// <summary>
	/// Undoes the locks from DoEnable, also makes the backpack vulnerable and allows spawning, then
	/// resumes the AI on the cached path environment; "Finished" is sent last.
	/// </summary>
	private void ExitFadeInComplete()
	{
		sharedData.MarkPlayersForTransition(false);
		sharedData.MakePlayersInvincible(false);
		sharedData.MakeBackpackInvincible(false);
		sharedData.EnablePlayerInput(true);
		sharedData.EnableBackpackThrow(true);
		sharedData.EnablePlayerSpawning(true);
		sharedData.OutOfBounds.StartCheck(true);

		AIManager aiManager = sharedData.AIManager;
		aiManager.TurnOnBugSpawning();
		aiManager.PauseWave(false);
		aiManager.SetPathEnvironment(relicRoomSharedData.CachedPathEnvironment);

		parentStateMachine.ReceiveMessage("Finished");
	}

	/// <summary>
	/// Copies the cached main-level layout back into sharedData, replacing the relic room's values.
	/// </summary>
	private void LoadCachedData()
	{
		sharedData.thisLevel = relicRoomSharedData.CachedMainLevel;
		sharedData.startPoint = relicRoomSharedData.CachedStartPoint;
		sharedData.DestructibleTiles = relicRoomSharedData.CachedDestructableTiles;
		sharedData.EntranceDoors = relicRoomSharedData.CachedEntranceDoors;
		sharedData.ExitDoors = relicRoomSharedData.CachedExitDoors;
		sharedData.NodeTiles = relicRoomSharedData.CachedNodeTiles;
		sharedData.widthOfTile = relicRoomSharedData.CachedWidthOfTile;
		sharedData.numOfTilesWide = relicRoomSharedData.CachedNumOfTilesWide;
		sharedData.numOfTilesHigh = relicRoomSharedData.CachedNumOfTilesHigh;
	}

	/// <summary>
	/// Waits one frame first; dead players are skipped, and z is forced to 0 for the others before
	/// each gets "TellToFall".
	/// </summary>
	public IEnumerator MovePlayersToPosition(Vector3 aNewPosition)
	{
		//give respawning time to take let go of the initial state
		yield return new WaitForEndOfFrame();

		foreach(PlayerDescription player in GameInfoManager.Instance.AllPlayerDescriptions)
		{
			if(player.PlayerSharedData.Health.isDead)
			{
				continue;
			} else
			{
				aNewPosition.z = 0;
				player.Player.transform.position = aNewPosition;
				player.PlayerSharedData.StateMachine.ReceiveMessage("TellToFall");
			}
		}
	}

	/// <summary>
	/// Only living players become camera averaging targets.
	/// </summary>
	void ResetPlayers()
	{
		FollowAveragingTargets CameraTarget = GameInfoManager.Instance.MainCameraAveragingTargets;
		foreach (var player in GameInfoManager.Instance.AllPlayerDescriptions)
		{
			if (player.PlayerSharedData.Health.isDead == true)
				continue;

			CameraTarget.AddTarget(player.Player);

		}

	}

}
