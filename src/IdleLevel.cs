/*
 * Default in-level state: input is enabled on entry, and every frame any player pressing "Start"
 * or "Escape" toggles the pause menu.
 */
using System.Collections.Generic;
using UnityEngine;
using Rewired;

public class IdleLevel : State
{
	public IdleLevel() { }

	public override List<string> SetupTransitionKeys()
	{
		List<string> retList = new List<string>();
		retList.Add("BuildRelicRoom");
		retList.Add("LevelCompleted");
		retList.Add("Pause");
		retList.Add("OpenDialogue");
		retList.Add("MissionFailed");

		return retList;
	}

	public override void DoEnable()
	{
		HiveManager.Instance.LevelSharedData.EnablePlayerInput(true);
	}

	public override void DoAction()
	{
		var hivemanager = HiveManager.Instance;

		foreach(var pd in GameInfoManager.Instance.AllPlayerDescriptions)
		{
			if(pd.IsPauseButtonPressed("Start", "Escape"))
			{
				hivemanager.GameUI.TogglePauseMenu(pd);
			}
		}

		// Hive threat time only advances while a threat exists and has not reached its maximum.
		if (hivemanager.HiveThreat != null && hivemanager.HiveThreat.AtMaxThreat == false)
		{
			hivemanager.HiveThreat.AdjustHiveThreatTime();
		}
	}
}
