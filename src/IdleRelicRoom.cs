/*
 * Idle state for the relic room. It repeats the pause check itself instead of calling
 * base.DoAction, so hive threat does not advance here. Once all players are dead, it waits two
 * seconds and then either exits the room or fails the mission.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;

public class IdleRelicRoom : IdleLevel
{
	bool ending;
	public IdleRelicRoom() { }

	public override List<string> SetupTransitionKeys()
	{
		List<string> retList = new List<string>();
		retList.Add("ExitRelicRoom");
		retList.Add("Pause");
		retList.Add("OpenDialogue");
		retList.Add("MissionFailed");

		return retList;
	}

	public override void Initialize()
	{
		base.Initialize();
	}

	public override void DoEnable()
	{
		base.DoEnable();
		ending = false;
	}

	public override void DoAction()
	{
		var hiveManager = HiveManager.Instance;

		foreach(var pd in GameInfoManager.Instance.AllPlayerDescriptions)
		{
			if(pd.IsPauseButtonPressed("Start", "Escape"))
			{
				HiveManager.Instance.GameUI.TogglePauseMenu(pd);
			}
		}

		// The ending flag stops a new coroutine from starting each frame; DoEnable resets it so a
		// later visit can end again.
		if (!ending && hiveManager.LevelSharedData != null && hiveManager.LevelSharedData.AreAllPlayersDead())
		{
			StartCoroutine(EndRelicRoom());
		}
	}

	private IEnumerator EndRelicRoom()
	{
		ending = true;
		yield return NetWaitFor.Seconds(this, 2);
		// The room is exited if the backpack is absent or not dead; only a dead backpack fails the
		// mission.
		if (HiveManager.Instance.Backpack == null || HiveManager.Instance.Backpack.IsDead == false)
		{
			parentStateMachine.ReceiveMessage("ExitRelicRoom");
		}
		else
		{
			parentStateMachine.ReceiveMessage("MissionFailed");
		}
	}
}
