/*
 * Wave state that turns off aggressive AI spawning. Outside dialogue, every switchWaveAttemptRate
 * seconds it tries to change waves: to swarm once hive threat reaches the swarm threshold,
 * otherwise to pressure by a chance that grows with threat. On frames between attempts it may
 * spawn a rush group. Once maxTimeInWave has passed, it forces the pressure wave.
 */
using UnityEngine;
using System.Collections.Generic;

public class WaitingWave : BaseWave
{
	public float pressureSwitchChance;
	public float chanceThreatMultiplier;
	public float switchWaveAttemptRate = 5;	//in seconds

	#region Setup

	public override List<string> SetupTransitionKeys()
	{
		List<string> keys = new List<string>();
		keys.Add("StartPressure");
		keys.Add("StartSwarm");
		return keys;
	}
	
	public override void DoEnable()
	{
		base.DoEnable();
		sharedData.AIManager.EnableSpawningAggressiveAI(false, false, false);

		Debug.Log("Waiting State");
	}

	#endregion

	public override void DoAction()
	{
		base.DoAction();

		HiveManager hiveManager = HiveManager.Instance;
		// During dialogue, or without LevelSharedData, neither timer advances.
		if (hiveManager.LevelSharedData != null && !hiveManager.LevelSharedData.IsInDialogue)
		{
			if (currentWaveTime <= maxTimeInWave)
			{
				//don't check for anything if we're switching to a new wave
				if (currentCheckTime > switchWaveAttemptRate)
				{
					// On a frame with a wave attempt, the rush check is skipped.
					AttemptWaveChange();
					currentCheckTime = 0;
				}
				else if (hiveManager.HiveThreat.ShouldRush())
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
	}

	private void AttemptWaveChange(bool aForceChange = false)
	{
		if (aForceChange)
		{
			sharedData.ChangeWave("StartPressure");
		}
		else
		{
			HiveManager hiveManager = HiveManager.Instance;
			HiveThreat hiveThreat = hiveManager.HiveThreat;

			if(hiveThreat != null)
			{
				//swarm
				if (hiveThreat.CurrentHiveThreat >= hiveThreat.SwarmThreatThreshold)
				{
					sharedData.ChangeWave("StartSwarm");
				}
				else
				{
					//attempt to switch to pressure wave
					int pressureChance = NetRandom.Range(0, 100);
					// Example: pressureSwitchChance 20, threat 10 and chanceThreatMultiplier 2
					// switch to pressure on any roll below 40. If the roll fails, the state stays
					// in waiting until the next attempt.
					if (pressureChance < pressureSwitchChance + hiveThreat.CurrentHiveThreat * chanceThreatMultiplier)
					{
						sharedData.ChangeWave("StartPressure");
					}
				}
			}
		}
	}
}
