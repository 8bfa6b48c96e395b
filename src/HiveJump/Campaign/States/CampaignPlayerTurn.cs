/*
 * Runs the player's turn on the campaign map as a state. On enable it saves the campaign and
 * starts either a foothold or a normal turn. Each DoAction frame it routes the host's input either
 * to an open menu or to a virtual cursor. On devices without a mouse, the left stick moves that
 * cursor, which is clamped inside the canvas. A UI raycast at the cursor's screen point drives
 * pointer enter, exit and click events on nodes and action buttons. While armed, a queen check
 * scans every frame for an alien node holding a queen. When none remains, it sends HumansWin,
 * first playing the final cutscene on level 4.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Rewired;
using HiveJump.Campaign;

namespace HiveJump.Campaign.States
{
    public class CampaignPlayerTurn : State
    {
		public GameObject cursor;
		public RectTransform canvasRectTransform;
		public GameObject cutsceneBackground;
		/// <summary>
		/// Object currently under the virtual cursor, kept between frames so enter and exit events
		/// fire only when it changes.
		/// </summary>
		GameObject cursorOverObject;
		const float cursorSpeed = 10.0f;
		/// <summary>
		/// Filled lazily on the first clamp and then cached, so later changes to the canvas or
		/// cursor size are not picked up.
		/// </summary>
		Vector3[] canvasCorners;
		Vector2 cursorDimensions;
		public Menu leaveDialog;
		Menu currentMenu;
		/// <summary>
		/// Set on each enable and cleared once the no-queen outcome has started, so that outcome
		/// fires once per turn.
		/// </summary>
		bool testForQueens = false;

		public CampaignPlayerTurn()
		{

		}

		public override List<String> SetupTransitionKeys()
		{
			List<String> s = new List<String>();

			s.Add("EndPlayerTurn");
			s.Add("HumansWin");

			return s;
		}

		public override void Initialize()
		{
			base.Initialize();
		}

		public override void DoEnable()
		{
			base.DoEnable();
			testForQueens = true;

			CampaignInfo campaign = CampaignInfo.Instance;
			campaign.SaveCampaign(null);

			if (campaign.footholdRequired)
			{
				campaign.StartFoothold();
			}
			else
			{
				campaign.StartPlayerTurn();
			}
		}

		public override void DoAction()
		{
			base.DoAction();

			CampaignInfo campaign = CampaignInfo.Instance;

			if (GameInfoManager.Instance.HostDescription != null)
			{
				//Get the input player as soon as we can.
				NetPlayer inputPlayer = GameInfoManager.Instance.HostDescription.InputDevice;

				// While a menu is open it takes all input, and the virtual cursor code below is
				// skipped.
				if (currentMenu != null)
				{
					if (inputPlayer.GetButtonUp("mAccept"))
					{
						currentMenu.CurrentButton.onClick.Invoke();
					}
					else if (inputPlayer.GetButtonUp("mBack"))
					{
						// Back only closes the leave dialog; any other open menu ignores it.
						if (currentMenu == leaveDialog)
						{
							HandleLeaveDialogNoButton();
						}
					}
					else
					{
						currentMenu.ProcessMenuNavigation(inputPlayer);
					}
				}
				else if (inputPlayer.GetButtonUp("mBack"))
				{
					// Back with no menu open shows the leave dialog, which receives input from the
					// next frame on.
					leaveDialog.Display(true, false);
					currentMenu = leaveDialog;
				}

				//If a menu is not active then user can move the mouse.
				if (currentMenu == null && !inputPlayer.hasMouse)
				{
					float moveX = inputPlayer.GetAxis("mHorizontalLeft");
					float moveY = inputPlayer.GetAxis("mVerticalLeft");
					float sensorMoveY = InputUtilities.GetMovementInput(inputPlayer, true);

					// A dead zone of 0.1 on each axis keeps small stick drift from moving the
					// cursor.
					if (moveY < -0.1f || moveY > 0.1f || moveX < -0.1f || moveX > 0.1f)
					{
						Vector3 position = cursor.transform.position;
						// At full tilt the cursor moves 10 world units per second on each axis.
						position.x += moveX * cursorSpeed * NetTime.deltaTime;
						position.y += moveY * cursorSpeed * NetTime.deltaTime;

						cursor.transform.position = KeepPositionOnScreen(position);
					}

					PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
					Canvas canvas = cursor.GetComponentInParent<Canvas>();
					// WorldToScreenPoint needs a null camera for a screen-space overlay canvas;
					// other render modes use the root canvas's camera.
					Camera uiCamera = canvas == null || canvas.rootCanvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.rootCanvas.worldCamera;
					pointerEventData.position = RectTransformUtility.WorldToScreenPoint(uiCamera, cursor.transform.position);
					List<RaycastResult> results = new List<RaycastResult>();
					EventSystem.current.RaycastAll(pointerEventData, results);

					bool overObject = false;

					foreach (RaycastResult r in results)
					{
						if (r.gameObject != null
							&& r.gameObject.tag == "UIActionButton" || r.gameObject.tag == "CampaignNode")
						{
							overObject = true;

							// Enter and exit are sent only when the hovered object changes, and
							// the previous object gets its exit first.
							if (cursorOverObject != r.gameObject)
							{
								if (cursorOverObject != null)
								{
									ExecuteEvents.Execute(cursorOverObject, pointerEventData, ExecuteEvents.pointerExitHandler);
								}

								cursorOverObject = r.gameObject;
								ExecuteEvents.Execute(cursorOverObject, pointerEventData, ExecuteEvents.pointerEnterHandler);
							}
						}
					}

					// If nothing relevant was hit this frame, the hover is cleared and the
					// previously hovered object gets its exit.
					if (!overObject)
					{
						if (cursorOverObject != null)
						{
							ExecuteEvents.Execute(cursorOverObject, pointerEventData, ExecuteEvents.pointerExitHandler);
							cursorOverObject = null;
						}
					}

					if (inputPlayer.GetButtonUp("mAccept"))
					{
						if (cursorOverObject != null)
						{
							ExecuteEvents.Execute(cursorOverObject, pointerEventData, ExecuteEvents.pointerClickHandler);
						}
					}
				}
			}

			//Finally see if we need to check for the total annihilation of all queens.
			if (testForQueens)
			{
				bool hasQueen = false;

				foreach (KeyValuePair<int, CampaignNode> kvp in campaign.campaignNodes)
				{
					// Queens on nodes that are not alien-owned do not count.
					if (kvp.Value.nodeData.faction == Faction.Alien && kvp.Value.nodeData.hasQueen)
					{
						hasQueen = true;
						break;
					}
				}
				
				if (!hasQueen)
				{
					testForQueens = false;

					// Level 4 ends with a cutscene; both the ending dialogue and the achievement
					// depend on whether the queen was captured.
					if (campaign.campaignLevel == 4)
					{
						if (HiveManager.Instance.QueenCaptured)
						{
							SteamAchievements.Instance.TriggerAndUnlock(SteamAchievements.Achievement.ACH_SAVE_DELPHI);
						}

						cutsceneBackground.SetActive(true);
						// The handler is subscribed before the dialogue starts, so
						// CompleteDialogue runs when it ends.
						Dialoguer.events.onEnded += CompleteDialogue;
						GameInfoManager.Instance.DialogueUI.EngagedPlayerDescription = GameInfoManager.Instance.HostDescription;
						Dialoguer.StartDialogue((HiveManager.Instance.QueenCaptured ? DialoguerDialogues.CampaignEndGood
							: DialoguerDialogues.CampaignEndOk), Dialoguer.POSITION.middleBottom);
					}
					else
					{
						parentStateMachine.ReceiveMessage("HumansWin");
					}
				}
			}
		}

		void CompleteDialogue()
		{
			// Unsubscribing first keeps any later dialogue from calling back into this state.
			Dialoguer.events.onEnded -= CompleteDialogue;

			GameInfoManager.Instance.HostDescription.SetActiveControllerMap("Menu");

			//We need to do this in a coroutine so that the DialoguePrompt component doesn't get stuck in its own coroutine.
			StartCoroutine(CampaignInfo.Instance.DelayedAction(
					0.1f,
					() =>
					{
						parentStateMachine.ReceiveMessage("HumansWin");
					}));
		}

		/// <summary>
		/// Saves before loading the campaign select scene, and shows the system cursor again.
		/// </summary>
		public void HandleLeaveDialogYesButton()
		{
			CampaignInfo.Instance.SaveCampaign(null);
			Cursor.visible = true;
			GameInfoManager.Instance.LoadScene("CampaignSelect", false);
		}

		public void HandleLeaveDialogNoButton()
		{
			currentMenu = null;
			leaveDialog.gameObject.SetActive(false);
		}


		Vector3 KeepPositionOnScreen(Vector3 position)
		{
			if (canvasCorners == null)
			{
				canvasCorners = new Vector3[4];
				canvasRectTransform.GetWorldCorners(canvasCorners);

				Vector3[] cursorCorners = new Vector3[4];
				cursor.gameObject.GetComponent<RectTransform>().GetWorldCorners(cursorCorners);
				// The size is the gap between the bottom-left and top-right world corners; corners
				// at (0,0) and (0.4,0.6) give 0.4 by 0.6.
				cursorDimensions = new Vector2(Mathf.Abs(cursorCorners[0].x - cursorCorners[2].x), Mathf.Abs(cursorCorners[0].y - cursorCorners[2].y));
				canvasRectTransform.GetWorldCorners(canvasCorners);
			}

			// Clamping by half the cursor size keeps a centre-pivoted cursor fully inside. For a
			// canvas from x = -8 to 8 and a cursor 0.4 wide, x is held within -7.8 to 7.8.
			position.x = Mathf.Clamp(position.x, canvasCorners[0].x + cursorDimensions.x / 2.0f, canvasCorners[2].x - cursorDimensions.x / 2.0f);
			position.y = Mathf.Clamp(position.y, canvasCorners[0].y + cursorDimensions.y / 2.0f, canvasCorners[2].y - cursorDimensions.y / 2.0f);

			return position;
		}
	}
}
