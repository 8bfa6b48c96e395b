/*
 * Polls one player's "Accept" button each frame and checks a one-unit square around this object
 * for interactable colliders in a fixed priority order: backpack, chest, relic door, NPC, exit
 * door, nuke. It acts on the first match and shows that object's context prompt. Initialize must
 * run first, because it fills the layer masks, the one-slot contact buffer and the prompt element
 * that Update and Check read. Update calls Check on a timer or at once on a press or release, and
 * HandleObjectContext then moves the visible prompt to the returned object. Check also sets
 * canInvokeTeleport, which Update reads to drive a hold-to-recall charge that teleports the other
 * living players to this one. A separate "Stuck" hold sends one message per hold.
 */
using UnityEngine;
using Rewired;
using SmartLocalization;


public class CheckForInput : MonoBehaviour 
{
	#region Teleporting
	[Tooltip("When the input button is held at a location that accepts teleporting this is the mount of time it needs to be held for")]
	[SerializeField] private float timeToTeleport = 5.0f;
	/// <summary>
	/// Fixed32 time that Accept has been held while teleporting is allowed. It is compared with
	/// 0.15 to start the charge and with timeToTeleport to finish it, and it is reset to zero on
	/// completion, cancellation or release.
	/// </summary>
	private Fixed32 buttonHeldTime = (Fixed32)0.0f;
	#endregion
	[SerializeField]
	private float checkRate;
	/// <summary>
	/// One-slot buffer shared by every OverlapAreaNonAlloc call, so each layer query sees at most
	/// one collider. contacts[0] is only meaningful right after a query that returned a count above
	/// zero.
	/// </summary>
	private Collider2D[] contacts;
	private float currentCheckTime;
	private ContextSensitiveUI currentContextUI = null;
	private PlayerDescription playerDescription;
	private ActionElementMap promptElement;
	/// <summary>
	/// Set when a press has already been used (backpack pickup or a finished recall), so the
	/// matching release does not also fire an OnUp interaction. It is cleared on that release.
	/// </summary>
	private bool ignoreOnUp = false;
	private bool buttonIsHeld = false;
	/// <summary>
	/// Latch that makes NetMsg.SendStuck fire once per hold. It is re-armed when Stuck is released.
	/// </summary>
	private bool stuckMessageSent;
	/// <summary>
	/// Written by Check. It is true only when the last check ended on a relic door or an open exit
	/// door, and only then may Update charge a recall.
	/// </summary>
	private bool canInvokeTeleport;
	/// <summary>
	/// Single-bit masks built in Initialize, one per category, so each overlap query tests exactly
	/// one kind of interactable.
	/// </summary>
	private LayerMask backpackLayer;
	private LayerMask chestLayer;
	private LayerMask relicDoorLayer;
	private LayerMask npcLayer;
	private LayerMask exitDoorLayer;
	private LayerMask nukeLayer;
	
	#region Sound Event Strings
	[FMODUnity.EventRef]
	[Header("FMOD Events")]
	[SerializeField]
	private string groupAtDoorHintSound;
	
	string recallSuccessSoundName = "event:/Beams/RECALL_SUCCESS";
	string recallFailSoundName = "event:/Beams/RECALL_FAIL";
	string recallChargeSoundName = "event:/Beams/RECALL_CHARGE";
	
	private FMOD.Studio.EventInstance recallChargeSound;
	
	/// <summary>
	/// True from the start of a recall charge (marking plus the charge sound) until it completes or
	/// is cancelled. It keeps the marking call and sound creation from repeating every frame.
	/// </summary>
	private bool recallActive;
	#endregion
	
	public void Initialize(PlayerDescription aPlayerDescription)
	{
		playerDescription = aPlayerDescription;
		contacts = new Collider2D[1];
		
		// Shifting 1 by the layer index turns a layer number into its mask bit. For example, layer
		// 9 gives 512.
		backpackLayer = 1 << LayerMask.NameToLayer("Backpack");
		chestLayer = 1 << LayerMask.NameToLayer("Chest");
		relicDoorLayer = 1 << LayerMask.NameToLayer("RelicDoor");
		npcLayer = 1 << LayerMask.NameToLayer("NPC");
		exitDoorLayer =  1 << LayerMask.NameToLayer("ExitDoor");
		nukeLayer = 1 << LayerMask.NameToLayer("Nuke");

		// The element bound to "Accept" on this player's controller maps. HandleObjectContext
		// turns its identifier name into the prompt sprite.
		promptElement = playerDescription.InputDevice.source.controllers.maps.GetFirstElementMapWithAction("Accept", false);
		enabled = true;
	}

