/*
 * Opens a campaign as a state. It first repairs the foothold flag and a missing results object. It
 * then either plays an intro dialogue or moves straight to the next state. The intro plays when a
 * debug dialogue index is set on the host's results, or the first time a level is entered; a first
 * viewing marks the level as seen and unlocks that level's codex entries. When the dialogue ends,
 * the screen fades in, the cutscene background is hidden and the screen fades out.
 * ContinueToNextState then switches the host to the menu controller map, shows the virtual cursor
 * for devices without a mouse and sends Finished.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Rewired;

namespace HiveJump.Campaign.States
{
    public class CampaignStart : State
    {
		public GameObject cutsceneBackground;
		public FadeUI fadeUI;
		public GameObject cursor;

		public CampaignStart()
		{

		}

		public override List<String> SetupTransitionKeys()
		{
			List<String> s = new List<String>();

			s.Add("Finished");

			return s;
		}

		public override void Initialize()
		{
			base.Initialize();
		}

		public override void DoEnable()
		{
			base.DoEnable();

			CampaignInfo campaign = CampaignInfo.Instance;

			//We need to double check here whether or not the campaign is considered to have a foothold but doesn't have
			//any humans.  Occasionally this crops up when the queen is stolen and we don't have the foothold flag cleared
			//properly.
			if (campaign.footholdRequired)
			{
				// Any human-owned node means a foothold already exists, so the flag is cleared; if
				// there is none, the flag stays set.
				foreach (KeyValuePair<int, CampaignNode> kvp in campaign.campaignNodes)
				{
					if (kvp.Value.nodeData.faction == Faction.Human)
					{
						campaign.footholdRequired = false;
						break;
					}
				}
			}

			//A profile carried over from before 2.0 may have no CampaignResults object yet, so create it.
			if (GameInfoManager.Instance.HostDescription != null && GameInfoManager.Instance.HostDescription.Profile.campaignResults == null)
			{
				GameInfoManager.Instance.HostDescription.Profile.campaignResults = new CampaignResults();
			}

			//If we are performing debug dialogue then always play.
			if (GameInfoManager.Instance.HostDescription != null && GameInfoManager.Instance.HostDescription.Profile.campaignResults.debugDialogue != 0)
			{
				AudioController.PlayTrack(AudioController.MusicTrackList.Story);

				// debugDialogue is 1-based: 1 plays CampaignEasy and 6 plays CampaignEndGood. It
				// is reset to 0 afterwards, so the debug dialogue plays once.
				DialoguerDialogues[] dialogueSequences = { DialoguerDialogues.CampaignEasy, DialoguerDialogues.CampaignMedium, DialoguerDialogues.CampaignHard,
					DialoguerDialogues.CampaignImpossible, DialoguerDialogues.CampaignEndOk, DialoguerDialogues.CampaignEndGood };

				cutsceneBackground.SetActive(true);
				Dialoguer.events.onEnded += CompleteDialogue;
				GameInfoManager.Instance.DialogueUI.EngagedPlayerDescription = GameInfoManager.Instance.HostDescription;
				Dialoguer.StartDialogue(dialogueSequences[GameInfoManager.Instance.HostDescription.Profile.campaignResults.debugDialogue - 1], Dialoguer.POSITION.middleBottom);

				GameInfoManager.Instance.HostDescription.Profile.campaignResults.debugDialogue = 0;
			}
			else
			{
				//If the campaign dialogue has already been viewed for the selected campaign then we don't really *need* to bother with this.
				if (GameInfoManager.Instance.HostDescription == null
					|| GameInfoManager.Instance.HostDescription.Profile.campaignResults.campaignDialogueViewed[CampaignInfo.Instance.campaignLevel - 1])
				{
					ContinueToNextState();
					AudioController.PlayTrack(AudioController.MusicTrackList.Campaign);
				}
				else
				{
					// The level is marked as viewed before its dialogue starts, not when it ends.
					GameInfoManager.Instance.HostDescription.Profile.campaignResults.campaignDialogueViewed[CampaignInfo.Instance.campaignLevel - 1] = true;
					AudioController.PlayTrack(AudioController.MusicTrackList.Story);

					DialoguerDialogues[] dialogueSequences = { DialoguerDialogues.CampaignEasy, DialoguerDialogues.CampaignMedium, DialoguerDialogues.CampaignHard,
						DialoguerDialogues.CampaignImpossible, DialoguerDialogues.CampaignEndOk, DialoguerDialogues.CampaignEndGood };

					cutsceneBackground.SetActive(true);
					Dialoguer.events.onEnded += CompleteDialogue;
					GameInfoManager.Instance.DialogueUI.EngagedPlayerDescription = GameInfoManager.Instance.HostDescription;
					// Levels 1 to 4 select the four difficulty intros; the two ending entries sit
					// at indices 4 and 5.
					Dialoguer.StartDialogue(dialogueSequences[CampaignInfo.Instance.campaignLevel - 1], Dialoguer.POSITION.middleBottom);

					// Codex entries unlock for the level just started; levels 3 and 4 unlock none.
					switch (CampaignInfo.Instance.campaignLevel)
					{
						case 1:
							GameInfoManager.Instance.HostDescription.Profile.UnlockCodexEntry("Col. Keller");
							GameInfoManager.Instance.HostDescription.Profile.UnlockCodexEntry("Cpt. Hirose");
							GameInfoManager.Instance.HostDescription.Profile.UnlockCodexEntry("Dr. Tyson");
							GameInfoManager.Instance.HostDescription.Profile.UnlockCodexEntry("Maj. Battery");
							GameInfoManager.Instance.HostDescription.Profile.UnlockCodexEntry("QUALIA");
							break;

						case 2:
							GameInfoManager.Instance.HostDescription.Profile.UnlockCodexEntry("Delphi");
							break;

						case 3:
							//No codex entries for levels 3.
							break;

						case 4:
							//No codex entries for level 4.
							break;

						default:
							Debug.LogWarning("No such campaign level exists.");
							break;
					}
				}
			}
		}

		void CompleteDialogue()
		{
			Dialoguer.events.onEnded -= CompleteDialogue;

			// The end of the dialogue chains two fades. The cutscene background is hidden only in
			// FadeIn's callback, and FadeOut then leads into ContinueToNextState.
			fadeUI.FadeIn(FadeFromDialogue);
		}

		void FadeFromDialogue()
		{
			cutsceneBackground.SetActive(false);
			fadeUI.FadeOut(ContinueToNextState);
			AudioController.PlayTrack(AudioController.MusicTrackList.Campaign);
		}

		void ContinueToNextState()
		{
			if (GameInfoManager.Instance.HostDescription != null)
			{
				GameInfoManager.Instance.HostDescription.SetActiveControllerMap("Menu");

				// Devices without a mouse get the virtual cursor object, and the system cursor is
				// hidden.
				if (!GameInfoManager.Instance.HostDescription.InputDevice.hasMouse)
				{
					Cursor.visible = false;
					cursor.SetActive(true);
				}
			}
			
			parentStateMachine.ReceiveMessage("Finished");
		}
    }
}
