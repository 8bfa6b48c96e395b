/*
 * Holds the player's lifetime statistics. Most counters have setters that clamp the new value
 * between 0 and the old value plus one, so a single assignment can raise a counter by at most one
 * but can lower it freely. MissionsCompleted, CampaignsCompleted and Kills are computed from the
 * stored counters. The mission win and loss setters also bump the daily or weekly challenge
 * counters, based on GameInfoManager's current game type and challenge. Reset zeroes most counters
 * but leaves mission, campaign and ambush totals alone.
 */
using UnityEngine;

// Data model for player stats
[System.Serializable]
public class ProfileStats
{
    /// <summary>
    /// Private fields marked SerializeField, which Unity's serializer stores as part of this
    /// Serializable class.
    /// </summary>
    [SerializeField]
    private int missionsWon;
    [SerializeField]
    private int missionsLost;
    [SerializeField]
    private int campaignsWon;
    [SerializeField]
    private int campaignsLost;
    [SerializeField]
    private int ambushesSurvived;
    [SerializeField]
    private int dailyWins;
    [SerializeField]
    private int dailyLosses;
    [SerializeField]
    private int weeklyWins;
    [SerializeField]
    private int weeklyLosses;

    [SerializeField]
    private int eggKills;
    [SerializeField]
    private int droneKills;
    [SerializeField]
    private int buzzerKills;
    [SerializeField]
    private int floaterKills;
    [SerializeField]
    private int healerKills;
    [SerializeField]
    private int soldierKills;
    [SerializeField]
    private int bombardierKills;
    [SerializeField]
    private int lurkerKills;
    [SerializeField]
    private int stalkerKills;
    [SerializeField]
    private int harvesterKills;
    [SerializeField]
    private int crusherKills;
    [SerializeField]
    private int scorcherKills;
    [SerializeField]
    private int caretakerKills;
    [SerializeField]
    private int queenKills;
    [SerializeField]
    private int queenCaptures;

    [SerializeField]
    private int deaths;
    [SerializeField]
    private int backpackDeaths;

    [SerializeField]
    private double timePlayed;
    [SerializeField]
    private double timeCarryingBackpack;
    [SerializeField]
    private double timeAirborne;

    [SerializeField]
    private int goo;
    [SerializeField]
    private int relics;
    [SerializeField]
    private int npcs;

    /// <summary>
    /// The sum of wins and losses.
    /// </summary>
    public int MissionsCompleted { get { return missionsWon + missionsLost; } }
    public int MissionsWon
    {
        get { return missionsWon; }
        set
        {
            // Clamps into 0..old+1. With missionsWon at 5, assigning 7 gives 6, assigning 3 gives
            // 3, and assigning -2 gives 0.
            missionsWon = Mathf.Clamp(value, 0, missionsWon + 1);

            // Update daily stats
            if (GameInfoManager.Instance.GameType == GAME_TYPE.Challenge)
            {
                if (GameInfoManager.Instance.CurrentChallenge.Duration == Challenge.DURATION.Daily)
                {
                    ++dailyWins;
                }
                else
                {
                    ++weeklyWins;
                }
            }
        }
    }
    public int MissionsLost
    {
        get { return missionsLost; }
        set
        {
            // Uses the same clamp and the same challenge bookkeeping as MissionsWon, applied to
            // losses.
            missionsLost = Mathf.Clamp(value, 0, missionsLost + 1);

            // Update daily stats
            if (GameInfoManager.Instance.GameType == GAME_TYPE.Challenge)
            {
                if (GameInfoManager.Instance.CurrentChallenge.Duration == Challenge.DURATION.Daily)
                {
                    ++dailyLosses;
                }
                else
                {
                    ++weeklyLosses;
                }
            }
        }
    }

    public int AmbushesSurvived
    {
        get { return ambushesSurvived; }
        // Uses the same one-step clamp: with ambushesSurvived at 2, assigning 10 stores 3.
        set { ambushesSurvived = Mathf.Clamp(value, 0, ambushesSurvived + 1); }
    }
    
    public int DailyWins
    {
        get { return dailyWins; }
        set { dailyWins = Mathf.Clamp(value, 0, dailyWins + 1); }
    }
    public int DailyLosses
    {
        get { return dailyLosses; }
        set { dailyLosses = Mathf.Clamp(value, 0, dailyLosses + 1); }
    }

    public int WeeklyWins
    {
        get { return weeklyWins; }
        set
        {
            weeklyWins = Mathf.Clamp(value, 0, weeklyWins + 1);
        }
    }
    public int WeeklyLosses
    {
        get { return weeklyLosses; }
        set
        {
            weeklyLosses = Mathf.Clamp(value, 0, weeklyLosses + 1);
        }
    }

