using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Merges per-player stats at mission end and derives score, rank and bonus Goo. Initialize must
/// run before CalculateMissionResults or Rank.
/// </summary>
public class StatsManager : MonoBehaviour {
	// results and score
	[HideInInspector] public bool won;
	// statistics
	protected InitLevelSharedData sharedData;
	int allKills;	// result stat
	int allDeaths;
	int allGoo;
	int bossKills;
	int ambushesSurvived;
	int queenKillEasy;
	int queenKillHard;
	int relicsCollected;
	int npcsSaved;
	int eggKills;
	[HideInInspector] public int backpackDeath;
	int score;
	int missionRank;
	int bonusGoo;
	int timeBonus;
	List<string> jumpersLost = new List<string>();
	// result values
	int[,] rankValues;  // Score margin needed, bonus goo
	char[] rankLetters; // Score result letter

	// exposed in editor
	// stat bonus amounts
	[Header("Stat Bonus Amounts")]
	[SerializeField] float fastThreshold; // time per level, time below gives bonus
	[SerializeField] float slowThreshold; // time per level, time above gives penalty
	[SerializeField] int gooScoreValue;
	[SerializeField] int alienKillValue;
	[SerializeField] int bossKillValue;
	[SerializeField] int ambushesSurvivedValue;
	[SerializeField] int queenEasyValue;
	[SerializeField] int queenHardValue;
	[SerializeField] int playerDeathValue;
	[SerializeField] int backpackDeathValue;
	[SerializeField] int fastBonusPerSec;
	[SerializeField] int slowPenaltyPerSec;

	// rank score thresholds
	[Tooltip("Thresholds calculated in score per level intervals")]
	[Header("Rank Score Thresholds")]
	[SerializeField] int fScorePerLevel;
	[SerializeField] int eScorePerLevel;
	[SerializeField] int dScorePerLevel;
	[SerializeField] int cScorePerLevel;
	[SerializeField] int bScorePerLevel;
	[SerializeField] int aScorePerLevel;
	[SerializeField] int sScorePerLevel;
	[SerializeField] int pScorePerLevel;
	// rank goo bonuses
	[Header("Rank Goo Bonuses")]
	[Tooltip("Goo bonuses awarded per rank in Campaign Mode")]
	[SerializeField] int fBonusGooAmt;
	[SerializeField] int eBonusGooAmt;
	[SerializeField] int dBonusGooAmt;
	[SerializeField] int cBonusGooAmt;
	[SerializeField] int bBonusGooAmt;
	[SerializeField] int aBonusGooAmt;
	[SerializeField] int sBonusGooAmt;
	[SerializeField] int pBonusGooAmt;

	// getters
	public char Rank { get { return rankLetters[missionRank]; } }
	public int MissionScore { get { return score; } }
	public string Score { get { return score.ToString(); } }
	public string Kills { get { return allKills.ToString(); } }
	public string QueensKilled { get { return (queenKillEasy + queenKillHard).ToString(); } }
	public bool QueenCaptured { get { return queenKillHard != 0; } }
	public string MajorsKilled { get { return bossKills.ToString(); } }
	public string AmbushesSurvived { get { return ambushesSurvived.ToString(); } }
	public string Deaths { get { return allDeaths.ToString(); } }
	public string BackpackDeaths { get { return backpackDeath.ToString(); } }
	public string Goo { get { return allGoo.ToString(); } }
	public string KillsScore { get { return string.Concat(allKills * alienKillValue); } }
	public string DeathsScore { get { return string.Concat(allDeaths * playerDeathValue); } }
	public string GooScore { get { return string.Concat(allGoo * gooScoreValue); } }
	public string BackpackDeathsScore { get { return string.Concat(backpackDeath * backpackDeathValue); } }
	public string QueensKilledScore { get { return string.Concat(queenKillEasy * queenEasyValue + queenKillHard * queenHardValue); } }
	public string TimeScore { get { return timeBonus.ToString(); } }
	public string MajorsKilledScore { get { return string.Concat(bossKills * bossKillValue); } }
	public string AmbushesSurvivedScore { get { return (ambushesSurvived * ambushesSurvivedValue).ToString(); } }
	public string BonusGoo { get { return bonusGoo.ToString(); } }
	public List<string> JumpersLost { get { return jumpersLost; } }

	/// <summary>
	/// The threshold rows must be in ascending order, because the rank search takes the first match
	/// counting down from P.
	/// </summary>
	public void Initialize()
	{
		sharedData = GetComponent<InitLevelSharedData>();
		// Initialize rank rewards
		// rank score and bonus Goo values [0 = fScore, 1 = fBonus]
		rankValues = new int[8, 2] {
			{ fScorePerLevel, fBonusGooAmt }, // rank F
			{ eScorePerLevel, eBonusGooAmt }, // rank E
			{ dScorePerLevel, dBonusGooAmt }, // rank D
			{ cScorePerLevel, cBonusGooAmt }, // rank C
			{ bScorePerLevel, bBonusGooAmt }, // rank B
			{ aScorePerLevel, aBonusGooAmt }, // rank A
			{ sScorePerLevel, sBonusGooAmt }, // rank S
			{ pScorePerLevel, pBonusGooAmt }  // rank P
		};

		rankLetters = new[] {
			'F', // rank F
			'E', // rank E
			'D', // rank D
			'C', // rank C
			'B', // rank B
			'A', // rank A
			'S', // rank S
			'P'  // rank P
		};
	}

