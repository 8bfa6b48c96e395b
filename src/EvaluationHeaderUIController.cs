/*
 * Fills the team summary of the mission evaluation screen from the StatsManager set in Initialize:
 * the outcome line, eleven stat rows, the rank icon and a bonus row that depends on the game type.
 * StartTotallingScore then counts the score row up from the 0 that UpdateDisplay writes to the
 * mission score over a given time, so UpdateDisplay must run first. Score values arrive as text
 * and are parsed as integers to choose their sign format.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using SmartLocalization;

public class EvaluationHeaderUIController : EvaluationIndividualBaseUI
{
    [Serializable]
    public class StatRow
    {
        [SerializeField]
        private Text headerField;
        [SerializeField]
        private Text amountField;
        [SerializeField]
        private Text scoreField;

        public Text HeaderField { get { return headerField; } }
        public Text AmountField { get { return amountField; } }
        public Text ScoreField { get { return scoreField; } }
    }

    [SerializeField]
    private Text completionTextField;
    [SerializeField]
    private Image rankField;
    [SerializeField]
    private Sprite[] rankIcons;
    [SerializeField]
    private StatRow[] stats;

    private int totalScore;

    public override void UpdateDisplay()
    {
        TimeSpan time = TimeSpan.FromSeconds(HiveManager.Instance.HiveMissionTime);

        completionTextField.text = statsManager.won ? "Mission Complete" : "Mission Failed";
        completionTextField.text = statsManager.won ? LanguageManager.Instance.GetTextValue("UI-Score_Complete") : LanguageManager.Instance.GetTextValue("UI-Score_Failure");

        // Rows are taken by fixed index 0 to 10, so the stats array needs at least eleven entries
        // in this order.
        StatRow gooRow = stats[0];
        gooRow.HeaderField.text = LanguageManager.Instance.GetTextValue("UI-Score-Goo_Header");
        gooRow.AmountField.text = statsManager.Goo;
        // A negative score such as -150 becomes "- 150" and a positive one such as 150 becomes "+
        // 150"; zero also gets +, and text that is not an integer makes int.Parse throw.
        gooRow.ScoreField.text = (int.Parse(statsManager.GooScore) < 0) ? statsManager.GooScore.Replace("-", "- ") : string.Format("+ {0}", statsManager.GooScore);

        StatRow killsRow = stats[1];
        killsRow.HeaderField.text = LanguageManager.Instance.GetTextValue("UI-Score-Alien_Header");
        killsRow.AmountField.text = statsManager.Kills;
        killsRow.ScoreField.text = (int.Parse(statsManager.KillsScore) < 0) ? statsManager.KillsScore.Replace("-", "- ") : string.Format("+ {0}", statsManager.KillsScore);

        StatRow majorsKilledRow = stats[2];
        majorsKilledRow.HeaderField.text = LanguageManager.Instance.GetTextValue("UI-Score-Major_Header");
        majorsKilledRow.AmountField.text = statsManager.MajorsKilled;
        majorsKilledRow.ScoreField.text = (int.Parse(statsManager.MajorsKilledScore) < 0) ? statsManager.MajorsKilledScore.Replace("-", "- ") : string.Format("+ {0}", statsManager.MajorsKilledScore);

        StatRow ambushesSurvivedRow = stats[3];
        ambushesSurvivedRow.HeaderField.text = LanguageManager.Instance.GetTextValue("UI-Score-Ambush_Header");
        ambushesSurvivedRow.AmountField.text = statsManager.AmbushesSurvived;
        ambushesSurvivedRow.ScoreField.text = (int.Parse(statsManager.AmbushesSurvivedScore) < 0) ? statsManager.AmbushesSurvivedScore.Replace("-", "- ") : string.Format("+ {0}", statsManager.AmbushesSurvivedScore);

        StatRow backpackDeathsRow = stats[4];
        backpackDeathsRow.HeaderField.text = LanguageManager.Instance.GetTextValue("UI-Score-Backpack_Header");
        backpackDeathsRow.AmountField.text = statsManager.BackpackDeaths;
        backpackDeathsRow.ScoreField.text = (int.Parse(statsManager.BackpackDeathsScore) < 0) ? statsManager.BackpackDeathsScore.Replace("-", "- ") : string.Format("+ {0}", statsManager.BackpackDeathsScore);

        StatRow deathsRow = stats[5];
        deathsRow.HeaderField.text = LanguageManager.Instance.GetTextValue("UI-Score-Jumper_Header");
        deathsRow.AmountField.text = statsManager.Deaths;
        deathsRow.ScoreField.text = (int.Parse(statsManager.DeathsScore) < 0) ? statsManager.DeathsScore.Replace("-", "- ") : string.Format("+ {0}", statsManager.DeathsScore);

        StatRow queensKilledRow = stats[6];
        // The header switches between captured and killed wording, while the amount and score
        // still come from the queens-killed values.
        queensKilledRow.HeaderField.text = statsManager.QueenCaptured ? LanguageManager.Instance.GetTextValue("UI-Score-Queen-Captured_Header") : LanguageManager.Instance.GetTextValue("UI-Score-Queen-Killed_Header");
        queensKilledRow.AmountField.text = statsManager.QueensKilled;
        queensKilledRow.ScoreField.text = (int.Parse(statsManager.QueensKilledScore) < 0) ? statsManager.QueensKilledScore.Replace("-", "- ") : string.Format("+ {0}", statsManager.QueensKilledScore);

        StatRow timeRow = stats[7];
        timeRow.HeaderField.text = LanguageManager.Instance.GetTextValue("UI-Score-Time_Header");
        // Uses the minutes, seconds and milliseconds parts of the mission time, so 125.5 s shows
        // 02:05.500.
        timeRow.AmountField.text = string.Format("{0:D2}:{1:D2}.{2:D3}", time.Minutes, time.Seconds, time.Milliseconds);
        timeRow.ScoreField.text = (int.Parse(statsManager.TimeScore) < 0) ? statsManager.TimeScore.Replace("-", "- ") : string.Format("+ {0}", statsManager.TimeScore);
        
        StatRow scoreRow = stats[8];
        scoreRow.HeaderField.text = LanguageManager.Instance.GetTextValue("UI-Score_Score");
        // Seeded with 0 so ProcessTotallingScore can parse it and count up from there.
        scoreRow.ScoreField.text = "0";

        StatRow rankRow = stats[9];
        rankRow.HeaderField.text = LanguageManager.Instance.GetTextValue("UI-Score_Rank");

        // Picks the first icon whose asset name equals the rank's string form; with no match the
        // sprite is set to null.
        rankField.sprite = Array.Find(rankIcons, r => statsManager.Rank.ToString() == r.name);

        StatRow bonusRow = stats[10];

        switch (Singleton<GameInfoManager>.Instance.GameType)
        {
            case GAME_TYPE.Campaign:
                bonusRow.HeaderField.text = string.Format(LanguageManager.Instance.GetTextValue("UI-Score-Bonus_Goo"));
                bonusRow.AmountField.text = statsManager.BonusGoo;

                // Adds the bonus goo to the host's profile each time this runs in a campaign, so
                // every call adds it again.
                Singleton<GameInfoManager>.Instance.HostDescription.Profile.Goo += Int32.Parse(statsManager.BonusGoo);

                break;
            case GAME_TYPE.Challenge:
                bonusRow.HeaderField.text = string.Format(LanguageManager.Instance.GetTextValue("UI-Score-Bonus_Seed"));
                bonusRow.AmountField.text = Singleton<GameInfoManager>.Instance.CurrentChallenge.Seed.ToString();
                break;
            case GAME_TYPE.Tutorial:
            // Tutorial and any other game type leave the bonus row blank.
            default:
                bonusRow.HeaderField.text = string.Empty;
                bonusRow.AmountField.text = string.Empty;
                break;
        }
    }

    public void StartTotallingScore(float aTimeToTotal)
    {
        StartCoroutine(ProcessTotallingScore(aTimeToTotal));
    }

    private System.Collections.IEnumerator ProcessTotallingScore(float aTimeToTotal)
    {
        var scoreRow = stats[8];
        var currentScore = 0;
        var currentTime = 0f;
        // Each frame advances the fraction by delta time over the total time; Mathf.Lerp clamps at
        // 1, so the text reaches MissionScore at the latest once the full time has passed. For
        // example, 1000 over 2 s shows about 500 after 1 s.
        while (int.Parse(scoreRow.ScoreField.text) != statsManager.MissionScore)
        {
            currentTime += NetTime.deltaTime / aTimeToTotal;
            currentScore = (int)Mathf.Lerp(0, statsManager.MissionScore, currentTime);
            scoreRow.ScoreField.text = currentScore.ToString();
            yield return null;
        }
    }
}
