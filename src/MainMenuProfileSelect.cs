/*
 * Opens the profile editor for the host description, with one callback for both confirming and
 * quitting. A new profile clears profiles, sets the tutorial game type and changes to the Hive
 * scene; otherwise Finished is sent.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainMenuProfileSelect : State
{
    MainMenuSharedData sharedData;
    
    #region State Interface
    public override List<string> SetupTransitionKeys()
    {
        List<string> keys = new List<string>();
        keys.Add("Finished");
        return keys;
    }

    public override void Initialize() 
    {
        base.Initialize();

        sharedData = GetComponent<MainMenuSharedData>();
    }

    public override void DoEnable() 
    {
        // The ProfileSelect transition is triggered only from an Intro-tagged animator state, so
        // entering from elsewhere keeps the current animation.
        if (sharedData.InterfaceAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Intro"))
        {
            sharedData.InterfaceAnimator.SetTrigger("TransitionTo-ProfileSelect");
        }

        OpenProfileSelect();
        sharedData.CanInput = true;
    }

    void OpenProfileSelect()
    {
        PlayerDescription host = GameInfoManager.Instance.HostDescription;
        
        sharedData.ProfileEditorData.Initialize(host, sharedData.WeaponSupplier, sharedData.UtilitySupplier);

        // CloseProfileSelect serves as both the finish and the quit callback, so quitting also
        // reaches the IsNewProfile check.
        sharedData.ProfileEditorData.StartEditting(CloseProfileSelect, CloseProfileSelect, null, sharedData);
    }

    void CloseProfileSelect()
    {
        // When a new profile is created we want to load the tutorial to train the player
        if (sharedData.ProfileEditorData.IsNewProfile)
        {
            GameInfoManager.Instance.ClearProfiles(false);

            LoadTutorial();
        }
        else
        {
            parentStateMachine.ReceiveMessage("Finished");
        }
    }

    void LoadTutorial()
    {
        GameInfoManager.Instance.GameType = GAME_TYPE.Tutorial;
        
        sharedData.ProcessSceneChange("Hive");
    }
    #endregion
}
