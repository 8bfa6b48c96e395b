using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One player's saved profile: look, banked goo, stats, options, owned equipment with the active
/// weapon, bomb and utility, campaign progress and unlocked codex entries. Components set aside by
/// CacheComponents are saved with the profile until RestoreCachedComponents puts them back.
/// </summary>
[Serializable]
public class ProfileData
{
	public string name;
	public string skin;
	public string color;
	public string icon;

	public HiveJump.Campaign.CampaignData campaignData;
	public CampaignData oldCampaignData;
	public CampaignResults campaignResults = new CampaignResults();

	[SerializeField] PROFILE_TYPE type = PROFILE_TYPE.permanent;
	[SerializeField] int guestNumber;
	[SerializeField] int goo;
	[SerializeField] ProfileStats stats = new ProfileStats();
	[SerializeField] ProfileOptions options = new ProfileOptions();
	[SerializeField] List<ProfileEquipmentData> equipment = new List<ProfileEquipmentData>();
	/// <summary>
	/// Index into equipment of the active item, per EQUIPMENT_TYPE (weapon, bomb, utility).
	/// </summary>
	[SerializeField] int[] activeEquipmentIndices = { -1, -1, -1 };
	[SerializeField] List<string> codexEntries = new List<string>();

	[SerializeField] List<PROFILE_COMPONENT> cachedComponents = new List<PROFILE_COMPONENT>();
	[SerializeField] List<ProfileEquipmentData> cachedEquipment = new List<ProfileEquipmentData>();
	[SerializeField] int[] cachedActiveEquipmentIndices = { -1, -1, -1 };
	[SerializeField] int cachedGoo;

	public ProfileData()
	{
	}

	public ProfileData(string aName)
	{
		name = aName;
	}

	public PROFILE_TYPE Type { get { return type; } set { type = value; } }
	public int GuestNumber { get { return guestNumber; } set { guestNumber = value; } }
	public int Goo { get { return goo; } set { goo = value; } }
	public ProfileStats Stats { get { return stats; } }
	public ProfileOptions Options { get { return options; } }

	/// <summary>
	/// Sum of the ranks of the three active items.
	/// </summary>
	public int EquipmentRank
	{
		get
		{
			int rank = 0;
			for (int i = 0; i < activeEquipmentIndices.Length; i++)
			{
				ProfileEquipmentData data = GetActiveEquipmentData(i);
				if (data != null)
					rank += data.Rank;
			}
			return rank;
		}
	}

	/// <summary>
	/// True while cached components wait to be restored, e.g. after quitting a Starter challenge.
	/// </summary>
	public bool HasDataInconsistencies
	{
		get { return cachedComponents.Count > 0; }
	}

	public ProfileEquipmentData FindEquipment(string aEquipmentName)
	{
		return equipment.Find(e => e.EquipmentName == aEquipmentName);
	}

	public ProfileEquipmentData GetActiveEquipmentData(EQUIPMENT_TYPE aEquipmentType)
	{
		return GetActiveEquipmentData((int)aEquipmentType);
	}

	/// <summary>
	/// aSlot is an EQUIPMENT_TYPE value. Without a valid active index, the first unlocked item of
	/// that type is returned (null if the profile owns none).
	/// </summary>
	public ProfileEquipmentData GetActiveEquipmentData(int aSlot)
	{
		int index = activeEquipmentIndices[aSlot];
		if (index >= 0 && index < equipment.Count && (int)equipment[index].EquipmentType == aSlot)
			return equipment[index];

		return equipment.Find(e => (int)e.EquipmentType == aSlot && e.Unlocked);
	}

	/// <summary>
	/// Records a purchase: the first level not yet marked purchased in aEquipmentData is the one
	/// being bought, so the profile takes that level and its rank.
	/// </summary>
	public void UpdateEquipmentData(EquipmentData aEquipmentData)
	{
		int index = FindOrAddEquipment(aEquipmentData);
		ProfileEquipmentData data = equipment[index];
		data.Copy(aEquipmentData);

		EquipmentLevelData bought = Array.Find(aEquipmentData.equipmentLevelData, l => !l.purchased);
		if (bought != null && bought.level > data.Level)
			equipment[index] = new ProfileEquipmentData(data.EquipmentName, data.DisplayName, data.EquipmentType, bought.level, bought.rank, data.UsesCount, data.DefaultUnlock);
	}

