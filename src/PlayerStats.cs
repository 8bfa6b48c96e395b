/*
 * Counts one player's in-mission results and forwards each event to the player's profile stats and
 * to Steam stats. For eight regular enemy kinds it also updates the shared kill-type achievement
 * list in GlobalStats. AddStat is the single entry point and reads the profile through the
 * PlayerSharedData cached in Start, so it must not run before Start. The mission counters and
 * lost-jumper names stay on this component, where StatsManager.CombineTeamStats sums them across
 * all players.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerStats : MonoBehaviour
{
	/// <summary>
	/// These counters start at zero for each component. missionKills grows only through the
	/// aKillStat flag, and missionDeaths only on playerDeath.
	/// </summary>
	private int missionKills;
	private int missionDeaths;
	private int relicsCollected;
	private int eggKills;

	public int TotalKills
	{
		get { return this.missionKills; }
	}

	public int TotalDeaths
	{
		get { return this.missionDeaths; }
	}

	public int EggKills
	{
		get { return this.eggKills; }
	}

	/// <summary>
	/// Hidden serialized list that stays null until the first AddJumperLost, which is why
	/// StatsManager checks it for null before reading it.
	/// </summary>
	[SerializeField, HideInInspector]
	private List<string> jumpersLost;

	/// <summary>
	/// Returns the stored list itself, so changes made by the caller show up in this component.
	/// </summary>
	public List<string> JumpersLost
	{
		get { return this.jumpersLost; }
	}

	private PlayerSharedData playerSharedData;

	void Start()
	{
		this.playerSharedData = GetComponent<PlayerSharedData>();
	}

	public enum StatType
	{
		alienKill,
		crusherKill,
		scorcherKill,
		caretakerKill,
		harvesterKill,
		queenEasyKill,
		queenHardKill,
		playerDeath,
		backpackDeath,
		relicGet,
		eggKill,
		npcSaved,
		none,
		droneKill,
		buzzerKill,
		floaterKill,
		healerKill,
		soldierKill,
		bombardierKill,
		lurkerKill,
		stalkerKill,
		playerKill
	}

	/// <summary>
	/// The switch updates persistent profile and Steam counters for the given type, while
	/// missionKills and the codex unlock depend only on the two optional arguments. Example:
	/// AddStat(StatType.droneKill, true, "x") adds 1 to DroneKills, kills_Drones and kills_Total,
	/// removes "kills_Drones" from killTypes if it is still there, adds 1 to missionKills and
	/// unlocks codex entry "x".
	/// </summary>
	public void AddStat(StatType aStat, bool aKillStat = false, string aCodex = null)
	{
		// alienKill, backpackDeath and none have no case, so for those types only the two flags
		// handled after the switch have any effect.
		switch (aStat)
		{
			case StatType.crusherKill:
				this.playerSharedData.PlayerDescription.Profile.Stats.CrusherKills++;
				break;
			case StatType.scorcherKill:
				this.playerSharedData.PlayerDescription.Profile.Stats.ScorcherKills++;
				break;
			case StatType.caretakerKill:
				this.playerSharedData.PlayerDescription.Profile.Stats.CaretakerKills++;
				break;
			case StatType.harvesterKill:
				this.playerSharedData.PlayerDescription.Profile.Stats.HarvesterKills++;
				break;
			case StatType.queenEasyKill:
				this.playerSharedData.PlayerDescription.Profile.Stats.QueenKills++;
				SteamStats.Instance.IncrementStat("kills_Queens", 1);
				break;
			case StatType.queenHardKill:
				this.playerSharedData.PlayerDescription.Profile.Stats.QueenCaptures++;
				SteamStats.Instance.IncrementStat("kills_QueensCaptured", 1);
				break;
			case StatType.playerDeath:
				this.missionDeaths++;
				this.playerSharedData.PlayerDescription.Profile.Stats.Deaths++;
				SteamStats.Instance.IncrementStat("deaths_Jumpers", 1);
				break;
			case StatType.relicGet:
				this.playerSharedData.PlayerDescription.Profile.Stats.Relics++;
				break;
			// Egg kills feed the per-mission count that StatsManager sums, the profile total and
			// two Steam stats.
			case StatType.eggKill:
				this.eggKills++;
				this.playerSharedData.PlayerDescription.Profile.Stats.EggKills++;
				SteamStats.Instance.IncrementStat("kills_Eggs", 1);
				SteamStats.Instance.IncrementStat("kills_EggsPersonal", 1);
				break;
			case StatType.npcSaved:
				this.playerSharedData.PlayerDescription.Profile.Stats.NPCs++;
				break;
			case StatType.droneKill:
				this.playerSharedData.PlayerDescription.Profile.Stats.DroneKills++;
				SteamStats.Instance.IncrementStat("kills_Drones", 1);
				SteamStats.Instance.IncrementStat("kills_Total", 1);
				// The Steam stat name doubles as the key in killTypes. Once every key there is
				// removed, GlobalStats fires the all-kill-types achievement.
				// StatsManager.IncrementBossKills removes keys from the same list.
				SteamAchievements.Instance.globalStats.ListCheck(
					"kills_Drones",
					SteamAchievements.Instance.globalStats.killTypes
				);
				break;
			case StatType.buzzerKill:
				this.playerSharedData.PlayerDescription.Profile.Stats.BuzzerKills++;
				SteamStats.Instance.IncrementStat("kills_Buzzers", 1);
				SteamStats.Instance.IncrementStat("kills_Total", 1);
				SteamAchievements.Instance.globalStats.ListCheck(
					"kills_Buzzers",
					SteamAchievements.Instance.globalStats.killTypes
				);
				break;
			case StatType.floaterKill:
				this.playerSharedData.PlayerDescription.Profile.Stats.FloaterKills++;
				SteamStats.Instance.IncrementStat("kills_Floaters", 1);
				SteamStats.Instance.IncrementStat("kills_Total", 1);
				SteamAchievements.Instance.globalStats.ListCheck(
					"kills_Floaters",
					SteamAchievements.Instance.globalStats.killTypes
				);
				break;
			case StatType.healerKill:
				this.playerSharedData.PlayerDescription.Profile.Stats.HealerKills++;
				SteamStats.Instance.IncrementStat("kills_Healers", 1);
				SteamStats.Instance.IncrementStat("kills_Total", 1);
				SteamAchievements.Instance.globalStats.ListCheck(
					"kills_Healers",
					SteamAchievements.Instance.globalStats.killTypes
				);
				break;
			case StatType.soldierKill:
				this.playerSharedData.PlayerDescription.Profile.Stats.SoldierKills++;
				SteamStats.Instance.IncrementStat("kills_Soldiers", 1);
				SteamStats.Instance.IncrementStat("kills_Total", 1);
				SteamAchievements.Instance.globalStats.ListCheck(
					"kills_Soldiers",
					SteamAchievements.Instance.globalStats.killTypes
				);
				break;
			case StatType.bombardierKill:
				this.playerSharedData.PlayerDescription.Profile.Stats.BombardierKills++;
				SteamStats.Instance.IncrementStat("kills_Bombardiers", 1);
				SteamStats.Instance.IncrementStat("kills_Total", 1);
				SteamAchievements.Instance.globalStats.ListCheck(
					"kills_Bombardiers",
					SteamAchievements.Instance.globalStats.killTypes
				);
				break;
			case StatType.lurkerKill:
				this.playerSharedData.PlayerDescription.Profile.Stats.LurkerKills++;
				SteamStats.Instance.IncrementStat("kills_Lurkers", 1);
				SteamStats.Instance.IncrementStat("kills_Total", 1);
				SteamAchievements.Instance.globalStats.ListCheck(
					"kills_Lurkers",
					SteamAchievements.Instance.globalStats.killTypes
				);
				break;
			case StatType.stalkerKill:
				this.playerSharedData.PlayerDescription.Profile.Stats.StalkerKills++;
				SteamStats.Instance.IncrementStat("kills_Stalkers", 1);
				SteamStats.Instance.IncrementStat("kills_Total", 1);
				SteamAchievements.Instance.globalStats.ListCheck(
					"kills_Stalkers",
					SteamAchievements.Instance.globalStats.killTypes
				);
				break;
			// Player kills reach only Steam; no profile counter is touched.
			case StatType.playerKill:
				SteamStats.Instance.IncrementStat("kills_Players", 1);
				break;
		}

		// This check ignores aStat, so a caller can count a mission kill for any type or leave a
		// kill out.
		if (aKillStat)
		{
			this.missionKills++;
		}
		// A null or empty aCodex skips the unlock.
		if (!string.IsNullOrEmpty(aCodex))
		{
			this.playerSharedData.PlayerDescription.Profile.UnlockCodexEntry(aCodex);
		}
	}

	/// <summary>
	/// Creates the list on first use, then appends the name as given. Duplicate names are kept.
	/// </summary>
	public void AddJumperLost(string aName)
	{
		if (this.jumpersLost == null)
		{
			this.jumpersLost = new List<string>();
		}

		this.jumpersLost.Add(aName);
	}
}
