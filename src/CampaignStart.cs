/*
 * Opens the campaign. It first clears the detail pane, and if the introduction was already viewed,
 * it fades the UI out and sends "Finished". Otherwise it shows a cutscene background and runs the
 * easy campaign dialogue. When the dialogue ends, it fades in, hides the background, fades out and
 * sends "Finished", chaining each step through fade callbacks.
 */
using System.Collections.Generic;
using UnityEngine;

public class CampaignStart : State
{
    public GameObject cutsceneBackground;

    public override List<string> SetupTransitionKeys()
    {
        List<string> transitionMessages = new List<string>();

        transitionMessages.Add("Finished");

        return transitionMessages;
    }

    public override void Initialize()
    {
        base.Initialize();
    }

    public override void DoEnable()
    {
        base.DoEnable();

        CampaignManager.CampaignDetailsUI.UpdateDetailPane(null); //clears the detail pane if it has anything in it.

        CampaignData campaignData = Singleton<GameInfoManager>.Instance.HostDescription.Profile.oldCampaignData;

        if (campaignData.campaignIntroductionViewed)
        {
            CampaignManager.CampaignDetailsUI.fadeUI.FadeOut(ContinueToNextState);
        }
        else
        {
            cutsceneBackground.SetActive(true);
            Dialoguer.events.onEnded += CompleteDialogue;
            Singleton<GameInfoManager>.Instance.DialogueUI.EngagedPlayerDescription = Singleton<GameInfoManager>.Instance.HostDescription;
            Dialoguer.StartDialogue(DialoguerDialogues.CampaignEasy, Dialoguer.POSITION.middleBottom);
            // The flag is set when the dialogue starts, before it ends.
            campaignData.campaignIntroductionViewed = true;
        }
    }

    private void CompleteDialogue()
    {
        // Unsubscribing first keeps this handler from firing on later dialogues.
        Dialoguer.events.onEnded -= CompleteDialogue;
        CampaignManager.CampaignDetailsUI.fadeUI.FadeIn(FadeFromDialogue);
    }

    private void FadeFromDialogue()
    {
        cutsceneBackground.SetActive(false);
        CampaignManager.CampaignDetailsUI.fadeUI.FadeOut(ContinueToNextState);
    }


    private void ContinueToNextState()
    {
        parentStateMachine.ReceiveMessage("Finished");
    }

    public override void DoAction()
    {

    }
}
