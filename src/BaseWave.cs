/*
 * Base wave state that keeps the wave and check timers and the shared wave data used by its
 * subclasses. In non-release builds, the minus and equals keys lower or raise hive threat by 0.5.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaseWave : State
{
	protected WavesSharedData sharedData;

	[SerializeField] protected float maxTimeInWave = 180;

	protected Fixed32 currentWaveTime = 0;
	protected Fixed32 currentCheckTime = 0;

	public override List<string> SetupTransitionKeys()
	{
		List<string> keys = new List<string>();

		return keys;
	}

	public override void Initialize()
	{
		base.Initialize();

		sharedData = GetComponent<WavesSharedData>();
	}

	public override void DoAction()
	{
		if (Singleton<GameInfoManager>.Instance.BuildType != BUILD_TYPE.Release)
		{
			if (Input.GetKeyUp(KeyCode.Minus))
			{
				HiveManager.Instance.HiveThreat.UpdateHiveThreat(-0.5f);
			}
			else if (Input.GetKeyUp(KeyCode.Equals))
			{
				HiveManager.Instance.HiveThreat.UpdateHiveThreat(0.5f);
			}
		}
	}

	public override void DoDisable()
	{
		base.DoDisable();

		// Timers are cleared only when the shared ResetWave flag is set. The flag is then
		// consumed, so a later disable keeps the timers running.
		if (sharedData.ResetWave)
		{
			currentWaveTime = 0;
			currentCheckTime = 0;
			sharedData.ResetWave = false;
		}
	}
}
