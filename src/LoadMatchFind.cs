/*
 * Runs the match-search screen. StartSearchingForMatch shows the searching text and starts
 * matchmaking through draterex, and StopSearching cancels it and returns to the parent menu.
 * Hiding the menu stops any running coroutines.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class LoadMatchFind : MonoBehaviour
{
    const string DAILY_CHALLENGE_FILE = "seeds.example/DailyChallengeSeed.txt";
    const string WEEKLY_CHALLENGE_FILE = "seeds.example/WeeklyChallengeSeed.txt";
    
    [SerializeField]
    Text detailsTextField;
    [SerializeField]
    GameObject cancelButton;
    [SerializeField]
    Menu associatedMenu;
    
    MainMenuSharedData menuSharedData;

    void Awake()
    {
        menuSharedData = GetComponent<MainMenuSharedData>();

        associatedMenu.onDisplayAction += Display;
    }

    public void StartSearchingForMatch()
    {
        detailsTextField.text = SmartLocalization.LanguageManager.Instance.GetTextValue("UI-MatchFind_Searching");

        // With Steam active, the hub is joined first if needed and then a match search starts;
        // without Steam, a direct join is made instead.
        if (draterex.steam.Steam.isActive)
        {
            if (draterex.Hub.isActive == false)
            {
                draterex.MP.joinHub();
            }
            
            FiniteSingleton<ChatController>.Instance.AddMessage("Looking for a match...", -1);
            
            draterex.Hub.findMatch();
        }
        else 
        {
            draterex.MP.join("127.0.0.1", 5394);
        }
    }

    public void StopSearching()
    {
        // Search and multiplayer state are stopped first, then any pending coroutine, and only
        // then is the parent menu loaded.
        draterex.Hub.stopSearch();
        draterex.MP.reset();

        StopAllCoroutines();

        menuSharedData.LoadParentMenu();
    }

    IEnumerator LoadSuccess()
    {
        detailsTextField.text = SmartLocalization.LanguageManager.Instance.GetTextValue("UI-MatchFind_Found");

        // Profiles are cleared and the cancel button hidden before the one-second wait, so the
        // player cannot cancel once a match is found.
        GameInfoManager.Instance.ClearProfiles(false);
        
        cancelButton.SetActive(false);

        yield return NetWaitFor.Seconds(this, 1.0f);

        draterex.Hub.joinPublic(0);
        
        menuSharedData.ProcessSceneChange("Loadout");
    }

    IEnumerator LoadFailure()
    {
        detailsTextField.text = SmartLocalization.LanguageManager.Instance.GetTextValue("UI-MatchFind_Failed");

        cancelButton.SetActive(false);

        yield return NetWaitFor.Seconds(this, 2.0f);

        StopSearching();
    }

    void Display(bool aDisplay)
    {
        if (!aDisplay)
        {
            StopAllCoroutines();
        }
    }
}
