/*
 * Drives the challenge loading screen. LoadChallenge shows the loading text, cancel button and
 * fade overlay, sets the current challenge and downloads its server data. The download callback
 * parses that data into the challenge and, for a challenge whose duration casts to zero, asks
 * Steam leaderboards whether the user already has an entry. FinishProcessing then either
 * configures the hive for the challenge type and changes to the Loadout scene, or opens the
 * challenge leaderboard and returns to the parent menu once it closes. Hiding the menu stops the
 * coroutines and the download.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using Steamworks;

public class LoadChallengeMode : MonoBehaviour
{
    [SerializeField]
    Text detailsTextField;
    [SerializeField]
    GameObject cancelButton;
    [SerializeField]
    GameObject fadeOverlay;
    [SerializeField]
    Menu associatedMenu;

    MainMenuSharedData menuSharedData;

    void Awake()
    {
        menuSharedData = GetComponent<MainMenuSharedData>();

        associatedMenu.onDisplayAction += Display;
    }

    public void LoadChallenge(string aChallengeKey) 
    {
        detailsTextField.text = SmartLocalization.LanguageManager.Instance.GetTextValue("UI-Challenge_Loading");
        detailsTextField.gameObject.SetActive(true);
        cancelButton.SetActive(true);

        fadeOverlay.SetActive(true);

        // The key is expected to match a known challenge, since ServerPath is read from the result
        // on the next line.
        GameInfoManager.Instance.CurrentChallenge = GameInfoManager.Instance.FindChallenge(aChallengeKey);

        GameInfoManager.Instance.Download(GameInfoManager.Instance.CurrentChallenge.ServerPath, FinishLoadingChallengeData);
    }

    void FinishLoadingChallengeData(WWW aWebData)
    {
        if (aWebData.error == null)
        {
            // The text is split on newlines: the first line must parse as an int and the second as
            // a DateTime, or int.Parse or DateTime.Parse throws; any further lines are ignored.
            string[] challengeData = aWebData.text.Split('\n');
            GameInfoManager.Instance.CurrentChallenge.Update(int.Parse(challengeData[0]), DateTime.Parse(challengeData[1]));

            // Only a Duration that casts to 0 goes through the leaderboard check; any other value
            // lets the player continue straight away.
            if ((int)GameInfoManager.Instance.CurrentChallenge.Duration == 0)
            {
                SteamLeaderboards.Instance.CheckIfUserIsInLeaderboard(GameInfoManager.Instance.CurrentChallenge, ProcessLeaderboardStatus);
            }
            else
            {
                StartCoroutine(FinishProcessing(true));
            }
        }
        else
        {
            detailsTextField.text = SmartLocalization.LanguageManager.Instance.GetTextValue("UI-Challenge_Error");

            Debug.LogWarning(aWebData.error);
        }
    }

    void ProcessLeaderboardStatus(LeaderboardScoresDownloaded_t aLeaderboardEntries)
    {
        // One or more entries leads to the already-participated path; zero entries lets the player
        // continue.
        if (aLeaderboardEntries.m_cEntryCount > 0)
        {
            StartCoroutine(FinishProcessing(false));
        }
        else
        {
            StartCoroutine(FinishProcessing(true));
        }
    }

    IEnumerator FinishProcessing(bool aCanParticipate)
    {
        detailsTextField.text = aCanParticipate ? SmartLocalization.LanguageManager.Instance.GetTextValue("UI-Challenge_Complete") : SmartLocalization.LanguageManager.Instance.GetTextValue("UI-Challenge_AlreadyParticipated");

        // The result text stays visible for two seconds before the panel is hidden and the next
        // step runs.
        yield return NetWaitFor.Seconds(this, 2.0f);

        detailsTextField.gameObject.SetActive(false);
        cancelButton.SetActive(false);

        if (aCanParticipate)
        {
            LoadComplete();
        }
        else
        {
            fadeOverlay.SetActive(false);

            // Menu input stays disabled while the leaderboard is open, and LeaderboardsClosed
            // re-enables it before returning to the parent menu.
            menuSharedData.EnableInput(false);
            menuSharedData.OpenLeaderboards(GameInfoManager.Instance.CurrentChallenge.Key, LeaderboardsClosed);
        }
    }

    void LeaderboardsClosed()
    {
        menuSharedData.EnableInput(true);
        StopLoadingChallenege();
    }

    public void StopLoadingChallenege()
    {
        menuSharedData.LoadParentMenu();
    }

    void LoadComplete()
    {
        GameInfoManager.Instance.ClearProfiles(false);

        switch (GameInfoManager.Instance.CurrentChallenge.Type)
        {
            case Challenge.TYPE.Starter: 
                HiveManager.Instance.HiveDepth = 9;
                HiveManager.Instance.HasQueen = false;
                HiveManager.Instance.AmbushesEnabled = true;
                HiveManager.Instance.BackpackEnabled = true;
                // For Starter, the host's equipment, active equipment indices and goo are cached
                // before the profile is reset to defaults; MainMenuIntro restores cached
                // components for any profile reporting data inconsistencies.
                GameInfoManager.Instance.HostDescription.Profile.CacheComponents(PROFILE_COMPONENT.Equipment, PROFILE_COMPONENT.ActiveEquipmentIndices, PROFILE_COMPONENT.Goo);
                GameInfoManager.Instance.HostDescription.Profile.ResetToDefaults();
                break;
            case Challenge.TYPE.Speedrun:
                HiveManager.Instance.HiveDepth = 12;
                HiveManager.Instance.AmbushesEnabled = false;
                HiveManager.Instance.BackpackEnabled = true;
                HiveManager.Instance.HasQueen = false;
                break;
            case Challenge.TYPE.Hardcore:
                HiveManager.Instance.HiveDepth = 12;
                HiveManager.Instance.BackpackEnabled = false;
                HiveManager.Instance.AmbushesEnabled = true;
                HiveManager.Instance.HasQueen = true;
                break;
            case Challenge.TYPE.Endless:
                HiveManager.Instance.HiveDepth = 99;
                HiveManager.Instance.HasQueen = false;
                HiveManager.Instance.BackpackEnabled = true;
                HiveManager.Instance.AmbushesEnabled = true;
                break;
            // Dark sets no hive values, so whatever settings HiveManager already holds carry into
            // the Loadout scene.
            case Challenge.TYPE.Dark:
                break;
        }

        menuSharedData.ProcessSceneChange("Loadout");
    }

    void Display(bool aDisplay)
    {
        if (!aDisplay)
        {
            // Hiding the menu stops FinishProcessing before it changes scene or opens the
            // leaderboard, and calls StopDownload on the pending download.
            StopAllCoroutines();
            GameInfoManager.Instance.StopDownload();
        }
    }
}
