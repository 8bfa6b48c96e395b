/*
 * Tracks Steam achievements alongside locally saved global stats. Awake registers the singleton
 * and loads the saved stats JSON, or builds and writes a fresh GlobalStats from the inspector
 * lists. OnEnable registers Steam callbacks, and Update then requests current stats until the
 * request is accepted. TriggerAndUnlock marks an achievement locally, calls SetAchievement and
 * raises a store flag. Once the stats callback has marked stats valid, Update uploads to Steam and
 * saves the local stats. OnUserStatsRecieved refreshes the local achievement table from Steam.
 */
using System;
using System.Collections.Generic;
using Steamworks;
using UnityEngine;

public class AchievementProperty
{
	private string m_strName;

	private int m_intValue;

	private string m_strActivation;

	private int m_intActivationValue;

	private int m_intInitialValue;

	public AchievementProperty(string name, int initialValue, string activation, int activationValue)
	{
		m_strName = name;
		m_intInitialValue = initialValue;
		m_strActivation = activation;
		m_intActivationValue = activationValue;
	}
}
public class SteamAchievements : MonoBehaviour
{
	/// <summary>
	/// Members are passed to SteamUserStats through ToString(), so renaming one changes the Steam
	/// achievement id it refers to.
	/// </summary>
	public enum Achievement : int
	{
		ACH_JUMP_FIRST_HIVE = 0,
		ACH_SURVIVE_10_AMBUSHES = 1,
		ACH_KILL_FIRST_QUEEN = 2,
		ACH_UNLOCK_ALL_RIFLES = 3,
		ACH_UNLOCK_ALL_GRENADES = 4,
		ACH_UNLOCK_ALL_UTILITIES = 5,
		ACH_COLLECT_ALL_RELICS = 6,
		ACH_RESCUE_ALL_NPCS = 7,
		ACH_COMPLETE_HARD_HIVE_ALONE = 8,
		ACH_COMPLETE_HARD_HIVE_PERFECT = 9,
		ACH_KILL_FIRST_CRUSHER = 10,
		ACH_KILL_FIRST_HARVESTER = 11,
		ACH_KILL_FIRST_CARETAKER = 12,
		ACH_KILL_FIRST_SCORCHER = 13,
		ACH_UNLOCK_ALL_SKINS = 14,
		ACH_UNLOCK_ALL_SIGNS = 15,
		ACH_KILL_4002_EGGS = 16,
		ACH_RESCUE_ALL_DEVELOPERS = 17,
		ACH_KILL_ALL_TYPES = 18,
		ACH_REPAIR_BACKPACK = 19,
		ACH_JUMP_MULTIPLAYER = 20,
		ACH_WIN_4PLAYER = 21,
		ACH_CARRY_BACKPACK_5HOURS = 22,
		ACH_IN_HIVE_10HOURS = 23,
		ACH_IN_AIR_1HOUR = 24,
		ACH_WIN_FORT_PERFECT = 25,
		ACH_WIN_CAMPAIGN_NO_FORT_LOSS = 26,
		ACH_WIN_CAMPAIGN_EASY = 27,
		ACH_WIN_CAMPAIGN_MEDIUM = 28,
		ACH_WIN_CAMPAIGN_HARD = 29,
		ACH_WIN_CAMPAIGN_IMPOSSIBLE = 30,
		ACH_KILL_TEAMATE = 31,
		ACH_HEAL_1000_HEALTH = 32,
		ACH_KILL_12_ONE_GRENADE = 33,
		ACH_WIN_BACKPACK_FULL = 34,
		ACH_UNLOCK_ALL_CARD_SIGNS = 35,
		ACH_4PLAYER_SAME_COLOR = 36,
		ACH_MULTIPLAYER_NEVER_FIRE = 37,
		ACH_KILL_QUEEN_NO_NUKE = 38,
		ACH_SAVE_DELPHI = 39
	}

	/// <summary>
	/// Local record for one achievement. m_bAchieved starts false and is overwritten from Steam;
	/// the name and description are replaced by Steam's display attributes when that read succeeds.
	/// </summary>
	private class Achievement_t
	{
		public Achievement m_eAchievementID;

