using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HiveJump.Campaign;

namespace HiveJump.Campaign.States
{
    /// <summary>
    /// First phase of the campaign map: restores a saved campaign when one matches this level,
    /// otherwise zeroes the turn statistics, then sends "Finished".
    /// </summary>
    public class CampaignInitialization : State
    {
		public CampaignInfo campaignInfo;
		public Canvas canvas;

		public CampaignInitialization()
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

			//We need to set the canvas camera so all UI elements from the canvas are rendered.
			CameraUtilities.AttachCameraToCanvas(canvas);
		}

		public override void DoEnable()
		{
			base.DoEnable();
			bool topHiveCleared = false;

			//We need to set up the node connectors before and after we load the campaign because we need one basic setup before we load (to load the data
			//and another after to update the node images where node connectors may influence the image.
			campaignInfo.SetupNodeConnectors();

			//Check to see if the campaign was already in progress.
			PlayerDescription host = GameInfoManager.Instance.HostDescription;

			// Saved data is restored only when it is marked valid and was saved for this same
			// campaign level. Any other save is ignored and the statistics are reset below.
			if (host != null && host.Profile.campaignData != null && host.Profile.campaignData.validData && host.Profile.campaignData.campaignLevel == campaignInfo.campaignLevel)
			{
				//Load the campaign!
				CampaignData data = host.Profile.campaignData;

				//Setup turn options.
				campaignInfo.attackedThisTurn = data.attackedThisTurn;
				campaignInfo.footholdRequired = data.footholdRequired;

				//Load turn statistics.
				campaignInfo.fortsLost = data.fortsLost;
				campaignInfo.fortsBuilt = data.fortsBuilt;
				campaignInfo.reinforcementsOrdered = data.reinforcementsOrdered;
				campaignInfo.troopsLost = data.troopsLost;
				campaignInfo.gooSpent = data.gooSpent;
				campaignInfo.trapsSprung = data.trapsSprung;
				campaignInfo.mechDefenses = data.mechDefenses;
				campaignInfo.bombardments = data.bombardments;
				campaignInfo.sonarScans = data.sonarScans;
				campaignInfo.psychicReadings = data.psychicReadings;
				campaignInfo.alienWavesKilled = data.alienWavesKilled;
				campaignInfo.hivesCleared = data.hivesCleared;
				campaignInfo.queensEliminated = data.queensEliminated;

				//Load node data (if it matches up).
				foreach (CampaignNodeData cnd in data.nodeData)
				{
					// Saved nodes whose id no longer exists on this map are skipped rather than
					// throwing.
					if (campaignInfo.campaignNodes.ContainsKey(cnd.nodeId))
					{
						campaignInfo.campaignNodes[cnd.nodeId].nodeData.CopyData(cnd);
					}
				}

				//Now see if we are jumping to the top hive after a jump operation.
				if (data.wasHiveJumped && HiveManager.Instance.JumpStarted)
				{
					AudioController.PlayTrack(AudioController.MusicTrackList.Campaign);

					//If we required a foothold and we failed to jump then we still haven't attacked yet.
					if (campaignInfo.footholdRequired && !HiveManager.Instance.JumpSuccess)
					{
						campaignInfo.attackedThisTurn = false;
					}
					else
					{
						campaignInfo.attackedThisTurn = true;
					}

					if (HiveManager.Instance.JumpSuccess)
					{
						topHiveCleared = true;
					}

					// The saved jumpedHiveId must be a key in campaignNodes, or this indexer
					// throws.
					campaignInfo.SelectedNode = campaignInfo.campaignNodes[data.jumpedHiveId];
				}
			}
			else
			{
				//There was no campaign in progress and we need to clear out the turn statistics for the campaign.
				campaignInfo.fortsBuilt = 0;
				campaignInfo.reinforcementsOrdered = 0;
				campaignInfo.troopsLost = 0;
				campaignInfo.gooSpent = 0;
				campaignInfo.trapsSprung = 0;
				campaignInfo.mechDefenses = 0;
				campaignInfo.bombardments = 0;
				campaignInfo.sonarScans = 0;
				campaignInfo.psychicReadings = 0;
				campaignInfo.alienWavesKilled = 0;
				campaignInfo.hivesCleared = 0;
				campaignInfo.queensEliminated = 0;
			}

			// This runs on both paths, so restored and fresh campaigns both get fort names before
			// the node images are refreshed.
			campaignInfo.ReassignEmptyFortNames();

			// When a hive was cleared, "Finished" is sent from the coroutine after the demolition
			// plays. This keeps the next phase from starting mid-animation.
			if (topHiveCleared)
			{
				StartCoroutine(DestroyHiveBeforeTransitioning());
			}
			else
			{
				//Update the node icons AFTER we load the data.
				campaignInfo.UpdateNodeImages();
				campaignInfo.UpdateNodeVisibility();

				//Send the message that we've finished.
				parentStateMachine.ReceiveMessage("Finished");
			}
		}

		/// <summary>
		/// Counts the cleared hive, and also a queen if that node held one, before the images are
		/// refreshed. The node then reads as cleared when the demolition starts.
		/// </summary>
		IEnumerator DestroyHiveBeforeTransitioning()
		{
			CampaignData data = GameInfoManager.Instance.HostDescription.Profile.campaignData;
			campaignInfo.hivesCleared++;

			if (campaignInfo.campaignNodes[data.jumpedHiveId].nodeData.hasQueen)
			{
				campaignInfo.queensEliminated++;
			}

			//Update the node icons AFTER we load the data.
			campaignInfo.UpdateNodeImages();
			campaignInfo.UpdateNodeVisibility();

			//Wait a second then blow it up!
			yield return new WaitForSeconds(1.0f);

			StartCoroutine(campaignInfo.campaignNodes[data.jumpedHiveId].PlayNodeAnimation(NodeAnimationType.HiveDemolished, false));

			yield return new WaitForSeconds(0.25f);

			// The node flips to human shortly after the demolition animation starts, so the swap
			// happens while the animation is still playing.
			campaignInfo.SetNodeToHuman(campaignInfo.campaignNodes[data.jumpedHiveId], campaignInfo.troopsFromHiveJump);

			yield return new WaitForSeconds(1.0f);

			//Send the message that we've finished.
			parentStateMachine.ReceiveMessage("Finished");
		}
    }
}
