/*
 * Holds one player's saved state for a piece of equipment: its names and type plus the level, rank
 * and use count it has reached. Level and rank come from the purchased entries of an
 * EquipmentData, either when the object is constructed or later through Copy.
 */
using UnityEngine;
using System;

[Serializable]
public class ProfileEquipmentData
{
	[SerializeField] string equipmentName;
	[SerializeField] string displayName;
	[SerializeField] EQUIPMENT_TYPE equipmentType;
	[SerializeField] int level = 0;
	[SerializeField] int rank = 0;
	[SerializeField] int usesCount = 0;
	[SerializeField] bool defaultUnlock = false;

	public ProfileEquipmentData(string aEquipmentName, string aDisplayName, EQUIPMENT_TYPE aEquipmentType, int aLevel, int aRank, int aUsesCount, bool aDefaultUnlock)
	{
		equipmentName = aEquipmentName;
		displayName = aDisplayName;
		equipmentType = aEquipmentType;
		level = aLevel;
		rank = aRank;
		usesCount = aUsesCount;
		defaultUnlock = aDefaultUnlock;
	}

	/// <summary>
	/// Takes level and rank from the last purchased entry in list order. If no entry is purchased,
	/// both stay 0, so Unlocked is false.
	/// </summary>
	public ProfileEquipmentData( EquipmentData aData )
	{
		equipmentName = aData.equipmentName;
		displayName = aData.displayName;
		equipmentType = aData.equipmentType;
		defaultUnlock = aData.DefaultUnlock;

		foreach( EquipmentLevelData equipmentLevelData in aData.equipmentLevelData )
		{
			if( equipmentLevelData.purchased )
			{
				level = equipmentLevelData.level;
				rank = equipmentLevelData.rank;
			}
		}
	}

	/// <summary>
	/// The equipment name.
	/// </summary>
	public string EquipmentName { get { return equipmentName; } }
	/// <summary>
	/// The display name.
	/// </summary>
	public string DisplayName { get { return displayName; } }
	public EQUIPMENT_TYPE EquipmentType { get { return equipmentType; } }
	
	/// <summary>
	/// What level this particular player has this equipment set at.
	/// </summary>
	public int Level { 
		get { 
			return level; 
		}
		set {
			level = value;
		}
	}

	public int Rank { get { return rank; } }

	/// <summary>
	/// The setter lets the count rise by at most one per assignment and never go below 0: with
	/// usesCount 3, setting 10 stores 4 and setting -2 stores 0.
	/// </summary>
	public int UsesCount { get { return usesCount; } set { usesCount = Mathf.Clamp(value, 0, usesCount + 1); } }

	/// <summary>
	/// Whether the equipment has been unlocked by the player.
	/// </summary>
	public bool Unlocked {
		// Depends on level alone; DefaultUnlock is not consulted here.
		get { return level > 0; }
	}

	public bool DefaultUnlock {
		get { return defaultUnlock; }
	}

	/// <summary>
	/// Merges rather than resets: level only stays or rises, an entry at the equal level supplies
	/// its rank, and usesCount is left as it was.
	/// </summary>
	public void Copy( EquipmentData aData )
	{
		foreach( EquipmentLevelData equipmentLevelData in aData.equipmentLevelData )
		{
			if( equipmentLevelData.purchased && equipmentLevelData.level >= level )
			{
				level = equipmentLevelData.level;
				rank = equipmentLevelData.rank;
			}
		}

		displayName = aData.displayName;
		equipmentName = aData.equipmentName;
		equipmentType = aData.equipmentType;
		defaultUnlock = aData.DefaultUnlock;
	}

	/// <summary>
	/// Copies every field, including usesCount, into a new instance.
	/// </summary>
	public ProfileEquipmentData Clone()
	{
		return new ProfileEquipmentData( equipmentName, displayName, equipmentType, level, rank, usesCount, defaultUnlock );
	}
}
