/*
 * Runs a level-wide dialogue with an NPC, or one opened by key. DoEnable starts dialogue for all
 * players and, where the engaged player is local, zooms and locks the camera on the NPC. It then
 * moves players into their Dialogue state and subscribes to Dialoguer's end events before
 * starting. Either end event detaches both handlers, resets the camera and sends Resume or
 * RelicRoomResume, depending on InRelicRoom. DoDisable clears the target NPC, ends dialogue for
 * all players and zeroes the camera offset under the same locality rule.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelDialogue : State
{
	private InitLevelSharedData sharedData;

	public override List<string> SetupTransitionKeys()
	{
		List<string> transitionKeys = new List<string>();
		transitionKeys.Add("Resume");
		transitionKeys.Add("RelicRoomResume");

		return transitionKeys;
	}

	public override void Initialize()
	{
		base.Initialize();
		sharedData = GetComponent<InitLevelSharedData>();	
	}

	public override void DoEnable()
	{
		// Get NPC
		NPC npc = Singleton<GameInfoManager>.Instance.DialogueUI.targetNPC;

		if(npc != null)
		{
			sharedData.StartDialogueForAllPlayers(npc.ShouldKneelToTalk);
			// Offline, or on the machine of the engaged player, the camera zooms to size 2.25 and
			// centres 1.2 units above the NPC. Other online machines leave their camera alone.
			if (!draterex.Status.isOnline || draterex.Slot.isLocal(Singleton<GameInfoManager>.Instance.DialogueUI.EngagedPlayerDescription.playerNumber))
			{
				// Zoom Camera
				Singleton<GameInfoManager>.Instance.MainCamera.orthographicSize = 2.25f;

				CameraSharedData cameraData = Singleton<GameInfoManager>.Instance.MainCameraSharedData;
				cameraData.LockedAnchor = npc.gameObject;
				cameraData.SetOffset(0, 1.2f, 0);

				// Lock Camera onto NPC
				Singleton<GameInfoManager>.Instance.MainCameraStateMachine.ReceiveMessage("Dialogue");
			}
		}
		else
		{
			sharedData.StartDialogueForAllPlayers(false);
		}

		// Enable all utilities
		if (draterex.Status.isOnline)
		{
			// Online, only the engaged player enters the Dialogue state; the others get the
			// Default controller map. Offline, every player switches to the Menu map and enters
			// Dialogue.
			foreach(PlayerDescription pd in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
			{
				if(Singleton<GameInfoManager>.Instance.DialogueUI.EngagedPlayerDescription.playerNumber == pd.playerNumber)
				{
					pd.PlayerSharedData.UtilityManager.CurrentUtility.OnDialogueStart();
					pd.PlayerSharedData.StateMachine.ReceiveMessage("Dialogue");
				}
				else
				{
					pd.SetActiveControllerMap("Default");
				}
			}
		}
		else
		{
			foreach (PlayerDescription pd in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
			{
				pd.SetActiveControllerMap("Menu");
				pd.PlayerSharedData.UtilityManager.CurrentUtility.OnDialogueStart();
				pd.PlayerSharedData.StateMachine.ReceiveMessage("Dialogue");
			}
		}

		// Start the Dialogue
		Dialoguer.events.onEnded += new DialoguerEvents.EndedHandler(CompleteDialogue);
		Dialoguer.events.onInstantlyEnded += new DialoguerEvents.SuddenlyEndedHandler(CancelDialogue);

		// Without an NPC the dialogue is opened directly by dialogueKey; otherwise the NPC starts
		// its own conversation.
		if (Singleton<GameInfoManager>.Instance.DialogueUI.targetNPC == null)
		{
			Dialoguer.StartDialogue(Singleton<GameInfoManager>.Instance.DialogueUI.dialogueKey, Dialoguer.POSITION.middleBottom);
		}
		else
		{
			npc.StartCoversation();
		}

	}

	public override void DoAction()
	{
		//check if escape key was pressed
		foreach (PlayerDescription pd in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
		{
			// Any player's pause press opens the pause menu for that player.
			if (pd.IsPauseButtonPressed("Start", "Escape"))
			{
				HiveManager.Instance.GameUI.TogglePauseMenu(pd, true);
			}
		}
	}

	/// <summary>
	/// Handles a dialogue that ends instantly. Unlike CompleteDialogue, it does not make the NPC
	/// drop an item or beam out.
	/// </summary>
	private void CancelDialogue()
	{
		Dialoguer.events.onEnded -= new DialoguerEvents.EndedHandler(CompleteDialogue);
		Dialoguer.events.onInstantlyEnded -= new DialoguerEvents.SuddenlyEndedHandler(CancelDialogue);

		// Reset camera zoom
		Singleton<GameInfoManager>.Instance.MainCamera.orthographicSize = CameraSharedData.DefaultCameraSize;

		// Reset camera lock on NPC
		if(Singleton<GameInfoManager>.Instance.MainCameraStateMachine.CurrentState.GetType() == typeof(FollowTargetBoundless))
		{
			HiveManager.Instance.SwitchToGameplayCamera();
		}

		if (sharedData.InRelicRoom)
		{
			parentStateMachine.ReceiveMessage("RelicRoomResume");
		}
		else
		{
			parentStateMachine.ReceiveMessage("Resume");
		}
	}

	private void CompleteDialogue()
	{
		Dialoguer.events.onEnded -= new DialoguerEvents.EndedHandler(CompleteDialogue);
		Dialoguer.events.onInstantlyEnded -= new DialoguerEvents.SuddenlyEndedHandler(CancelDialogue);

		NPC npc = Singleton<GameInfoManager>.Instance.DialogueUI.targetNPC;
		// A keyed dialogue has no NPC, so the drop and beam-out are skipped.
		if(npc != null)
		{
			npc.DropItem();
			npc.BeamOut();
		}

		// Reset camera zoom
		Singleton<GameInfoManager>.Instance.MainCamera.orthographicSize = CameraSharedData.DefaultCameraSize;

		// Reset camera lock on NPC
		if (Singleton<GameInfoManager>.Instance.MainCameraStateMachine.CurrentState.GetType() == typeof(FollowTargetBoundless))
		{
			HiveManager.Instance.SwitchToGameplayCamera();
		}

		if (sharedData.InRelicRoom)
		{
			parentStateMachine.ReceiveMessage("RelicRoomResume");
		}
		else
		{
			parentStateMachine.ReceiveMessage("Resume");
		}
	}

	public override void DoDisable()
	{
		// targetNPC is cleared here, after the end handlers have already read it.
		Singleton<GameInfoManager>.Instance.DialogueUI.targetNPC = null;
		sharedData.EndDialogueForAllPlayers();

		if (!draterex.Status.isOnline || draterex.Slot.isLocal(Singleton<GameInfoManager>.Instance.DialogueUI.EngagedPlayerDescription.playerNumber))
		{
			CameraSharedData cameraData = Singleton<GameInfoManager>.Instance.MainCameraSharedData;
			cameraData.SetOffset(0, 0, 0);
		}
	}
}
