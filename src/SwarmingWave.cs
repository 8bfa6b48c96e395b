/*
 * Swarm wave that stops any threat spike on entry and enables the first and third spawn flags. It
 * counts time only while no ambush is active. At maxTimeInWave, a roll below waitSwitchChance
 * moves to the wait wave and any other roll moves to the pressure wave. Either way, a swarm is
 * then reported to hive threat.
 */
using System.Collections.Generic;
using UnityEngine;

public class SwarmingWave : BaseWave
{
	public float waitSwitchChance = 50;

	public override List<string> SetupTransitionKeys()
	{
		var keys = new List<string>();
		keys.Add("StartWait");
		keys.Add("StartPressure");

		return keys;
	}

	public override void DoEnable()
	{
		base.DoEnable();

		if (HiveManager.Instance.HiveThreat != null)
			HiveManager.Instance.HiveThreat.StopSpike();

		sharedData.AIManager.EnableSpawningAggressiveAI(true, false, true);
		Debug.Log("Swarming State");
	}

	public override void DoAction()
	{
		base.DoAction();

		if (!HiveManager.Instance.AmbushActive)
		{
			currentWaveTime += NetTime.deltaTime32;
			if (currentWaveTime >= maxTimeInWave)
			{
				AttemptWaveChange();
			}
		}
	}

	private void AttemptWaveChange()
	{
		int waveChance = NetRandom.Range(0, 100);

		if (waveChance < waitSwitchChance)
		{
			sharedData.ChangeWave("StartWait");
		}
		else
		{
			sharedData.ChangeWave("StartPressure");
		}

		if (HiveManager.Instance.HiveThreat != null)
		{
			HiveManager.Instance.HiveThreat.AdjustHiveThreat(HiveThreat.ThreatType.swarm);
		}
	}
}
