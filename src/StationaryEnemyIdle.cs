/*
 * Idle state that scans a circle of SearchRadius on TargetLayers once every SearchRate seconds and
 * sends WithinRange when the hit has health above 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class StationaryEnemyIdle : State {

	StationaryEnemySharedData stationarySharedData;

    Fixed32 currentSearchRate = (Fixed32)0;

	public override List<string> SetupTransitionKeys() {
		List<string> messages = new List<string>();
		messages.Add("WithinRange");
		return messages;
	}
	
	// Use this for initialization
	public override void Initialize () {
		base.Initialize ();
		stationarySharedData = GetComponent<StationaryEnemySharedData>();
	}

	public override void DoEnable() {
		// Restarting at 0 means the first scan after entering idle waits a full SearchRate.
		currentSearchRate = (Fixed32)0;
	}
	
	public override void DoAction () {
		base.DoAction ();

		//Determine whether or not we should change our state
		currentSearchRate += NetTime.deltaTime32;
		if (currentSearchRate >= (Fixed32)stationarySharedData.SearchRate) {
			currentSearchRate = (Fixed32)0;
			Collider2D collider = NetPhysics.OverlapCircle (transform.position, stationarySharedData.SearchRadius, stationarySharedData.TargetLayers);
			if (collider != null) {
				// Target is assigned even when its health is 0 or less; only the WithinRange
				// message depends on the health check.
				stationarySharedData.Target = collider.gameObject;
				if (stationarySharedData.TargetHealth.health > 0) {
					parentStateMachine.ReceiveMessage ("WithinRange");
				}
			}
		}
	}
}