	private void Update()
	{
		// While the player cannot give input or a dialogue is running, any shown prompt is removed
		// and checks, recall and stuck handling are all skipped for the frame.
		if (!playerDescription.CanInput || 
		    (HiveManager.Instance.LevelSharedData != null && HiveManager.Instance.LevelSharedData.IsInDialogue))
		{
			HideContextText();
			return;
		}

		INPUT_METHOD inputState = INPUT_METHOD.None;

		// A press arms buttonIsHeld. A release disarms it and becomes OnUp only if ignoreOnUp does
		// not suppress it.
		if (playerDescription.InputDevice.GetButtonDown("Accept"))
		{
			buttonIsHeld = true;
			inputState = INPUT_METHOD.OnDown;
		}
		else if (playerDescription.InputDevice.GetButtonUp("Accept"))
		{
			buttonIsHeld = false;
			if(!ignoreOnUp)
			{
				inputState = INPUT_METHOD.OnUp;
			}
			ignoreOnUp = false;
		}
		

		currentCheckTime -= NetTime.deltaTime;
		// A press or release forces an immediate check so the action is not delayed by checkRate.
		// Otherwise a check runs when the countdown reaches zero. With checkRate 0.2 that is about
		// five checks per second while idle.
		if (currentCheckTime <= 0.0f || inputState != INPUT_METHOD.None)
		{
			GameObject contactedObject = Check(inputState);
			HandleObjectContext(contactedObject);

			currentCheckTime = checkRate;
		}
		
		// Recall charging and cancelling only run while draterex.Status.isOnline is true.
		if (draterex.Status.isOnline) 
		{
			if (buttonIsHeld) 
			{
				if (canInvokeTeleport) 
				{
					// The charge starts only after Accept has been held 0.15 s with the backpack
					// carried, so a short tap on a door does not mark players. timeToTeleport is
					// passed as the marking duration.
					if (playerDescription.PlayerSharedData.PlayerBackpack.HasBackpack && !recallActive && buttonHeldTime >= 0.15f) {
						HiveManager.Instance.LevelSharedData.MarkPlayersForTeleportation(playerDescription, true, timeToTeleport);
						
						// Initialize recall charge sound event
						recallChargeSound = FMODUnity.RuntimeManager.CreateInstance(recallChargeSoundName);
						AudioController.Start(recallChargeSound, string.Empty, 0.0f, new FMOD.ATTRIBUTES_3D());
						
						recallActive = true;
					}

					if (playerDescription.PlayerSharedData.PlayerBackpack.HasBackpack) {
						// Accumulates frame time in Fixed32. With the default timeToTeleport of 5,
						// about five seconds of continuous holding on a door completes the recall.
						buttonHeldTime += NetTime.deltaTime32;

						if (buttonHeldTime >= timeToTeleport) 
						{
							// On completion the marking is cleared and the hold state reset.
							// ignoreOnUp is set so the later release does not also trigger the
							// door's OnUp action, and the other players are then teleported.
							HiveManager.Instance.LevelSharedData.MarkPlayersForTeleportation(playerDescription, false, 0.0f);
							buttonIsHeld = false;
							buttonHeldTime = 0;
							recallActive = false;
							ignoreOnUp = true;
							TeleportPlayersToLocation();

							// Stop recall charging sound
							if (recallChargeSound != null)
							{
								AudioController.Stop(recallChargeSound, string.Empty, 0.0f, FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
							}
								
							// Play recall successful
							AudioController.PlayOneShot(recallSuccessSoundName, transform.position);
						} 
						else {
							// While charging, every player's ReturnToBackpack.MarkedTime is
							// counted down by the same frame delta.
							foreach (PlayerDescription pd in GameInfoManager.Instance.AllPlayerDescriptions) {
								pd.PlayerSharedData.ReturnToBackpack.MarkedTime -= NetTime.deltaTime32;
							}
						}
					}
				}
				else if(buttonHeldTime > 0)
				{
					// The button is still held but Check no longer reports a door, so the marking
					// is dropped and the hold time reset without playing a sound.
					HiveManager.Instance.LevelSharedData.MarkPlayersForTeleportation(playerDescription, false, 0.0f);
					buttonHeldTime = 0;
					recallActive = false;
				}
			}
			else if(buttonHeldTime > 0)
			{
				// Released before completion: the marking is cancelled, the charge sound fades out
				// and the fail sound plays.
				HiveManager.Instance.LevelSharedData.MarkPlayersForTeleportation(playerDescription, false, 0.0f);
				
				// Stop recall charging sound
				if (recallChargeSound != null) 
				{
					AudioController.Stop(recallChargeSound, string.Empty, 0.0f, FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
				}

				// Play recall failed
				AudioController.PlayOneShot(recallFailSoundName, transform.position);
				buttonHeldTime = 0;
				recallActive = false;
			}
		}
		
		// Holding Stuck for three seconds sends one message; releasing it allows another.
		if(playerDescription.InputDevice.GetButtonTimePressed("Stuck") >= 3.0f)
		{
			if(!stuckMessageSent)
			{
				stuckMessageSent = true;
				NetMsg.SendStuck(playerDescription);
			}
		}
		else if(playerDescription.InputDevice.GetButtonUp("Stuck"))
		{
			stuckMessageSent = false;
		}
	}

	/// <summary>
	/// Returns the first qualifying object in priority order, or null. Backpack pickup acts on
	/// OnDown; every other interaction acts on OnUp, and a check with no input only returns the
	/// object so its prompt shows. canInvokeTeleport is cleared first so that only the door
	/// branches can set it again.
	/// </summary>
	private GameObject Check(INPUT_METHOD aInputMethod)
	{
		GameObject contactedObject = null;
		
		canInvokeTeleport = false;
		
		// A square one unit wide centred on this object. At position (3, 2) the corners are (2.5,
		// 2.5) and (3.5, 1.5).
		Vector2 topLeft = new Vector2(transform.position.x - 0.5f, transform.position.y + 0.5f);
		Vector2 bottomRight = new Vector2(transform.position.x + 0.5f, transform.position.y - 0.5f);

		int numOverlay = Physics2D.OverlapAreaNonAlloc(topLeft, bottomRight, contacts, backpackLayer);
		if (numOverlay > 0)
		{
			PlayerBackpack playerBackpack = playerDescription.PlayerSharedData.PlayerBackpack;

			// If the backpack cannot be picked up, the search falls through to the lower-priority
			// layers instead of returning.
			if (playerBackpack.CanPickupBackpack())
			{
				if (aInputMethod == INPUT_METHOD.OnDown)
				{
					// Picking up backpack
					if (playerBackpack.lastThrownTime + 1f < NetTime.time) { // avoid to pick up a thrown backpack immediately
						HideContextText();
						//don't let the camera anchor be a missing object
						if (draterex.Status.isOnline && HiveManager.Instance.Backpack != null && GameInfoManager.Instance.MainCameraSharedData.Anchor == HiveManager.Instance.Backpack.gameObject) {
							GameInfoManager.Instance.MainCameraSharedData.Anchor = gameObject;
						}

						// With networking on, only a request is sent; otherwise the pickup happens
						// locally. The other interactions below follow the same split.
						if (NetPlayer.UseNet) {
							NetMsg.SendAsyncTakeBackpack(playerDescription);
						} else {
							playerBackpack.PickupBackpack(true);
						}

						ignoreOnUp = true;
					}
				}
				return contacts[0].gameObject;
			}
		}

		numOverlay = Physics2D.OverlapAreaNonAlloc(topLeft, bottomRight, contacts, chestLayer);
		if(numOverlay>0)
		{
			TreasureChest treasureChest = contacts[0].GetComponent<TreasureChest>();
			// A chest without a TreasureChest component, or one already opened, is skipped and the
			// lower layers are checked.
			if ((treasureChest != null) && !treasureChest.Opened)
			{
				if (aInputMethod == INPUT_METHOD.OnUp)
				{
					if (NetPlayer.UseNet) {
						NetMsg.SendAsyncChestOpen(treasureChest);
					}
					else {
						treasureChest.Activate();
					}
				}
				
				return contacts[0].gameObject;
			}
		}

		numOverlay = Physics2D.OverlapAreaNonAlloc(topLeft, bottomRight, contacts, relicDoorLayer);
		if(numOverlay>0)
		{
			// Any relic-door collider is returned and enables recall, whatever its tag and whether
			// or not it is used.
			if (aInputMethod == INPUT_METHOD.OnUp)
			{
				if (contacts[0].CompareTag("RelicEntrance"))
				{
					// Entry needs either no backpack in the level or the backpack present. The
					// all-players-within-3.2 test applies only when NetSync.DesyncFlags is zero;
					// otherwise entry goes ahead without it.
					if (HiveManager.Instance.Backpack == null || RangeCheck.Instance.IsBackpackPresent())
					{
						RelicRoomDoor relicDoor = contacts[0].GetComponent<RelicRoomDoor>();
						if (NetSync.DesyncFlags == 0  && !RangeCheck.Instance.AreAllPlayersInRange(3.2f, contacts[0].transform.position)  )
						{
							// A player in draterex online mode who carries the backpack gets the
							// Recall text instead of the generic players-required text.
							if (draterex.Status.isOnline && playerDescription.PlayerSharedData.PlayerBackpack.HasBackpack) {
								DisplayPopup(LanguageManager.Instance.GetTextValue("UI-Popup_Recall"), Color.red);
							} else {
								DisplayPopup(LanguageManager.Instance.GetTextValue("UI-Popup_RequiresPlayers"), Color.red);
							}
						}
						else
						{
							if (NetPlayer.UseNet) {
								NetMsg.SendAsyncRelicEntry(relicDoor);
							}
							else {
								HiveManager.Instance.LevelSharedData.OpenRelicRoom(relicDoor);
							}
						}
					}
					else if (HiveManager.Instance.Backpack != null && !HiveManager.Instance.Backpack.IsDead)
					{
						DisplayPopup(LanguageManager.Instance.GetTextValue("UI-Popup_RequiresBackpack"), Color.red);
					}
				}
				else if (contacts[0].CompareTag("RelicExit"))
				{
					// Leaving the relic room counts only living players in range, unlike entry.
					if (NetSync.DesyncFlags == 0  && !RangeCheck.Instance.AreAllLivingPlayersInRange(3.2f, contacts[0].transform.position) )
					{
						DisplayPopup(LanguageManager.Instance.GetTextValue("UI-Popup_RequiresPlayers"), Color.red);
					}
					else
					{
						if (NetPlayer.UseNet) {
							NetMsg.SendAsyncRelicExit();
						}
						else {
							HiveManager.Instance.LevelStateMachine.ReceiveMessage("ExitRelicRoom");
						}
					}
				}
			}
			canInvokeTeleport = true;
			return contacts[0].gameObject;
		}

		numOverlay = Physics2D.OverlapAreaNonAlloc(topLeft, bottomRight, contacts, npcLayer);
		// NPCs are only considered while the dialogue UI has no target NPC. In online mode the
		// 5-unit living-player range test is skipped.
		if (numOverlay > 0 && GameInfoManager.Instance.DialogueUI.targetNPC == null)
		{
			if (aInputMethod == INPUT_METHOD.OnUp)
			{
				if (draterex.Status.isOnline || RangeCheck.Instance.AreAllLivingPlayersInRange(5f, contacts[0].transform.position)) {
					HiveManager.Instance.LevelSharedData.EngageNPC(contacts[0].gameObject, playerDescription);
					HideContextText();
				}
				else {
					DisplayPopup(LanguageManager.Instance.GetTextValue("UI-Popup_RequiresPlayers"), Color.red);
				}
			}
			return contacts[0].gameObject;
		}

		numOverlay = Physics2D.OverlapAreaNonAlloc(topLeft, bottomRight, contacts, exitDoorLayer);
		if(numOverlay>0)
		{
			ExitDoor exitDoor = contacts[0].GetComponent<ExitDoor>();
			
			// A closed exit door returns null and ends the search, so the nuke is not checked.
			if (!exitDoor.Open)
			{
				return null;
			}

			if (aInputMethod == INPUT_METHOD.OnUp)
			{
				// && binds tighter than ||, so this passes when there is no backpack, or when it
				// is present and not dying.
				if (HiveManager.Instance.Backpack == null || RangeCheck.Instance.IsBackpackPresent() && !HiveManager.Instance.Backpack.IsDying)
				{
					if (NetSync.DesyncFlags == 0  && !RangeCheck.Instance.AreAllPlayersInRange(3.2f, contacts[0].transform.position) )
					{
						if (draterex.Status.isOnline && playerDescription.PlayerSharedData.PlayerBackpack.HasBackpack) {
							DisplayPopup(LanguageManager.Instance.GetTextValue("UI-Popup_Recall"), Color.red);
						} else {
							DisplayPopup(LanguageManager.Instance.GetTextValue("UI-Popup_RequiresPlayers"), Color.red);
						}
					}
					else
					{
						if (NetPlayer.UseNet) {
							NetMsg.SendAsyncExit();
						}
						else {
							NetRandom.Log("CheckForItem: Synchronous level exit.");
							HiveManager.Instance.LevelStateMachine.ReceiveMessage("LevelCompleted");
						}
					}
				}
				else if(!HiveManager.Instance.Backpack.IsInDeath)
				{
					DisplayPopup(LanguageManager.Instance.GetTextValue("UI-Popup_RequiresBackpack"), Color.red);
				}
			}
			canInvokeTeleport = true;
			return contacts[0].gameObject;
		}

		// Levels without a queen skip the nuke check. contactedObject is still null here.
		if (HiveManager.Instance.LevelSharedData != null && !HiveManager.Instance.LevelSharedData.CurrentLevelHasQueen)
		{
			return contactedObject;
		}
		
		numOverlay = Physics2D.OverlapAreaNonAlloc(topLeft, bottomRight, contacts, nukeLayer);
		if (numOverlay > 0)
		{
			NukeController nukeController = contacts[0].GetComponent<NukeController>();

			// An already activated nuke, or one that cannot be activated, gives null and no
			// prompt.
			if (nukeController.Activated || !nukeController.CanBeActivated)
			{
				return null;
			}

			if (aInputMethod == INPUT_METHOD.OnUp)
			{
				nukeController.Activate();
			}
			return contacts[0].gameObject;
		}
		
		return contactedObject;
	}
	
	/// <summary>
	/// Skips dead players and this player, and moves every other player to this object's position.
	/// </summary>
	private void TeleportPlayersToLocation()
	{
		foreach (PlayerDescription pd in GameInfoManager.Instance.AllPlayerDescriptions) 
		{
			if (!pd.PlayerSharedData.Health.isDead && pd != playerDescription)
			{
				pd.PlayerSharedData.ReturnToBackpack.Teleport(transform.position, true);
			}
		}
	}
	
	/// <summary>
	/// Hides the current prompt when nothing is contacted or the target changed, then shows the new
	/// object's prompt. It is drawn only when draterex.Status.isOnline is false or
	/// draterex.Slot.isLocal is true for this device index.
	/// </summary>
	private void HandleObjectContext(GameObject aContactedObject)
	{
		if (aContactedObject == null || 
		    (currentContextUI != null && aContactedObject != currentContextUI.gameObject)	)
		{
			HideContextText();
		}
		
		if (aContactedObject != null)
		{
			ContextSensitiveUI contextUI = aContactedObject.GetComponent<ContextSensitiveUI>();
			if (contextUI != null)
			{
				if (!draterex.Status.isOnline || draterex.Slot.isLocal(playerDescription.InputDevice.index)) {
					currentContextUI = contextUI;
					Sprite contextSprite = InputPromptManager.GetPromptSprite(playerDescription.InputDevice.deviceGUID, promptElement.elementIdentifierName);
					currentContextUI.DisplayUI(true, contextSprite);
				}
			}
		}
	}

	/// <summary>
	/// Clearing the reference also stops DisplayPopup until a new prompt is shown.
	/// </summary>
	private void HideContextText()
	{
		if (currentContextUI != null)
		{
			currentContextUI.DisplayUI(false, null);
			currentContextUI = null;
		}
	}
	
	/// <summary>
	/// Popups appear only through the current prompt object. With no prompt shown, nothing is
	/// displayed and no hint sound plays.
	/// </summary>
	private void DisplayPopup(string aText, Color aColor)
	{
		if (currentContextUI != null)
		{
			if (!string.IsNullOrEmpty(groupAtDoorHintSound))
			{
				AudioController.PlayOneShot(groupAtDoorHintSound, transform.position);
			}
			ContextSensitiveUI contextSensitiveUI = currentContextUI.GetComponent<ContextSensitiveUI>();
			contextSensitiveUI.DisplayPopup(aText, aColor);
		}
	}
}
