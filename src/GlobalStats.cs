/*
 * Tracks which unlockables, collectibles and kill types are still outstanding, as lists of string
 * keys, and fires a Steam achievement when one of those lists becomes empty. Callers pass a key
 * and one of these lists to ListCheck, which removes the key, saves this object through
 * SaveLoadUtilities and then has AchievementCheck test whether that list is now empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class GlobalStats : SaveData
{
	public List<string> unlockableRifles = new List<string>();
	public List<string> unlockableGrenades = new List<string>();
	public List<string> unlockableUtilities = new List<string>();

	public List<string> collectibleRelics = new List<string>();
	public List<string> collectibleNpcsAll = new List<string>();
	public List<string> collectibleNpcsDev = new List<string>();
	public List<string> killTypes = new List<string>();

	/// <summary>
	/// Only a successful removal saves. A key that is already gone, or was never present, changes
	/// nothing. Once aList is empty, every later call runs the achievement check again and requests
	/// its achievement again.
	/// </summary>
	public void ListCheck(string aKey, List<string> aList)
	{
		if (aList.Count > 0)
		{
			if (aList.Remove(aKey))
			{
				SaveLoadUtilities.WriteData(this, DATA_TYPE.stats);
				AchievementCheck(aList);
			}
		}
		else
		{
			AchievementCheck(aList);
		}
	}

	/// <summary>
	/// Lists are matched by reference, so only the instances held in these fields map to an
	/// achievement. A separate list with equal contents matches nothing.
	/// </summary>
	public void AchievementCheck(List<string> list)
	{
		if (list.Count == 0)
		{
			if (list == unlockableRifles)
			{
				SteamAchievements.Instance.TriggerAndUnlock(SteamAchievements.Achievement.ACH_UNLOCK_ALL_RIFLES);
			}
			else if (list == unlockableGrenades)
			{
				SteamAchievements.Instance.TriggerAndUnlock(SteamAchievements.Achievement.ACH_UNLOCK_ALL_GRENADES);
			}
			else if (list == unlockableUtilities)
			{
				SteamAchievements.Instance.TriggerAndUnlock(SteamAchievements.Achievement.ACH_UNLOCK_ALL_UTILITIES);
			}
			else if (list == collectibleRelics)
			{
				SteamAchievements.Instance.TriggerAndUnlock(SteamAchievements.Achievement.ACH_COLLECT_ALL_RELICS);
			}
			else if (list == collectibleNpcsAll)
			{
				SteamAchievements.Instance.TriggerAndUnlock(SteamAchievements.Achievement.ACH_RESCUE_ALL_NPCS);
			}
			else if (list == collectibleNpcsDev)
			{
				SteamAchievements.Instance.TriggerAndUnlock(SteamAchievements.Achievement.ACH_RESCUE_ALL_DEVELOPERS);
			}
			else if (list == killTypes)
			{
				SteamAchievements.Instance.TriggerAndUnlock(SteamAchievements.Achievement.ACH_KILL_ALL_TYPES);
			}
		}
	}

	public void SaveStats()
	{
		SaveLoadUtilities.WriteData(this, DATA_TYPE.stats);
	}
}