	// Retrieve stats data from all players
	void CombineTeamStats()
	{
		// combine individual player stats
		foreach (PlayerDescription playerDesc in GameInfoManager.Instance.AllPlayerDescriptions)
		{
			// combine same stats from each player
			PlayerStats playerStats = playerDesc.Player.GetComponent<PlayerStats>();
			GooManager gooManager = playerDesc.PlayerSharedData.GooManager;

			// Totals are added to, never reset, so a second call to CalculateMissionResults would
			// count every player again.
			allGoo += gooManager.GetTotalGoo;
			allKills += playerStats.TotalKills;
			allDeaths += playerStats.TotalDeaths;
			eggKills += playerStats.EggKills;

			// if there are any jumpers lost, add to count
			if (playerStats.JumpersLost != null && playerStats.JumpersLost.Count > 0)
			{
				jumpersLost.AddRange(playerStats.JumpersLost);
			}
		}
	}

	// Calculate what rank the player(s) should receive
	public void CalculateMissionResults()
	{
		// Team totals must be merged before the score uses them.
		CombineTeamStats();

		// calculate time bonus or penalty
		float slowTimeThreshold = slowThreshold * sharedData.HiveDepth;
		float fastTimeThreshold = fastThreshold * sharedData.HiveDepth;
		if (won) // only calculate time if mission was completed
		{
			// Example: slowThreshold 100 and depth 3 give 300 s; at 320.7 s, 20 whole seconds
			// times slowPenaltyPerSec is applied. The cast truncates before the multiply, and the
			// penalty value itself sets the sign.
			if (HiveManager.Instance.HiveMissionTime > slowTimeThreshold)
			{
				timeBonus = (int)(HiveManager.Instance.HiveMissionTime - slowTimeThreshold) * slowPenaltyPerSec;
			}
			else if (HiveManager.Instance.HiveMissionTime < fastTimeThreshold)
			{
				timeBonus = (int)(fastTimeThreshold - HiveManager.Instance.HiveMissionTime) * fastBonusPerSec;
			}
			else
			{ // mission completed in normal time
				timeBonus = 0;
			}
		}

		// calculate score (time will have no bonus if mission was a failure)
		score = (allGoo * gooScoreValue)
				+ (allKills * alienKillValue)
				+ (bossKills * bossKillValue)
				+ (ambushesSurvived * ambushesSurvivedValue)
				+ (queenKillEasy * queenEasyValue)
				+ (queenKillHard * queenHardValue)
				+ (allDeaths * playerDeathValue)
				+ (backpackDeath * backpackDeathValue)
				+ timeBonus;

		// Clamp score between 0 and 2,147,483,647 point limit
		score = Mathf.Clamp(score, 0, int.MaxValue);

		// morale Score is calculated by score / depth so that hives of different depths are weighed equally
		int moraleScore = score / sharedData.HiveDepth;
		// determine which rank player(s) receive
		for (int i = rankValues.GetUpperBound(0); i >= 0; i--)
		{
			if (moraleScore >= rankValues[i, 0])
			{ // can get this rank
				missionRank = i;
				break; // found highest rank, stop iterating
			}
		}

		// rank adjustments
		// Have rank cap at C for failed missions
		if (won)
		{
			// P needs a win with zero deaths; otherwise it drops to S.
			if (missionRank == rankValues.GetUpperBound(0) && allDeaths > 0)
				missionRank = rankValues.GetUpperBound(0) - 1;
			if (missionRank == 0)
				missionRank = 1; // Rank E is lowest on wins
		}
		else if (missionRank > rankValues.GetUpperBound(0) - 4)
			missionRank = rankValues.GetUpperBound(0) - 4;

		SteamStats.Instance.IncrementStat(
			SteamStats.GetStatName(SteamStats.STAT_TYPE.rank, rankLetters[missionRank] + "", false, 0),
			1
		);

		// Award the perfect hard hive achievement on HARD (or NIGHTMARE) when no jumper was lost
		if (won && this.jumpersLost.Count == 0 && HiveManager.Instance.Difficulty != DIFFICULTY.easy && HiveManager.Instance.Difficulty != DIFFICULTY.medium)
		{
            SteamAchievements.Instance.TriggerAndUnlock(SteamAchievements.Achievement.ACH_COMPLETE_HARD_HIVE_PERFECT);
        }

		// get bonus Goo from missionRank
		bonusGoo = rankValues[missionRank, 1];
	}

	/// <summary>
	/// aQueen adds to hard (captured) queen kills; any other value adds to boss kills. The stat
	/// name is also removed from killTypes.
	/// </summary>
	public void IncrementBossKills(string aStatName, bool aQueen)
	{
		SteamStats.Instance.IncrementStat(aStatName, 1);
		SteamAchievements.Instance.globalStats.ListCheck(
			aStatName,
			SteamAchievements.Instance.globalStats.killTypes
		);

		if (aQueen)
		{
			this.queenKillHard++;
		}
		else
		{
			this.bossKills++;
		}
	}

	public void IncrementQueenKilled()
	{
		queenKillEasy++;
	}

	public void IncrementAmbushesSurvived()
	{
		ambushesSurvived++;
	}

	public void IncrementNPCsSaved()
	{
		npcsSaved++;
	}

	public void IncrementRelicsCollected()
	{
		relicsCollected++;
	}
}
