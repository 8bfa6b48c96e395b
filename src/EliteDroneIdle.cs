/*
 * Abstract idle state that waits actionDelayThreshold seconds, then calls PerformAction every
 * frame until actionTimeThreshold more seconds pass. ResetAction then zeroes both timers and the
 * cycle repeats: with both at 1.0, the action runs from about second 1 to second 2 and starts
 * over. No transitions are declared.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class EliteDroneIdle : State {
	[SerializeField]
	float actionDelayThreshold = 1.0f;
	[SerializeField]
	float actionTimeThreshold = 1.0f;

	float currentActionDelay;
	float currentActionTime;
	protected abstract void PerformAction();

	public override List<string> SetupTransitionKeys() {
		List<string> messages = new List<string> ();
		return messages;
	}

	public override void Initialize () {
		base.Initialize ();
	}

	public override void DoEnable () {
		// Only the delay timer is cleared here; currentActionTime carries over across enables.
		currentActionDelay = 0;	
	}
		
	public override void DoAction () {
		currentActionDelay += NetTime.deltaTime;
		if (currentActionDelay > actionDelayThreshold) {
			currentActionTime += NetTime.deltaTime;
			if (currentActionTime < actionTimeThreshold) 
				PerformAction ();
			else 
				ResetAction ();						
		}
	}

	public override void DoDisable () {
	}

    protected virtual void ResetAction()
    {
        currentActionDelay = 0;
        currentActionTime = 0;
    }
}
