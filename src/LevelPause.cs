/*
 * Pauses all players while the state is active and unpauses them on exit, passing no message; it
 * declares no transition keys.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelPause : State
{
	public override List<string> SetupTransitionKeys()
	{
		List<string> transitionKeys = new List<string>();
		return transitionKeys;
	}

	public override void DoEnable()
	{
		HiveManager.Instance.LevelSharedData.PausePlayers(true, null);
	}

	public override void DoDisable()
	{
		HiveManager.Instance.LevelSharedData.PausePlayers(false, null);
	}
}