    public int CampaignsCompleted { get { return campaignsWon + campaignsLost; } }
    /// <summary>
    /// Campaign counters use the same one-step clamp as the mission counters, but they do not
    /// update the daily or weekly totals.
    /// </summary>
    public int CampaignsWon { get { return campaignsWon; } set { campaignsWon = Mathf.Clamp(value, 0, campaignsWon + 1); } }
    public int CampaignsLost { get { return campaignsLost; } set { campaignsLost = Mathf.Clamp(value, 0, campaignsLost + 1); } }      

    public int Kills
    {
        // Sums the 14 per-enemy kill counters. queenCaptures is not included.
        get { return eggKills + droneKills + buzzerKills + floaterKills + healerKills + soldierKills + bombardierKills + lurkerKills + stalkerKills + harvesterKills + crusherKills + scorcherKills + caretakerKills + queenKills; }
    }

    /// <summary>
    /// Each kill counter uses the one-step clamp, so recording two kills takes two separate
    /// increments.
    /// </summary>
    public int EggKills { get { return eggKills; } set { eggKills = Mathf.Clamp(value, 0, eggKills + 1); } }
    public int DroneKills { get { return droneKills; } set { droneKills = Mathf.Clamp(value, 0, droneKills + 1); } }
    public int BuzzerKills { get { return buzzerKills; } set { buzzerKills = Mathf.Clamp(value, 0, buzzerKills + 1); } }
    public int FloaterKills { get { return floaterKills; } set { floaterKills = Mathf.Clamp(value, 0, floaterKills + 1); } }
    public int HealerKills { get { return healerKills; } set { healerKills = Mathf.Clamp(value, 0, healerKills + 1); } }
    public int SoldierKills { get { return soldierKills; } set { soldierKills = Mathf.Clamp(value, 0, soldierKills + 1); } }
    public int BombardierKills { get { return bombardierKills; } set { bombardierKills = Mathf.Clamp(value, 0, bombardierKills + 1); } }
    public int LurkerKills { get { return lurkerKills; } set { lurkerKills = Mathf.Clamp(value, 0, lurkerKills + 1); } }
    public int StalkerKills { get { return stalkerKills; } set { stalkerKills = Mathf.Clamp(value, 0, stalkerKills + 1); } }
    public int HarvesterKills { get { return harvesterKills; } set { harvesterKills = Mathf.Clamp(value, 0, harvesterKills + 1); } }
    public int CrusherKills { get { return crusherKills; } set { crusherKills = Mathf.Clamp(value, 0, crusherKills + 1); } }
    public int ScorcherKills { get { return scorcherKills; } set { scorcherKills = Mathf.Clamp(value, 0, scorcherKills + 1); } }
    public int CaretakerKills { get { return caretakerKills; } set { caretakerKills = Mathf.Clamp(value, 0, caretakerKills + 1); } }
    public int QueenKills { get { return queenKills; } set { queenKills = Mathf.Clamp(value, 0, queenKills + 1); } }

    public int QueenCaptures { get { return queenCaptures; } set { queenCaptures = Mathf.Clamp(value, 0, queenCaptures + 1); } }

    public int Deaths { get { return deaths; } set { deaths = Mathf.Clamp(value, 0, deaths + 1); } }
    public int BackpackDeaths { get { return backpackDeaths; } set { backpackDeaths = Mathf.Clamp(value, 0, backpackDeaths + 1); } }

    /// <summary>
    /// Time values are not clamped at all and accept any value, negatives included.
    /// </summary>
    public double TimePlayed { get { return timePlayed; } set { timePlayed = value; } }
    public double TimeCarryingBackpack { get { return timeCarryingBackpack; } set { timeCarryingBackpack = value; } }
    public double TimeAirborne { get { return timeAirborne; } set { timeAirborne = value; } }

    /// <summary>
    /// Unlike Relics and NPCs, Goo is not clamped, so it can change by any amount or go negative.
    /// </summary>
    public int Goo { get { return goo; } set { goo = value; } }
    public int Relics { get { return relics; } set { relics = Mathf.Clamp(value, 0, relics + 1); } }
    public int NPCs { get { return npcs; } set { npcs = Mathf.Clamp(value, 0, npcs + 1); } }

    /// <summary>
    /// Mission, campaign and ambush totals are not zeroed here, so MissionsCompleted and
    /// CampaignsCompleted survive a reset.
    /// </summary>
    public void Reset()
    {
        dailyWins = 0;
        dailyLosses = 0;
        weeklyWins = 0;
        weeklyLosses = 0;

        eggKills = 0;
        droneKills = 0;
        buzzerKills = 0;
        floaterKills = 0;
        healerKills = 0;
        soldierKills = 0;
        bombardierKills = 0;
        lurkerKills = 0;
        stalkerKills = 0;
        harvesterKills = 0;
        crusherKills = 0;
        scorcherKills = 0;
        caretakerKills = 0;
        queenKills = 0;

        queenCaptures = 0;

        deaths = 0;
        backpackDeaths = 0;

        timePlayed = 0;
        timeCarryingBackpack = 0;
        timeAirborne = 0;

        goo = 0;
        relics = 0;
        npcs = 0;

    }
}