		public string m_strName;

		public string m_strDescription;

		public bool m_bAchieved;

		public Achievement_t(Achievement achievementID, string name, string desc)
		{
			m_eAchievementID = achievementID;
			m_strName = name;
			m_strDescription = desc;
			m_bAchieved = false;
		}
	}

	/// <summary>
	/// Compared with each callback's game id so that callbacks for other apps are ignored.
	/// </summary>
	private CGameID m_GameID;

	/// <summary>
	/// Holds the return value of RequestCurrentStats, so a false return makes Update retry on the
	/// next frame.
	/// </summary>
	private bool m_bRequestedStats;

	/// <summary>
	/// Becomes true only after a successful stats callback; pending stores wait until then.
	/// </summary>
	private bool m_bStatsValid;

	/// <summary>
	/// Set by UnlockAchievement and cleared only when StoreStats succeeds.
	/// </summary>
	private bool m_bStoreStats;

	/// <summary>
	/// Order differs from the enum: index 0 is ACH_KILL_12_ONE_GRENADE, which
	/// IsGrenadeKillAchievementLocked reads by position. Lookups by id use Array.Find, so their
	/// results do not depend on order.
	/// </summary>
	private Achievement_t[] m_Achievements = new Achievement_t[40]
	{
		new Achievement_t(Achievement.ACH_KILL_12_ONE_GRENADE, "Horseshoes and handgrenades!", "Kill a dozen aliens with one explosive grenade."),
		new Achievement_t(Achievement.ACH_JUMP_FIRST_HIVE, "Fall from Heaven", "Jump your first hive."),
		new Achievement_t(Achievement.ACH_SURVIVE_10_AMBUSHES, "Fight like Hell", "Survive 10 alien ambushes."),
		new Achievement_t(Achievement.ACH_KILL_FIRST_QUEEN, "Regicide", "Kill your first Ordovician Queen."),
		new Achievement_t(Achievement.ACH_UNLOCK_ALL_RIFLES, "Quartermaster", "Unlock all rifle modifications in the S.T.O.R.E."),
		new Achievement_t(Achievement.ACH_UNLOCK_ALL_GRENADES, "Demolitions Expert", "Unlock all grenade modifications in the S.T.O.R.E."),
		new Achievement_t(Achievement.ACH_UNLOCK_ALL_UTILITIES, "Technophile", "Unlock all utility items in the S.T.O.R.E."),
		new Achievement_t(Achievement.ACH_COLLECT_ALL_RELICS, "Spelunker", "Collect one of every relic type in the game."),
		new Achievement_t(Achievement.ACH_RESCUE_ALL_NPCS, "Valkyrie", "Rescue every NPC in the game at least once."),
		new Achievement_t(Achievement.ACH_COMPLETE_HARD_HIVE_ALONE, "Lone Wolf", "Complete a hard hive mission while jumping alone."),
		new Achievement_t(Achievement.ACH_COMPLETE_HARD_HIVE_PERFECT, "Invictus", "Complete a hard hive mission without losing any jumpers."),
		new Achievement_t(Achievement.ACH_KILL_FIRST_CRUSHER, "Shut up Wesley!", "Kill your first Ordovician Crusher."),
		new Achievement_t(Achievement.ACH_KILL_FIRST_HARVESTER, "Eat this!", "Kill your first Ordovician Harvester."),
		new Achievement_t(Achievement.ACH_KILL_FIRST_CARETAKER, "Scrambled eggs!", "Kill your first Ordovician Caretaker."),
		new Achievement_t(Achievement.ACH_KILL_FIRST_SCORCHER, "Burn baby burn!", "Kill your first Ordovician Scorcher."),
		new Achievement_t(Achievement.ACH_UNLOCK_ALL_SKINS, "United We Stand", "Unlock all available jumper skins."),
		new Achievement_t(Achievement.ACH_UNLOCK_ALL_SIGNS, "What's your sign?", "Unlock all available jumper insignias."),
		new Achievement_t(Achievement.ACH_KILL_4002_EGGS, "2001, An Omelette Odyssey", "Kill 4,002 alien eggs."),
		new Achievement_t(Achievement.ACH_RESCUE_ALL_DEVELOPERS, "Forged in Graphite", "Meet every developer NPC in the game at least once."),
		new Achievement_t(Achievement.ACH_KILL_ALL_TYPES, "Gotta kill 'em all!", "Kill one of every type of alien in the game."),
		new Achievement_t(Achievement.ACH_REPAIR_BACKPACK, "Master of Fate", "Repair a backpack under 30% health with the Fate Cutter relic."),
		new Achievement_t(Achievement.ACH_JUMP_MULTIPLAYER, "Jump Together", "Start a hive mission in online or local co-op mode."),
		new Achievement_t(Achievement.ACH_WIN_4PLAYER, "Squad Goals", "Win an online hive mission with 3 of your Steam friends."),
		new Achievement_t(Achievement.ACH_CARRY_BACKPACK_5HOURS, "Transporter", "Carry the backpack for more than 5 hours."),
		new Achievement_t(Achievement.ACH_IN_HIVE_10HOURS, "Hive Dweller", "Spend a grand total of 10 hours in alien hives."),
		new Achievement_t(Achievement.ACH_IN_AIR_1HOUR, "You can't take the sky from me!", "Spend a grand total of 1 hour in the air."),
		new Achievement_t(Achievement.ACH_WIN_FORT_PERFECT, "Impregnable", "Win a fort battle without losing a single jumper."),
		new Achievement_t(Achievement.ACH_WIN_CAMPAIGN_NO_FORT_LOSS, "Jumper's Game", "Win any campaign without losing a single human fort."),
		new Achievement_t(Achievement.ACH_WIN_CAMPAIGN_EASY, "Turning the tide", "Win the first planetary campaign."),
		new Achievement_t(Achievement.ACH_WIN_CAMPAIGN_MEDIUM, "Reclaiming our lands", "Win the second planetary campaign."),
		new Achievement_t(Achievement.ACH_WIN_CAMPAIGN_HARD, "Knocking down their door", "Win the third planetary campaign."),
		new Achievement_t(Achievement.ACH_WIN_CAMPAIGN_IMPOSSIBLE, "Finishing the fight", "Win the fourth planetary campaign."),
		new Achievement_t(Achievement.ACH_KILL_TEAMATE, "Mistakes were made", "Kill a teammate with a grenade."),
		new Achievement_t(Achievement.ACH_HEAL_1000_HEALTH, "Trust me. I'm the doctor.", "Heal 1,000 health with grenades."),
		new Achievement_t(Achievement.ACH_WIN_BACKPACK_FULL, "Can't touch this.", "Complete a mission with the backpack at full health."),
		new Achievement_t(Achievement.ACH_UNLOCK_ALL_CARD_SIGNS, "Wildcards", "Unlock all card suit insignias. All hail the 58th Squadron."),
		new Achievement_t(Achievement.ACH_4PLAYER_SAME_COLOR, "Got the Memo", "Start a hive mission with four jumpers using the same color."),
		new Achievement_t(Achievement.ACH_MULTIPLAYER_NEVER_FIRE, "Group Project", "Win a hive mission in multiplayer where one player never fired their rifle."),
		new Achievement_t(Achievement.ACH_KILL_QUEEN_NO_NUKE, "It's afraid!", "Capture a hive queen by defeating it without using the nuke."),
		new Achievement_t(Achievement.ACH_SAVE_DELPHI, "Whispers in the stars", "Save Delphi during the final Queen encounter.")
	};

