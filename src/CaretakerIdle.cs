using UnityEngine;
using System.Collections.Generic;
using System;
using Random=System.Random;

/// <summary>
/// Waits for the chosen action's timing, then sends that action's name as a message.
/// </summary>
public class CaretakerIdle : State
{
	private float currentTime;
	private CaretakerSharedData sharedData;

	public override List<string> SetupTransitionKeys ()
	{
		List<string> transitionList = new List<string>();

		transitionList.Add("MoveLimbs");
		transitionList.Add("EggLaunchAttack");
		transitionList.Add("CallForHelp");
		transitionList.Add("ShieldPouches");
		
		return transitionList;
	}

	public override void Initialize()
	{
		base.Initialize();
		sharedData = GetComponent<CaretakerSharedData>();
	}

	public override void DoEnable ()
	{
		base.DoEnable ();

		foreach (Animator animator in sharedData.Animators)
			animator.SetTrigger("Idle");
		currentTime = 0;
		// Move actions are not recorded as previous, so a following repeat check compares against
		// the last non-move action.
		if(sharedData.CurrentAction.Type != BossAction.TYPE.movement) sharedData.PreviousAction = sharedData.CurrentAction;
		sharedData.CurrentAction = GetNextAction();
	}

	public override void DoAction ()
	{
		base.DoAction ();

		currentTime += NetTime.deltaTime;
		if(currentTime > sharedData.CurrentAction.Timing)
		{
			currentTime = 0;
			parentStateMachine.ReceiveMessage(sharedData.CurrentAction.Action);
		}
		
	}

	/// <summary>
	/// Rolls a threshold from 0 to 100 and picks among actions whose weight reaches it, so higher
	/// weights are eligible more often. If no action's weight reaches the roll, the threshold is
	/// rolled again; the loop repeats until a pick passes the count and repeat limits.
	/// </summary>
	private CaretakerAction GetNextAction()
	{
		CaretakerAction action = null;
		do
		{
			float acceptableActionWeight = NetRandom.Range(0, 100);
			CaretakerAction[] acceptableActions = Array.FindAll(sharedData.Actions, a => a.Weight >= acceptableActionWeight);
			if (acceptableActions.Length == 0) continue;
			action = acceptableActions[NetRandom.Range(0, acceptableActions.Length)];
		} while (action == null || IsNotAcceptableAction(action));

		return action;
	}

	private bool IsNotAcceptableAction(CaretakerAction aAction)
	{
		if(aAction.Type == BossAction.TYPE.action && sharedData.CurrentActionsCount >= sharedData.MaxActionsBeforeMove) return true;
		if(aAction.Type == BossAction.TYPE.movement && sharedData.CurrentMovesCount >= sharedData.MaxMovesBeforeAction) return true;
		if(aAction.Action == sharedData.PreviousAction.Action && aAction.Type == BossAction.TYPE.action) return true; // finish out other moves.
		
		return false;
	}
	
	public override void DoDisable ()
	{
		base.DoDisable ();
		
		foreach (Animator animator in sharedData.Animators)
			animator.ResetTrigger("Idle");
	}
}
