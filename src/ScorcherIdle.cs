/*
 * Idle state between boss actions. On enable it turns to face the players and picks the next
 * action. It then counts time up to that action's Timing and sends the action's Action string to
 * the state machine. Counting pauses while a turn is in progress. Each exit from idle increments
 * the shared per-node action count, which limits non-movement actions before the boss must move.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ScorcherIdle : State
{
	private ScorcherSharedData sharedData;
	private Health health;

	private float currentTiming = 0;
	private bool paused = false;

	private Dictionary<ScorcherNode.ROW, ScorcherAction[]> actions;
	
	public override List<string> SetupTransitionKeys()
	{
		List<string> keys = new List<string>();
		keys.Add("ChargeShot");
		keys.Add("FlameSweep");
		keys.Add("Dive");
		keys.Add("Rush");
		keys.Add("CallForHelp");
		
		return keys;
	}

	public override void Initialize()
	{
		base.Initialize();

		sharedData = GetComponent<ScorcherSharedData>();
		health = GetComponent<Health>();

		actions = new Dictionary<ScorcherNode.ROW, ScorcherAction[]>();
	}

	public override void DoEnable()
	{
		base.DoEnable();

		paused = true;

		FacePlayers();
		sharedData.CurrentAction = GetNextAction();

		paused = false;
	}

	public override void DoAction()
	{
		base.DoAction();

		if (!paused && !sharedData.IsTurning)
		{
			// currentTiming resets only when the action fires, so the next entry into idle starts
			// counting from zero.
			if (currentTiming >= sharedData.CurrentAction.Timing)
			{
				parentStateMachine.ReceiveMessage(sharedData.CurrentAction.Action);
				currentTiming = 0;
			}
			else
			{
				currentTiming += NetTime.deltaTime;
			}
		}
	}

	private ScorcherAction GetNextAction()
	{
		ScorcherAction nextAction = null;
		ScorcherAction[] possibleActions = GetPossibleActions();
		
		do
		{
			// Redraws until an acceptable action comes up, so each row's list needs at least one
			// action that passes the checks in IsNotAcceptableAction.
			nextAction = possibleActions[NetRandom.Range(0, possibleActions.Length)];
		} while (IsNotAcceptableAction(nextAction));

		return nextAction;
	}

	private ScorcherAction[] GetPossibleActions()
	{
		ScorcherAction[] returnValue;
		// Filtered lists are cached per row. Each is built by testing that row's bit in every
		// action's RequiredRows flags, so an action that lists several rows appears in each of
		// their lists.
		actions.TryGetValue(sharedData.CurrentNode.Row, out returnValue);
		if (returnValue == null)
		{
			switch (sharedData.CurrentNode.Row)
			{
				case ScorcherNode.ROW.top:
					returnValue = Array.FindAll(sharedData.Actions, a => (a.RequiredRows & ScorcherNode.ROW.top) == ScorcherNode.ROW.top);
					break;
				case ScorcherNode.ROW.middle:
					returnValue = Array.FindAll(sharedData.Actions, a => (a.RequiredRows & ScorcherNode.ROW.middle) == ScorcherNode.ROW.middle);
					break;
				case ScorcherNode.ROW.bottom:
					returnValue = Array.FindAll(sharedData.Actions, a => (a.RequiredRows & ScorcherNode.ROW.bottom) == ScorcherNode.ROW.bottom);
					break;
			}

			actions[sharedData.CurrentNode.Row] = returnValue;
		}

		return returnValue;
	}

	private bool IsNotAcceptableAction(ScorcherAction aAction)
	{
		// Repeating the current action is rejected, except on the bottom row.
		if (sharedData.CurrentAction == aAction && sharedData.CurrentNode.Row != ScorcherNode.ROW.bottom)
			return true;

		// Once MaxActionsPerNode is reached, only movement actions may be picked.
		if (sharedData.CurrentActionsOnNode >= sharedData.MaxActionsPerNode && aAction.Type != ScorcherAction.TYPE.movement)
			return true;

		// Dive is rejected while any shield capacity remains.
		if (health.ShieldCapacity > 0 && aAction.Action == "Dive")
			return true;

		return false;
	}

	private void FacePlayers()
	{
		switch(sharedData.CurrentNode.Column)
		{
			case ScorcherNode.COLUMN.left:
				if (sharedData.IsFacingLeft == true)
					sharedData.BeginTurn(false);
				break;
			case ScorcherNode.COLUMN.right:
				if (sharedData.IsFacingLeft == false)
					sharedData.BeginTurn(true);
				break;
			case ScorcherNode.COLUMN.middle:
				BackpackController playerBackpack = HiveManager.Instance.Backpack;

				bool shouldFaceLeft;
				if (playerBackpack != null && !playerBackpack.IsInDeath)
				{
					// In the middle column the boss faces the player's side. When there is no
					// backpack, or it is in death, a random side is chosen instead.
					shouldFaceLeft = playerBackpack.transform.position.x - transform.position.x < 0;
				}
				else
				{
					shouldFaceLeft = Convert.ToBoolean(NetRandom.Range(0, 2));
				}
				
				if (shouldFaceLeft != sharedData.IsFacingLeft)
					sharedData.BeginTurn(shouldFaceLeft);
				break;
		}
	}

	public override void DoDisable()
	{
		base.DoDisable();

		foreach(Animator animator in sharedData.MasterAnimators)
			animator.ResetTrigger("Idle");

		sharedData.CurrentActionsOnNode++;
	}
}
