/*
 * Ends a won campaign as a state with no outgoing transitions. On enable it records completion in
 * the host profile and updates Steam stats. It then shows the result banner, fades, and shows the
 * report card. Every frame, input goes to the report card's menu. Accept clicks the current button
 * only once two seconds have passed after the fade. Completing level 4 also clears all four
 * intro-viewed flags, so each level's intro plays again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HiveJump.Campaign;

namespace HiveJump.Campaign.States
{
    public class CampaignVictory : State
    {
		public CampaignReportCard reportCard;
		public AlienAttackScreenResult screenResult;
		public FadeUI fadeUI;
		Menu reportCardMenu;
		/// <summary>
		/// Until this is set, Accept falls through to ProcessMenuNavigation instead of clicking.
		/// </summary>
		bool enableMenuAction = false;

		public CampaignVictory()
		{

		}

		public override void Initialize()
		{
			base.Initialize();

			reportCardMenu = reportCard.GetComponent<Menu>();
		}

		public override List<String> SetupTransitionKeys()
		{
			// Empty, so this state declares no transitions.
			List<String> s = new List<String>();

			return s;
		}

		public override void DoEnable()
		{
			base.DoEnable();

			// Results are saved and stats updated before anything is shown.
			SaveResults();
			StatsCheck();

			StartCoroutine(ShowResults());
		}

		IEnumerator ShowResults()
		{
			AudioController.PlayOneShot("event:/Campaign UI/STRAT_BATTLE_WON", this.transform.position);

			yield return StartCoroutine(screenResult.Show(true, false));

			//Fade in
			fadeUI.FadeIn(AfterFade);
		}
		
		void AfterFade()
		{
			StartCoroutine(ShowVictoryScreen());
			StartCoroutine(CampaignInfo.Instance.DelayedAction(
				2.0f,
				() => { enableMenuAction = true; }
			));
		}

		public override void DoAction()
		{
			base.DoAction();

			PlayerDescription host = GameInfoManager.Instance.HostDescription;

			if (host != null)
			{
				// On the frame Accept clicks, menu navigation is skipped.
				if (enableMenuAction && host.InputDevice.GetButtonUp("mAccept"))
				{
					reportCardMenu.CurrentButton.onClick.Invoke();
				}
				else
				{
					reportCardMenu.ProcessMenuNavigation(host.InputDevice);
				}
			}
		}

		public IEnumerator ShowVictoryScreen()
		{
			ShowStats();

			yield return null;
		}

		void ShowStats()
		{
			StartCoroutine(reportCard.ShowReportCard(true));
		}

		public void SaveResults()
		{
			PlayerDescription host = GameInfoManager.Instance.HostDescription;

			if (host != null)
			{
				//Check to see if the CampaignResults object exists and if it doesn't then create it.  This may happen if a player has been grandfathered in with a pre-2.0 character
				//yet has not yet started (or finished) the campaign.
				if (host.Profile.campaignResults == null)
				{
					host.Profile.campaignResults = new CampaignResults();
				}

				//Clear out any existing campaign data.
				if (host.Profile.campaignData != null)
				{
					// With validData false, CampaignInitialization will not load this finished
					// campaign and instead resets the turn statistics.
					host.Profile.campaignData.validData = false;
				}

				//Write the campaign score.
				CampaignResults results = host.Profile.campaignResults;

				switch (CampaignInfo.Instance.campaignLevel)
				{
					case 1:
						results.campaignEasyCompleted = true;
						break;

					case 2:
						results.campaignMediumCompleted = true;
						break;

					case 3:
						results.campaignHardCompleted = true;
						break;

					case 4:
						results.campaignImpossibleCompleted = true;
						// Clearing all four viewed flags lets CampaignStart play each level's
						// intro again.
						results.campaignDialogueViewed[0] = false;
						results.campaignDialogueViewed[1] = false;
						results.campaignDialogueViewed[2] = false;
						results.campaignDialogueViewed[3] = false;
						break;
				}

				GameInfoManager.Instance.SavePlayerProfile(host);
			}
		}

		void StatsCheck()
		{
			switch (CampaignInfo.Instance.campaignLevel)
			{
				case 1:
					SteamStats.Instance.IncrementStat("campaigns_EasyWon", 1);
					break;

				case 2:
					SteamStats.Instance.IncrementStat("campaigns_MediumWon", 1);
					break;

				case 3:
					SteamStats.Instance.IncrementStat("campaigns_HardWon", 1);
					break;

				case 4:
					SteamStats.Instance.IncrementStat("campaigns_ImpossibleWon", 1);

					// The no-fort-loss achievement is checked only on level 4 and looks only at
					// fortsLost.
					if (CampaignInfo.Instance.fortsLost == 0)
					{
						SteamAchievements.Instance.TriggerAndUnlock(SteamAchievements.Achievement.ACH_WIN_CAMPAIGN_NO_FORT_LOSS);
					}
					break;
			}

			// Sync runs for every level, even one outside 1 to 4 where no stat was incremented.
			SteamStats.Instance.Sync();
		}
    }
}
