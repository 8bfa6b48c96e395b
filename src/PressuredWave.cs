/*
 * Pressure wave that enables the first two aggressive-AI spawn flags. While it is under
 * maxTimeInWave, it tries every switchWaveAttemptRate seconds to move to the swarm or wait wave.
 * Between attempts it spawns rush groups when hive threat reports ShouldRush. Past the time limit
 * it forces the wait wave.
 */
using System.Collections.Generic;
using UnityEngine;

public class PressuredWave : BaseWave
{
	[SerializeField] private float waitSwitchChance;
	[SerializeField] private float chanceThreatMultiplier;

	[SerializeField] private float switchWaveAttemptRate = 30.0f;
	
	public override List<string> SetupTransitionKeys()
	{
		List<string> keys = new List<string>();
		keys.Add("StartWait");
		keys.Add("StartSwarm");

		return keys;
	}

	public override void DoEnable()
	{
		base.DoEnable();

		sharedData.AIManager.EnableSpawningAggressiveAI(true, true, false);
		Debug.Log("PressuredWave");
	}


	public override void DoAction()
	{
		base.DoAction();

		if (currentWaveTime <= maxTimeInWave)
		{
			if (currentCheckTime > switchWaveAttemptRate)
			{
				AttemptWaveChange();
				currentCheckTime = 0;
			}
			else if (HiveManager.Instance.HiveThreat != null && HiveManager.Instance.HiveThreat.ShouldRush())
			{
				sharedData.AIManager.SpawnRushGroup();
			}

			currentCheckTime += NetTime.deltaTime32;
		}
		else
		{
			AttemptWaveChange(true);
			currentCheckTime = 0;
		}

		currentWaveTime += NetTime.deltaTime32;
	}

	private void AttemptWaveChange(bool aForceChange = false)
	{
		if (aForceChange)
		{
			sharedData.ChangeWave("StartWait");
			return;
		}
		
		HiveThreat hiveThreat = HiveManager.Instance.HiveThreat;

		if (hiveThreat != null)
		{
			if (hiveThreat.CurrentHiveThreat >= hiveThreat.SwarmThreatThreshold)
			{
				sharedData.ChangeWave("StartSwarm");
			}
			else 
			{
				int value = NetRandom.Range(0, 100);
				// The wait chance grows with threat. For example, with waitSwitchChance 20, threat
				// 2 and multiplier 10, any roll below 40 switches to wait.
				if (value < waitSwitchChance + (hiveThreat.CurrentHiveThreat * chanceThreatMultiplier))
					sharedData.ChangeWave("StartWait");
			}
		}
	}
}
