/*
 * Serializable boss step data: BossAction is one configured step (an action string, a timing and a
 * variant), and BossActionPattern is a keyed array of steps with an unserialized cursor that
 * NextAction, NextVomitAction and ResetPattern move.
 */
using System;
using UnityEngine;

[Serializable]
public class BossAction 
{
	public enum TYPE
	{
		movement,
		action
	}

	[SerializeField]
	private string action;
	[SerializeField]
	private float timing;
	[SerializeField]
	private int variant;

	public string Action
	{
		get{ return action; }
	}

	public float Timing
	{
		get{ return timing; }
	}

	public int Variant
	{
		get{ return variant; }
	}
}


[Serializable]
public class BossActionPattern
{
	[SerializeField]
	private string key;
	[SerializeField]
	private BossAction[] actions;

	private int actionIndex;

	public string Key
	{
		get { return key; }
	}

	public BossAction[] Actions
	{
		get { return actions; }
	}

	public int ActionIndex
	{
		get { return actionIndex; }
	}

	public BossAction NextAction
	{
		get 
		{
			// The cursor advances before the read and wraps with Mathf.Repeat, so with 3 actions
			// index 2 becomes Repeat(3, 3) = 0. After ResetPattern the first call therefore
			// returns actions[1].
			actionIndex = (int)Mathf.Repeat (actionIndex + 1, actions.Length);
			return actions[actionIndex];
		}
	}

	public BossAction NextVomitAction
	{
		get 
		{
			// Moves the cursor to the first "Vomit" step, so the next NextAction continues from
			// the step after it.
			actionIndex = Array.FindIndex(Actions, 
			                              (BossAction a) => a.Action == "Vomit");
			return actions[actionIndex];
		}
	}

	public void ResetPattern ()
	{
		actionIndex = 0;
	}
}
