using System;
using UnityEngine;

[Serializable]
public class LockEquipmentData
{
	[SerializeField]
	bool locked;
	
	[SerializeField]
	[Header("DLC/App Requirements")]
	[Tooltip("Required if this is unlocked via DLC")]
	uint appId;
	
	[SerializeField]
	[Header("In-Game Requirements")]
	uint missionsCompleted;
	[SerializeField]
	uint missionsWon;

	public bool Locked
	{
		get{ return locked; }
	}

	public uint AppID
	{
		get{ return appId; }
	}
	
	public uint MatchesCompleted
	{
		get{ return missionsCompleted; }
	}
	
	public uint MatchesWon
	{
		get{ return missionsWon; }
	}

	/// <summary>
	/// Step through the set criteria to determine if the set number of matches have been won.
	/// </summary>
	/// <returns><c>true</c>, if met, <c>false</c> otherwise.</returns>
	public bool AreRequirementsMet( ProfileStats aStats )
	{
		// An app requirement takes priority: when appId is set, the mission counts are never
		// checked.
		if( appId > 0 )
		{
			return Singleton<SteamGameManager>.Instance.IsInstalled( appId );
		}

		else if( aStats != null )
		{
			if( aStats.MissionsCompleted < missionsCompleted )
			{
				return false;
			}
			
			if( aStats.MissionsWon < missionsWon )
			{
				return false;
			}
		}

		return true;
	}
}