	/// <summary>
	/// These inspector lists are copied into GlobalStats only when no saved stats exist.
	/// </summary>
	[SerializeField]
	public List<string> unlockableRifles = new List<string>();

	[SerializeField]
	public List<string> unlockableGrenades = new List<string>();

	[SerializeField]
	public List<string> unlockableUtilities = new List<string>();

	[SerializeField]
	public List<string> collectibleRelics = new List<string>();

	[SerializeField]
	public List<string> collectibleNpcsAll = new List<string>();

	[SerializeField]
	public List<string> collectibleNpcsDev = new List<string>();

	[SerializeField]
	public List<string> killTypes = new List<string>();

	/// <summary>
	/// Assigned in Awake, so the most recently awakened instance is the one returned.
	/// </summary>
	private static SteamAchievements instance;

	public GlobalStats globalStats;

	protected Callback<UserStatsReceived_t> m_UserStatsRecieved;

	protected Callback<UserStatsStored_t> m_UserStatsStored;

	protected Callback<UserAchievementStored_t> m_UserAchievementStored;

	public static SteamAchievements Instance
	{
		get
		{
			return instance;
		}
	}

	/// <summary>
	/// Reads m_Achievements[0] by position, so moving that entry changes which achievement this
	/// reports.
	/// </summary>
	public bool IsGrenadeKillAchievementLocked
	{
		get
		{
			return !m_Achievements[0].m_bAchieved;
		}
	}