	public void UpdateActiveEquipmentData(EquipmentData aEquipmentData)
	{
		activeEquipmentIndices[(int)aEquipmentData.equipmentType] = FindOrAddEquipment(aEquipmentData);
	}

	/// <summary>
	/// Counts one more use (or one less) of each active item.
	/// </summary>
	public void UpdateEquipmentUsages(bool aIncrement)
	{
		for (int i = 0; i < activeEquipmentIndices.Length; i++)
		{
			ProfileEquipmentData data = GetActiveEquipmentData(i);
			if (data != null)
				data.UsesCount += aIncrement ? 1 : -1;
		}
	}

	public void UnlockCodexEntry(string aKey)
	{
		if (!string.IsNullOrEmpty(aKey) && !codexEntries.Contains(aKey))
			codexEntries.Add(aKey);
	}

	/// <summary>
	/// Adds an entry for equipment the profile does not know yet, as the catalogue marks it.
	/// </summary>
	public int FindOrAddEquipment(EquipmentData aEquipmentData)
	{
		int index = equipment.FindIndex(e => e.EquipmentName == aEquipmentData.equipmentName);
		if (index < 0)
		{
			equipment.Add(DefaultEquipment(new ProfileEquipmentData(aEquipmentData), aEquipmentData));
			index = equipment.Count - 1;
		}
		return index;
	}

	/// <summary>
	/// Default-unlocked equipment starts at level 1 (with that level's rank when the catalogue
	/// entry is given).
	/// </summary>
	private static ProfileEquipmentData DefaultEquipment(ProfileEquipmentData aData, EquipmentData aCatalogue = null)
	{
		if (!aData.DefaultUnlock || aData.Level > 0)
			return aData;

		EquipmentLevelData first = (aCatalogue != null) ? aCatalogue.GetLevelData(1) : null;
		return new ProfileEquipmentData(aData.EquipmentName, aData.DisplayName, aData.EquipmentType, 1, (first != null) ? first.rank : 0, aData.UsesCount, true);
	}

	/// <summary>
	/// Back to the starting equipment: default items at level 1, everything else locked, and the
	/// first default item of each type active.
	/// </summary>
	public void ResetEquipment()
	{
		for (int i = 0; i < equipment.Count; i++)
		{
			ProfileEquipmentData data = equipment[i];
			equipment[i] = DefaultEquipment(new ProfileEquipmentData(data.EquipmentName, data.DisplayName, data.EquipmentType, 0, 0, data.UsesCount, data.DefaultUnlock));
		}

		for (int i = 0; i < activeEquipmentIndices.Length; i++)
			activeEquipmentIndices[i] = equipment.FindIndex(e => (int)e.EquipmentType == i && e.DefaultUnlock);
	}

	public void ResetToDefaults()
	{
		ResetEquipment();
		goo = 0;
	}

	/// <summary>
	/// Keeps copies of the components; a component already cached keeps its first copy.
	/// </summary>
	public void CacheComponents(params PROFILE_COMPONENT[] aComponents)
	{
		foreach (PROFILE_COMPONENT component in aComponents)
		{
			if (cachedComponents.Contains(component))
				continue;

			switch (component)
			{
			case PROFILE_COMPONENT.Equipment:
				cachedEquipment = equipment.ConvertAll(e => e.Clone());
				break;
			case PROFILE_COMPONENT.ActiveEquipmentIndices:
				cachedActiveEquipmentIndices = (int[])activeEquipmentIndices.Clone();
				break;
			case PROFILE_COMPONENT.Goo:
				cachedGoo = goo;
				break;
			}
			cachedComponents.Add(component);
		}
	}

	public void RestoreCachedComponents()
	{
		foreach (PROFILE_COMPONENT component in cachedComponents)
		{
			switch (component)
			{
			case PROFILE_COMPONENT.Equipment:
				equipment = cachedEquipment.ConvertAll(e => e.Clone());
				break;
			case PROFILE_COMPONENT.ActiveEquipmentIndices:
				activeEquipmentIndices = (int[])cachedActiveEquipmentIndices.Clone();
				break;
			case PROFILE_COMPONENT.Goo:
				goo = cachedGoo;
				break;
			}
		}
		cachedComponents.Clear();
	}
}
