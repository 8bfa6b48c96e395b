/*
 * Runs the store's top menu, a vertical list of buttons for equipment slots and a ready button. Up
 * and down input moves a clamped cursor through HighlightCurrentButton, which recolours the
 * buttons and shows a border once the button's display animation ends. Accept on a button whose
 * name contains "Select" stores its index in openedSection and moves to StoreEquipmentSelect,
 * which opens that section. Any other button readies the player through Ready and the voting
 * manager. HasVoted on the shared controller decides whether DoEnable shows the menu or undoes the
 * vote.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class StoreModeSelect : BaseModeSelect
{
	[SerializeField]
	private OmniUIController	omniUI;

	[SerializeField]
	private GameObject				menuDialog;
	[SerializeField]
	private CanvasGroup				dialogCanvasGroup;

	[SerializeField]
	private MenuButton[]			menuButtons;

	/// <summary>
	/// Starts false here, while StoreEquipmentSelect starts true; EnableMouseInput sets both.
	/// </summary>
	private bool					mouseInputEnabled;
	private int						currentSelection;

	private CanvasGroup				canvasGroup;
	private Coroutine				borderCoroutine = null;

	[System.Serializable]
	public struct MenuButton
	{
		/// <summary>
		/// Read-only through Name; DoAction checks whether it contains "Select" to choose between
		/// opening a section and readying.
		/// </summary>
		[SerializeField]
		private string name;
		public Image background;
		public Button menuButton;
		public Animator spriteAnimator;
		public Image equipmentIconField;
		public Text equipmentTextField;
		public GameObject selectedBorder;

		public string Name
		{
			get { return name; }
		}
	}

	public override List<string> SetupTransitionKeys()
	{
		List<string> key = new List<string>();
		key.Add("ModeSelect");
		return key;
	}

	public override void Initialize()
	{
		base.Initialize();

		currentSelection = 0;
		canvasGroup = menuDialog.GetComponent<CanvasGroup>();
		// Clears any earlier vote so the first DoEnable shows the menu instead of calling Unready.
		omniUI.HasVoted = false;
	}

	public override void DoEnable()
	{
		// Input stays off until DelayedActivation turns it on 0.25 s later, so the press that
		// opened this menu isn't handled again.
		omniUI.PlayerDescription.CanInput = false;
		omniUI.bankTextField.text = string.Format("Goo - {0}", omniUI.BankedGoo);

		canvasGroup.alpha = 1f;
		if (mouseInputEnabled)
		{
			canvasGroup.interactable = true;
			canvasGroup.blocksRaycasts = true;
		}

		// Coming back to an already voted menu cancels the vote.
		if (omniUI.HasVoted)
		{
			Unready();
		}
		else
		{
			Display();
			HighlightCurrentButton(currentSelection);
		}

		StartCoroutine(DelayedActivation());
	}

	private IEnumerator DelayedActivation()
	{
		yield return NetWaitFor.Seconds(this, 0.25f);
		omniUI.PlayerDescription.CanInput = true;
	}

	public override void DoAction()
	{
		if (omniUI.Input == null || !omniUI.PlayerDescription.CanInput)
			return;

		float input = InputUtilities.GetMenuInput(MENU_DIRECTION.vertical, omniUI.PlayerDescription.InputDevice, false);
		// Same repeat timing as in StoreEquipmentSelect, using vertical input and the same shared
		// delay fields.
		if (omniUI.currentInputDelay >= omniUI.inputDelay)
		{
			if (input > 0.1f)
			{
				UpdateCursor(1);
				omniUI.currentInputDelay = 0;
			}
			else if (input < -0.1f)
			{
				UpdateCursor(-1);
				omniUI.currentInputDelay = 0;
			}
		}
		else
		{
			if (input == 0)
				omniUI.currentInputDelay = omniUI.inputDelay;
			else
				omniUI.currentInputDelay += NetTime.deltaTime;
		}

		// With a mouse, the interact button also confirms.
		if (omniUI.Input.GetButtonUp("mAccept") || (omniUI.Input.hasMouse && omniUI.Input.GetButtonUp("mInteract")))
		{
			if (menuButtons[currentSelection].Name.Contains("Select"))
				OpenMenu();
			else
				Ready();
		}
		else if (omniUI.Input.GetButtonUp("mBack")) 
		{
			if (omniUI.ReturnCallback != null)
				omniUI.ReturnCallback();
		}

		// Rewritten every frame so bank changes made by other states show up.
		omniUI.bankTextField.text = string.Format("Goo - {0}", omniUI.BankedGoo);
	}

	private void UpdateCursor(int aDirection)
	{

		// Clamps instead of wrapping, e.g. with 4 buttons moving past index 3 stays on 3 and
		// returns without sound.
		int newSelection = Mathf.Clamp(currentSelection + aDirection, 0, menuButtons.Length-1);

		if (currentSelection == newSelection)
			return;

		HighlightCurrentButton(newSelection);
	}

	public void OpenMenuByMouse(ObjectIdentifier aIdentifier)
	{
		if (mouseInputEnabled)
			NetMsg.SendInterfaceType(omniUI.PlayerDescription.InputDevice, aIdentifier.ID, 2);
	}

	public void OpenMenu()
	{
		// Only the first three buttons open a section, matching StoreEquipmentSelect's three
		// sections, whose index openedSection becomes.
		if (omniUI.PlayerDescription.CanInput && currentSelection < 3)
		{
			omniUI.PlayerDescription.CanInput = false;
			omniUI.openedSection = currentSelection;
			canvasGroup.alpha = 0;
			for (int iIndex = 0; iIndex < menuButtons.Length; iIndex++)
			{
				menuButtons[iIndex].background.color = omniUI.PlayerDescription.palette.primaryColor;
				menuButtons[iIndex].selectedBorder.SetActive(false);
			}

			AudioController.PlayOneShot("event:/UI/BTN_Select", transform.position);
			parentStateMachine.ReceiveMessage("ModeSelect");
		}
	}

	public override void Display()
	{
		if (menuButtons != null)
		{
			gameObject.SetActive(true);

			for (int iIndex = 0; iIndex < menuButtons.Length; iIndex++)
			{
				if (menuButtons[iIndex].spriteAnimator != null)
				{
					// With no opened section (-1) every slot is refreshed; after returning from a
					// section only that slot's icon and name are updated. The profile's active
					// equipment is looked up by slot index.
					if (omniUI.openedSection == -1 || omniUI.openedSection == iIndex)
					{
						EquipmentData equipData = omniUI.AllEquipmentData.Find(e => e.equipmentName == omniUI.PlayerDescription.Profile.GetActiveEquipmentData(iIndex).EquipmentName);
						menuButtons[iIndex].equipmentIconField.sprite = equipData.icons.GetIconType(ICON_TYPE.selected);
						menuButtons[iIndex].equipmentTextField.text = equipData.displayName;
						menuButtons[iIndex].spriteAnimator.SetTrigger("Display");
					}
				}
			}

			if (omniUI.openedSection != -1)
			{
				HighlightCurrentButton(omniUI.openedSection);
			}
			else
			{
				HighlightCurrentButton(0);
			}

			// Restores input only if it is still off, such as after OpenMenu turned it off.
			if (!omniUI.PlayerDescription.CanInput)
				StartCoroutine(DelayedActivation());
		}
	}

	private System.Collections.IEnumerator WaitForAnimation(Animator aAnimation, string aAnimationName, Action aCallback)
	{
		AnimatorStateInfo info;
		// Do-while, so it always waits at least 0.1 s, then polls animator layer 0 until it leaves
		// the named state.
		do
		{
			yield return NetWaitFor.Seconds(this, 0.1f);
			info = aAnimation.GetCurrentAnimatorStateInfo(0);
		} while (info.IsName(aAnimationName));
		aCallback();
		borderCoroutine = null;
	}

	public void HighlightButtonByMouse(ObjectIdentifier aIdentifier)
	{
		if (mouseInputEnabled)
			NetMsg.SendInterfaceType(omniUI.PlayerDescription.InputDevice, aIdentifier.ID, 1);
	}

	public void HighlightCurrentButton(int aSelection)
	{
		currentSelection = aSelection;
		// The buttons are recoloured only when the target's background isn't the palette highlight
		// colour; the sound plays either way.
		if (menuButtons[currentSelection].background.color != omniUI.PlayerDescription.palette.highlightColor)
		{
			for (int iIndex = 0; iIndex < menuButtons.Length; iIndex++)
			{
				menuButtons[iIndex].background.color = omniUI.PlayerDescription.palette.lowlightColor;
				menuButtons[iIndex].selectedBorder.SetActive(false);
			}

			menuButtons[currentSelection].background.color = omniUI.PlayerDescription.palette.primaryColor;

			// Stops any earlier wait so only one border callback is pending.
			if (borderCoroutine != null)
			{
				StopCoroutine(borderCoroutine);
				borderCoroutine = null;
			}
			// After a vote, or with no animator, the border shows at once. Unready relies on this
			// by highlighting before it clears HasVoted.
			if (menuButtons[currentSelection].spriteAnimator != null && !omniUI.HasVoted)
				borderCoroutine = StartCoroutine(WaitForAnimation(menuButtons[currentSelection].spriteAnimator, "Display", ShowBorder));
			else
				ShowBorder();
		}

		AudioController.PlayOneShot("event:/UI/BTN_Highlight", transform.position);
	}

	private void ShowBorder() {
		menuButtons[currentSelection].selectedBorder.SetActive(true);
	}

	public void ChangeSelectionButtonsColor (string aImageColor)
	{
		omniUI.ChangeButtonColor(MODE_TYPE.equipment, aImageColor);
	}

	public void ReadyByMouse(ObjectIdentifier aIdentifier)
	{
		if (mouseInputEnabled)
			NetMsg.SendInterfaceType(omniUI.PlayerDescription.InputDevice, aIdentifier.ID, 2);
	}

	public override void Ready()
	{
		base.Ready();
		// The HasVoted guard means repeated presses vote only once.
		if (!omniUI.HasVoted)
		{
			omniUI.HasVoted = true;
			if (mouseInputEnabled)
			{
				canvasGroup.interactable = false;
				canvasGroup.blocksRaycasts = false;
			}
			// The vote goes to the voting manager only outside the "Loadout" scene; the ready
			// sound plays in every scene.
			if (SceneManager.GetActiveScene().name != "Loadout")
				PlayerVotingManager.Instance.Vote(omniUI.PlayerDescription.playerNumber, true, true);
			PlayerVotingManager.Instance.PlayReadySound();

			omniUI.GetMenu(MODE_TYPE.equipment, false).menuAnimator.SetTrigger("Lock");
			menuButtons[currentSelection].selectedBorder.SetActive(false);
			parentStateMachine.ReceiveMessage("Lock");

			// Update any equipment usage counters
			omniUI.PlayerDescription.Profile.UpdateEquipmentUsages(true);

			if (omniUI.FinishedCallback != null)
				omniUI.FinishedCallback();
		}
	}

	public override void Unready()
	{
		base.Unready();
		HighlightCurrentButton(0);
		omniUI.HasVoted = false;
		if (mouseInputEnabled)
		{
			canvasGroup.interactable = true;
			canvasGroup.blocksRaycasts = true;
		}

		AudioController.PlayOneShot("event:/UI/BTN_Back", transform.position);
		omniUI.GetMenu(MODE_TYPE.equipment, false).menuAnimator.SetTrigger("Unlock");
	}

	public override void EnableMouseInput(bool aEnable)
	{
		// Online, a player not on a local slot never gets mouse input, whatever the caller asks.
		if (draterex.Status.isOnline)
		{
			PlayerDescription iPlayer = omniUI.PlayerDescription;
			if (iPlayer != null && !draterex.Slot.isLocal(iPlayer.playerNumber))
			{
				aEnable = false;
			}
		}

		mouseInputEnabled = aEnable;
		dialogCanvasGroup.interactable = aEnable;
		// Passes the flag to the equipment picker on the same GameObject.
		GetComponent<StoreEquipmentSelect>().MouseInputEnabled = aEnable;
		// Online, the dialog's raycast blocking is left as it is.
		if (!draterex.Status.isOnline)
		{
			dialogCanvasGroup.blocksRaycasts = aEnable;
		}
		// Fetched again so this method doesn't depend on Initialize having run.
		canvasGroup = menuDialog.GetComponent<CanvasGroup>();
		canvasGroup.interactable = aEnable;
		canvasGroup.blocksRaycasts = aEnable;
	}

	public override void DoDisable()
	{
		base.DoDisable();
		if (borderCoroutine != null)
		{
			StopCoroutine(borderCoroutine);
			borderCoroutine = null;
		}

		canvasGroup.interactable = false;
		canvasGroup.blocksRaycasts = false;
	}

	public void OnDisable()
	{
		// Only drops the handle and does not call StopCoroutine.
		if (borderCoroutine != null)
			borderCoroutine = null;
	}
}