	/// <summary>
	/// Skips loading when globalStats is already assigned. Null or empty saved data creates new
	/// stats and writes them at once; otherwise the JSON is parsed and checked.
	/// </summary>
	private void Awake()
	{
		instance = this;
		if (globalStats == null)
		{
			string data = SaveLoadUtilities.LoadData(DATA_TYPE.stats);
			if (string.IsNullOrEmpty(data))
			{
				globalStats = new GlobalStats();
				SaveStatsData();
			}
			else
			{
				globalStats = JsonUtility.FromJson<GlobalStats>(data);
				CheckStatsData();
			}
		}
	}

	/// <summary>
	/// Copies each list into a new List, so later edits to the inspector lists do not change the
	/// saved stats.
	/// </summary>
	private void SaveStatsData()
	{
		globalStats.unlockableRifles = new List<string>(unlockableRifles);
		globalStats.unlockableGrenades = new List<string>(unlockableGrenades);
		globalStats.unlockableUtilities = new List<string>(unlockableUtilities);
		globalStats.collectibleRelics = new List<string>(collectibleRelics);
		globalStats.collectibleNpcsAll = new List<string>(collectibleNpcsAll);
		globalStats.collectibleNpcsDev = new List<string>(collectibleNpcsDev);
		globalStats.killTypes = new List<string>(killTypes);
		SaveLoadUtilities.WriteData(globalStats, DATA_TYPE.stats);
	}

	/// <summary>
	/// Passes the loaded lists, not the inspector ones, to GlobalStats.AchievementCheck.
	/// </summary>
	private void CheckStatsData()
	{
		globalStats.AchievementCheck(globalStats.unlockableRifles);
		globalStats.AchievementCheck(globalStats.unlockableGrenades);
		globalStats.AchievementCheck(globalStats.unlockableUtilities);
		globalStats.AchievementCheck(globalStats.collectibleRelics);
		globalStats.AchievementCheck(globalStats.collectibleNpcsAll);
		globalStats.AchievementCheck(globalStats.collectibleNpcsDev);
		globalStats.AchievementCheck(globalStats.killTypes);
	}

