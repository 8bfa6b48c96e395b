/*
 * Wave state that passes false for all three aggressive-AI spawning flags and declares no
 * transition keys.
 */
using System.Collections.Generic;
using UnityEngine;

public class PausedWave : BaseWave
{
	public override List<string> SetupTransitionKeys()
	{
		List<string> keys = new List<string>();

		return keys;
	}

	public override void DoEnable()
	{
		base.DoEnable();

		sharedData.AIManager.EnableSpawningAggressiveAI(false, false, false);
		Debug.Log("PausedWave");
	}
}
