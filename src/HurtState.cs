using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Transient state that only routes to Died or back to the previous state.
/// </summary>
public class HurtState : State
{
	Health healthScript;

	public override List<string> SetupTransitionKeys()
	{
		List<string> transitionKeys = new List<string>();
		transitionKeys.Add("AfterHurt");
		transitionKeys.Add("Died");

		return transitionKeys;
	}

	public override void Initialize()
	{		
		base.Initialize();
		healthScript = GetComponent<Health>();	
	}

	public override void DoEnable()
	{
		// Check if player is dead
		if(healthScript.health <= 0)
		{
			// Transition into Dead state
			parentStateMachine.ReceiveMessage("Died");
		}
		else
		{
			// Fall back into previous state
			parentStateMachine.ReceiveMessage("AfterHurt");
		}
	}
}
