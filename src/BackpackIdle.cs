/*
 * Idle backpack state that turns off modification listening. On each action while nobody holds the
 * backpack, it lets the rigidbody translate it. It can move on to Hover or Float.
 */
using UnityEngine;
using System.Collections.Generic;

public class BackpackIdle : State
{
	private BackpackController backpackController;

	#region Setup

	public override List<string> SetupTransitionKeys()
	{
		List<string> keys = new List<string>();
		keys.Add("Hover");
		keys.Add("Float");

		return keys;
	}

	public override void Initialize()
	{
		base.Initialize();
		backpackController = GetComponent<BackpackController>();
	}

	public override void DoEnable()
	{
		base.DoEnable();
		backpackController.ModificationCheck.Listening = false;
	}

	#endregion

	public override void DoAction()
	{
		base.DoAction();

		if (backpackController.IsHeld == false)
		{
			backpackController.Rigidbody.Translate();
		}
	}
}
