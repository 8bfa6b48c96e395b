/*
 * Holds the level in a cinematic. On entry it asks the main camera for Cinematic mode unless the
 * camera is in FollowTargetBoundless, pauses players if needed, and makes players and backpack
 * invincible. On exit it restores the gameplay camera, unpauses players with TellToFall, sets
 * every controller map to Default and lifts invincibility.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelCinematic : State
{
	public override List<string> SetupTransitionKeys()
	{
		List<string> transitionKeys = new List<string>();
		transitionKeys.Add("Resume");

		return transitionKeys;
	}

	public override void DoEnable()
	{
		base.DoEnable();

		HiveManager hiveManager = HiveManager.Instance;
		if (Singleton<GameInfoManager>.Instance.MainCameraStateMachine.CurrentState.GetType() != typeof(FollowTargetBoundless))
		{
			Singleton<GameInfoManager>.Instance.MainCameraStateMachine.ReceiveMessage("Cinematic");
		}

		// In case we started the level with all the players killed.
		if (!hiveManager.LevelSharedData.PlayersPaused)
		{
			// The PlayersPaused guard stops players who are already paused from being paused a
			// second time.
			hiveManager.LevelSharedData.PausePlayers(true, "PausePlayer");
		}

		hiveManager.LevelSharedData.MakePlayersInvincible(true);
		hiveManager.LevelSharedData.MakeBackpackInvincible(true);
		hiveManager.CinematicInProgress = true;
	}

	public override void DoDisable()
	{
		base.DoDisable();

		HiveManager hiveManager = HiveManager.Instance;

		hiveManager.SwitchToGameplayCamera();
		hiveManager.LevelSharedData.PausePlayers(false, "TellToFall");

		foreach(PlayerDescription pd in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
		{
			pd.SetActiveControllerMap("Default");
		}

		hiveManager.LevelSharedData.MakePlayersInvincible(false);
		hiveManager.LevelSharedData.MakeBackpackInvincible(false);
	}
}
