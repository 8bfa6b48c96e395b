using System.Collections.Generic;
using System.Text;
using Steamworks;
using UnityEngine;

/// <summary>
/// Lifetime stats kept on Steam. Changes are sent on Sync; DeltaEventCreate reports what changed
/// since the previous report.
/// </summary>
public class SteamStats
{
	public enum STAT_TYPE { rank, npc, rifle, grenade, utility, color, insignia, skin, relic, depth }

	private static SteamStats instance;

	private bool initialized;
	private bool statsReceived;
	private Callback<UserStatsReceived_t> statsReceivedCallback;
	private Dictionary<string, float> delta = new Dictionary<string, float>();

	public static SteamStats Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new SteamStats();
			}
			return instance;
		}
	}

	public bool StatsReceived { get { return statsReceived; } }

	public void Initialize()
	{
		if (!initialized)
		{
			initialized = SteamManager.Initialized;
			if (initialized)
			{
				statsReceivedCallback = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
				SteamUserStats.RequestCurrentStats();
			}
		}
	}

	private void OnUserStatsReceived(UserStatsReceived_t pCallback)
	{
		if (pCallback.m_eResult == EResult.k_EResultOK)
		{
			statsReceived = true;
		}
	}

	/// <summary>
	/// A null or empty name (a stat the caller could not pick) is ignored.
	/// </summary>
	public void IncrementStat(string aStatName, int aAmount = 1)
	{
		int value;
		if (initialized && !string.IsNullOrEmpty(aStatName) && SteamUserStats.GetStat(aStatName, out value))
		{
			SteamUserStats.SetStat(aStatName, value + aAmount);
			AddDelta(aStatName, aAmount);
		}
	}

	public void IncrementStat(string aStatName, float aAmount)
	{
		float value;
		if (initialized && !string.IsNullOrEmpty(aStatName) && SteamUserStats.GetStat(aStatName, out value))
		{
			SteamUserStats.SetStat(aStatName, value + aAmount);
			AddDelta(aStatName, aAmount);
		}
	}

	public void SetStat(string aStatName, int aValue)
	{
		int value;
		if (initialized && !string.IsNullOrEmpty(aStatName) && SteamUserStats.GetStat(aStatName, out value) && value != aValue)
		{
			SteamUserStats.SetStat(aStatName, aValue);
			AddDelta(aStatName, aValue - value);
		}
	}

	public void Sync()
	{
		if (initialized)
		{
			SteamUserStats.StoreStats();
		}
	}

	/// <summary>
	/// Logs one event with every stat that changed since the last call, then starts over.
	/// </summary>
	public void DeltaEventCreate()
	{
		if (delta.Count == 0)
		{
			return;
		}
		StringBuilder text = new StringBuilder("[SteamStats] delta:");
		foreach (KeyValuePair<string, float> pair in delta)
		{
			text.Append(' ').Append(pair.Key).Append('=').Append(pair.Value);
		}
		Debug.Log(text.ToString());
		delta.Clear();
	}

	private void AddDelta(string aStatName, float aAmount)
	{
		float value;
		delta.TryGetValue(aStatName, out value);
		delta[aStatName] = value + aAmount;
	}

	/// <summary>
	/// Builds "type_key", with "unlocked_" in front for unlock stats and "_level" after when a
	/// level is given, e.g. rifle "Pulse" unlocked at level 1 is "unlocked_rifle_Pulse_1". The
	/// SteamAchievements lists (unlockableRifles, collectibleRelics, ...) hold these names.
	/// </summary>
	public static string GetStatName(STAT_TYPE aType, string aKey, bool aUnlocked = false, int aLevel = 0)
	{
		string name = aType.ToString() + "_" + aKey;
		if (aLevel > 0)
		{
			name += "_" + aLevel;
		}
		return aUnlocked ? "unlocked_" + name : name;
	}
}