	/// <summary>
	/// When Steam is not initialized, no callbacks are registered and the flags keep their current
	/// values.
	/// </summary>
	private void OnEnable()
	{
		if (SteamManager.Initialized)
		{
			m_GameID = new CGameID(SteamUtils.GetAppID());
			m_UserStatsRecieved = Callback<UserStatsReceived_t>.Create(OnUserStatsRecieved);
			m_UserStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
			m_UserAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);
			m_bRequestedStats = false;
			m_bStatsValid = false;
		}
	}

	/// <summary>
	/// Uploads only after stats are valid. A failed StoreStats keeps the flag set, so the upload is
	/// retried every frame; on success the local stats are saved too.
	/// </summary>
	private void Update()
	{
		if (SteamManager.Initialized)
		{
			if (!m_bRequestedStats)
			{
				if (!SteamManager.Initialized)
				{
					m_bRequestedStats = true;
					return;
				}
				m_bRequestedStats = SteamUserStats.RequestCurrentStats();
			}
			if (m_bStatsValid)
			{
				if (m_bStoreStats)
				{
					if (SteamUserStats.StoreStats())
					{
						m_bStoreStats = false;
						globalStats.SaveStats();
					}
					else
					{
						m_bStoreStats = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// Array.Find returns null for an id missing from the table, which is logged. Achievements
	/// already marked achieved are skipped, so SetAchievement is not repeated.
	/// </summary>
	public void TriggerAndUnlock(Achievement aAchievement)
	{
		Achievement_t achievement = Array.Find(m_Achievements, (Achievement_t a) => a.m_eAchievementID == aAchievement);
		if (achievement != null)
		{
			if (!achievement.m_bAchieved)
			{
				UnlockAchievement(achievement);
			}
		}
		else
		{
			Debug.LogWarning("[SteamAchievement] Invalid achievement given: " + aAchievement);
		}
	}

	/// <summary>
	/// Sets the local flag and the Steam value now; the upload itself waits for the next Update
	/// that sees valid stats.
	/// </summary>
	private void UnlockAchievement(Achievement_t aAchievement)
	{
		aAchievement.m_bAchieved = true;
		SteamUserStats.SetAchievement(aAchievement.m_eAchievementID.ToString());
		m_bStoreStats = true;
	}

	/// <summary>
	/// Has no null check, so aAchiement must be present in m_Achievements.
	/// </summary>
	public bool IsUnlocked(Achievement aAchiement)
	{
		return Array.Find(m_Achievements, (Achievement_t a) => a.m_eAchievementID == aAchiement).m_bAchieved;
	}

	/// <summary>
	/// Handles only successful results for this game. Each entry's achieved flag is read from
	/// Steam; when that read fails, the local name and description are kept and a warning is
	/// logged.
	/// </summary>
	private void OnUserStatsRecieved(UserStatsReceived_t pCallback)
	{
		if (!SteamManager.Initialized)
		{
			return;
		}
		if ((ulong)m_GameID == pCallback.m_nGameID)
		{
			if (pCallback.m_eResult == EResult.k_EResultOK)
			{
				Debug.Log("Recieved stats and achievements from Steam\n");
				m_bStatsValid = true;
				foreach (Achievement_t achievement in m_Achievements)
				{
					// GetAchievement writes straight into m_bAchieved through the out argument.
					if (SteamUserStats.GetAchievement(achievement.m_eAchievementID.ToString(), out achievement.m_bAchieved))
					{
						achievement.m_strName = SteamUserStats.GetAchievementDisplayAttribute(achievement.m_eAchievementID.ToString(), "name");
						achievement.m_strDescription = SteamUserStats.GetAchievementDisplayAttribute(achievement.m_eAchievementID.ToString(), "desc");
					}
					else
					{
						Debug.LogWarning("SteamUserStats.GetAchievement failed for Achievement " + achievement.m_eAchievementID + "\nIs it registered in the Steam Partner site?");
					}
				}
			}
			else
			{
				Debug.Log("RequestStats - failed, " + pCallback.m_eResult);
			}
		}
	}

	private void OnUserStatsStored(UserStatsStored_t pCallback)
	{
		if ((ulong)m_GameID != pCallback.m_nGameID)
		{
			return;
		}
		switch (pCallback.m_eResult)
		{
		case EResult.k_EResultOK:
			Debug.Log("StoreStats - success");
			break;
		// Steam rejected some values, so a synthetic successful stats callback reloads the
		// achievement state from Steam.
		case EResult.k_EResultInvalidParam:
		{
			Debug.Log("StoreStats - some failed to validate");
			UserStatsReceived_t pParam = default(UserStatsReceived_t);
			pParam.m_eResult = EResult.k_EResultOK;
			pParam.m_nGameID = (ulong)m_GameID;
			OnUserStatsRecieved(pParam);
			break;
		}
		default:
			Debug.Log("StoreStats - failed, " + pCallback.m_eResult);
			break;
		}
	}

	/// <summary>
	/// Only logs: a max progress of 0 means a full unlock, any other value is a progress report.
	/// </summary>
	private void OnAchievementStored(UserAchievementStored_t pCallback)
	{
		if ((ulong)m_GameID == pCallback.m_nGameID)
		{
			if (pCallback.m_nMaxProgress == 0)
			{
				Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' unlocked!");
			}
			else
			{
				Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' progress callback, (" + pCallback.m_nCurProgress + "," + pCallback.m_nMaxProgress + ")");
			}
		}
	}
}
