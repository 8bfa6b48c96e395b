/*
 * Drives the store's equipment picker, which shows one of three sections (weapon, bomb, utility)
 * as a carousel of icons. Initialize builds each Section by finding its child objects under the
 * equip dialog. On the first DoEnable each section's equipment list is filled from the
 * controller's catalogue. DoEnable then opens the section whose index the mode menu stored in
 * openedSection, and centres it on the player's active item. DoAction turns horizontal input into
 * UpdateSelection steps, which rebuild the icons and the unlock or upgrade panel; accept equips
 * the item and purchase buys its next level.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class StoreEquipmentSelect : State
{
	[SerializeField]
	private OmniUIController	omniUI;
	[SerializeField]
	private GameObject			equipDialog;

	/// <summary>
	/// Icon slots for each section's carousel; with an odd count the middle slot shows the selected
	/// item.
	/// </summary>
	[SerializeField]
	private Image[]				weaponIcons;
	[SerializeField]
	private Image[]				bombIcons;
	[SerializeField]
	private Image[]				utilityIcons;
	[SerializeField]
	private Panel				upgradePanel;

	/// <summary>
	/// Built in enum order, so sections[i].type is always (SECTION)i; DoEnable, GetSectionIndex and
	/// the mode menu's openedSection all index by that number.
	/// </summary>
	private Section[]			sections;
	private int					currentSectionIndex;
	/// <summary>
	/// Carousel offset handed from AcceptSelection to GetSectionIndex; it is reset to 0 after a
	/// locked selection.
	/// </summary>
	private int					selectedOffset;
	private Coroutine			arrowCoroutine;
	private CanvasGroup			canvasGroup;
	/// <summary>
	/// Set from StoreModeSelect.EnableMouseInput through the MouseInputEnabled property; it gates
	/// the cursor handlers and whether the dialog takes pointer input.
	/// </summary>
	private bool				mouseInputEnabled = true;

	public enum SECTION
	{
		weapon,
		bomb,
		utility
	}

	/// <summary>
	/// Per-section view state plus the UI references found for that section in Initialize.
	/// </summary>
	public class Section
	{
		public SECTION						type;
		public RectTransform				container;
		public CanvasGroup					canvasGroup;
		public Image[]						icons;
		/// <summary>
		/// Index into equipmentData of the item under the cursor, wrapped into [0, optionCount) by
		/// Mathf.Repeat.
		/// </summary>
		public int							selectedIndex;
		/// <summary>
		/// Comes from the suppliers in Initialize, not from equipmentData, and is the modulus for
		/// every wrap.
		/// </summary>
		public int							optionCount;
		public Animator						selectAnimation;
		public Text							equipmentName;
		public Text							equipmentDetail;
		public List<EquipmentData>			equipmentData;
		public Button						leftArrow;
		public Button						rightArrow;
		public Panel						unlockPanel;
		/// <summary>
		/// Only bomb and utility sections set this; for weapons it stays null, and UpdateSelection
		/// checks for that.
		/// </summary>
		public GameObject					activateInputPrompt;
		public DISCOUNT_TYPE				discountType;

		public Section(SECTION aType)
		{
			type = aType;
		}

		public void SetupContainer(GameObject aEquipDialog, string aSectionName, Image[] aIcons, string aSelectName, DISCOUNT_TYPE aDiscountType, int aOptionCount)
		{
			// Expects a child named aSectionName and a sibling select object under the dialog;
			// FindChild searches direct children only.
			container = (RectTransform)aEquipDialog.transform.FindChild(aSectionName);
			selectAnimation = aEquipDialog.transform.FindChild(aSelectName).GetComponent<Animator>();
			icons = aIcons;
			discountType = aDiscountType;
			optionCount = aOptionCount;
		}

		/// <summary>
		/// Expects each icon to have a direct child named "Lock".
		/// </summary>
		public void DisplayLock(int aIconIndex, bool aDisplay)
		{
			icons[aIconIndex].transform.FindChild("Lock").gameObject.SetActive(aDisplay);
		}
	}

	[System.Serializable]
	public class Panel
	{
		public GameObject	container;
		public Text			costField;
		public Animator		spriteAnimator;

		public Panel (GameObject aPanelField)
		{
			container = aPanelField;
			costField = aPanelField.transform.FindChild("Cost").GetComponent<Text>();
			spriteAnimator = aPanelField.GetComponent<Animator>();
		}
	}

	public Section[] Sections
	{
		get
		{
			return sections;
		}
	}

	public bool MouseInputEnabled
	{
		get { return mouseInputEnabled; }
		set { mouseInputEnabled = value; }
	}

	public override List<string> SetupTransitionKeys()
	{
		List<string> key = new List<string>();
		key.Add("GoBack");
		return key;
	}

	public override void Initialize()
	{
		// Also hides the dialog, so nothing shows or takes clicks until DoEnable.
		base.Initialize();

		sections = new Section[3];
		for (int i = 0; i < sections.Length; i++)
		{
			Section section = new Section((SECTION)i);
			switch (section.type)
			{
					case SECTION.weapon:
						// Weapon and bomb counts come from the weapon supplier filtered by type,
						// while utility takes the utility supplier's whole list.
						int optionCount = omniUI.WeaponSupplier.equipmentData.FindAll(e => e.equipmentType == EQUIPMENT_TYPE.weapon).Count;
						section.SetupContainer(equipDialog, "Weapon", weaponIcons, "WeaponSelect", DISCOUNT_TYPE.weapon, optionCount);
					break;

					case SECTION.bomb:
						int otherOptionCount = omniUI.WeaponSupplier.equipmentData.FindAll(e => e.equipmentType == EQUIPMENT_TYPE.bomb).Count;
						section.SetupContainer(equipDialog, "Bomb", bombIcons, "BombSelect", DISCOUNT_TYPE.bomb, otherOptionCount);
						section.activateInputPrompt = section.container.FindChild("Equipment Input Prompt").gameObject;
					break;

					case SECTION.utility:
						section.SetupContainer(equipDialog, "Utility", utilityIcons, "UtilitySelect", DISCOUNT_TYPE.utility, omniUI.UtilitySupplier.equipmentData.Count);
						section.activateInputPrompt = section.container.FindChild("Equipment Input Prompt").gameObject;
					break;
			}

			section.canvasGroup = section.container.GetComponent<CanvasGroup>();
			section.unlockPanel = new Panel(section.container.FindChild("UnlockPanel").gameObject);
			section.equipmentName = section.container.FindChild("Equipment Name").GetComponent<Text>();
			section.equipmentDetail = section.container.FindChild("Equipment Detail").GetComponent<Text>();
			section.leftArrow = section.container.FindChild("Left Arrow").GetComponent<Button>();
			section.rightArrow = section.container.FindChild("Right Arrow").GetComponent<Button>();
			sections[i] = section;
		}

		canvasGroup = equipDialog.GetComponent<CanvasGroup>();
		canvasGroup.alpha = 0;
		canvasGroup.interactable = false;
		canvasGroup.blocksRaycasts = false;
	}

	public override void DoEnable()
	{
		omniUI.PlayerDescription.CanInput = false;

		// The flag lives on the shared controller, so the lists are filled once, and re-enabling
		// keeps the lists and the selectedIndex values stored in them.
		if (!omniUI.equipmentLoaded)
		{
			omniUI.equipmentLoaded = true;
			foreach (Section section in sections)
				section.equipmentData = new List<EquipmentData>();

			foreach (EquipmentData equipment in omniUI.AllEquipmentData)
			{
				switch (equipment.equipmentType)
				{
					case EQUIPMENT_TYPE.weapon:
						sections[0].equipmentData.Add(equipment);
					break;

					case EQUIPMENT_TYPE.bomb:
						sections[1].equipmentData.Add(equipment);
					break;

					case EQUIPMENT_TYPE.utility:
						sections[2].equipmentData.Add(equipment);
					break;
				}
			}
		}

		// A negative openedSection leaves the previous section and selection untouched.
		if (omniUI.openedSection >= 0)
		{
			currentSectionIndex = omniUI.openedSection;
			// FindIndex gives -1 if no name matches; the wrap in UpdateSelection then moves it to
			// the last option, e.g. -1 with 4 options becomes 3.
			sections[currentSectionIndex].selectedIndex = sections[currentSectionIndex].equipmentData.FindIndex(e => e.equipmentName == omniUI.PlayerDescription.Profile.GetActiveEquipmentData(currentSectionIndex).EquipmentName);

			switch (sections[currentSectionIndex].type)
			{
					case SECTION.weapon:
						SetupSection(sections[0]);
					break;
					case SECTION.bomb:
						SetupSection(sections[1]);
					break;
					case SECTION.utility:
						SetupSection(sections[2]);
					break;
			}

			UpdateSelection(0);
		}

		canvasGroup.alpha = 1f;
		// Visibility always returns, but pointer interaction returns only when mouse input is on.
		if (mouseInputEnabled)
		{
			canvasGroup.interactable = true;
			canvasGroup.blocksRaycasts = true;
		}
	}

	/// <summary>
	/// Reads currentSectionIndex rather than its argument, so callers must set that index first. It
	/// blocks raycasts on all sections, then re-enables them only on the one shown.
	/// </summary>
	public void SetupSection(Section aSectionToSwitchTo)
	{
		foreach (Section section in sections)
		{
			section.canvasGroup.blocksRaycasts = false;
		}

		ResetArrows();
		UpdateSelection(0);

		// Clearing a Hide queued by DoDisable stops it firing after Display and hiding the section
		// again.
		sections[currentSectionIndex].container.GetComponent<Animator>().ResetTrigger("Hide");
		sections[currentSectionIndex].container.GetComponent<Animator>().SetTrigger("Display");
		sections[currentSectionIndex].canvasGroup.blocksRaycasts = true;
	}

	public override void DoAction()
	{
		if (!omniUI.PlayerDescription.CanInput)
			return;

		float input = InputUtilities.GetMenuInput(MENU_DIRECTION.horizontal, omniUI.PlayerDescription.InputDevice, false);
		// Key repeat: a move zeroes the delay, holding the stick adds frame time until it reaches
		// inputDelay, which steps again. Releasing sets the delay to full so the next push acts at
		// once. The 0.1 thresholds ignore small stick drift.
		if (omniUI.currentInputDelay >= omniUI.inputDelay)
		{
			if (arrowCoroutine != null)
			{
				// Stopping the old arrow flash and restoring both arrows' disabled sprites leaves
				// only the newly pressed arrow highlighted.
				StopCoroutine(arrowCoroutine);
				ResetArrows();
			}
			if (input > 0.1f)
			{
				arrowCoroutine = StartCoroutine(ToggleArrow(sections[currentSectionIndex].rightArrow, 1));
				omniUI.currentInputDelay = 0;
			}
			else if (input < -0.1f)
			{
				arrowCoroutine = StartCoroutine(ToggleArrow(sections[currentSectionIndex].leftArrow, -1));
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

		// The else-if chain acts on at most one button per frame, with purchase first.
		if (omniUI.Input.GetButtonUp("mInteract"))
		{
			PurchaseSelection();
		}
		else if (omniUI.Input.GetButtonUp("mAccept"))
		{
			AcceptSelection(0);
		}
		else if (omniUI.Input.GetButtonUp("mBack"))
		{
			parentStateMachine.ReceiveMessage("GoBack");
		}
	}

	public void UpdateSelectionByCursor(ObjectIdentifier aIdentifier)
	{
		if (mouseInputEnabled)
			NetMsg.SendInterfaceType(omniUI.PlayerDescription.InputDevice, aIdentifier.ID, 2);
	}

	public void UpdateSelection(int aDirection)
	{
		AudioController.PlayOneShot("event:/UI/BTN_Highlight", transform.position);

		// Mathf.Repeat wraps both ways, e.g. index 3 + 1 with 4 options gives 0, and 0 - 1 gives
		// 3.
		sections[currentSectionIndex].selectedIndex = (int)Mathf.Repeat(sections[currentSectionIndex].selectedIndex + aDirection, sections[currentSectionIndex].optionCount);

		// Centres the selection: with 5 icons the buffer is 2, and with selectedIndex 0 and 4
		// options the slots show items 2, 3, 0, 1, 2. The middle slot holds the selection, and
		// items repeat when there are fewer options than slots.
		int bufferIndex = Mathf.FloorToInt(sections[currentSectionIndex].icons.Length / 2);
		for (int iIndex = 0; iIndex < sections[currentSectionIndex].icons.Length; iIndex++)
		{
			int searchIndex = (int)Mathf.Repeat(sections[currentSectionIndex].selectedIndex - bufferIndex + iIndex, sections[currentSectionIndex].optionCount);
			EquipmentData equipment = sections[currentSectionIndex].equipmentData[searchIndex];
			if (sections[currentSectionIndex].selectedIndex == searchIndex)
			{
				sections[currentSectionIndex].equipmentName.text = equipment.displayName;
				sections[currentSectionIndex].equipmentDetail.text = equipment.details[0];

				if (equipment.unlocked)
				{
					switch (equipment.equipmentType)
					{
						case EQUIPMENT_TYPE.weapon:
							// Starts with the last level and takes the first unpurchased one
							// instead. If every level is bought, the last level's purchased flag
							// is true and the panel reads "Fully Upgraded".
							EquipmentLevelData levelStat = equipment.equipmentLevelData[equipment.equipmentLevelData.Length-1];
							for (int jIndex = 0; jIndex < equipment.equipmentLevelData.Length; jIndex++)
							{
								if (equipment.equipmentLevelData[jIndex].purchased == false)
								{
									levelStat = equipment.equipmentLevelData[jIndex];
									break;
								}
							}

							sections[currentSectionIndex].unlockPanel.container.SetActive(false);
							upgradePanel.container.SetActive(true);
							if (levelStat.purchased)
							{
								upgradePanel.costField.text = "Fully Upgraded";
								upgradePanel.spriteAnimator.SetTrigger("Level 3");
							}
							else
							{
								upgradePanel.costField.text = "UPGRADE for " + omniUI.GetPriceWithDiscount(levelStat, sections[currentSectionIndex].discountType);
								upgradePanel.spriteAnimator.SetTrigger("Level " + (levelStat.level-1)); // offset to match the weapon icons of levels
							}

						break;

						case EQUIPMENT_TYPE.bomb:
						case EQUIPMENT_TYPE.utility:
							sections[currentSectionIndex].unlockPanel.container.SetActive(false);
						break;
					}
				}
				else
				{
					sections[currentSectionIndex].unlockPanel.costField.text = "UNLOCK for " + omniUI.GetPriceWithDiscount(equipment.equipmentLevelData[0], sections[currentSectionIndex].discountType);
					sections[currentSectionIndex].unlockPanel.container.SetActive(true);
					upgradePanel.container.SetActive(false);
				}

				if (sections[currentSectionIndex].activateInputPrompt != null)
					sections[currentSectionIndex].activateInputPrompt.SetActive(equipment.requiresActivation);
			}

			bool isUnlocked = false;
			sections[currentSectionIndex].icons[iIndex].sprite = FindEquipmentIcon(equipment, out isUnlocked);
			sections[currentSectionIndex].DisplayLock(iIndex, !isUnlocked);
		}

		// Refreshes the bank text after a purchase and re-enables input that DoEnable turned off.
		omniUI.bankTextField.text = "Goo - " + omniUI.BankedGoo;
		omniUI.PlayerDescription.CanInput = true;
	}

	public void AcceptSelectionByMouse(ObjectIdentifier aIdentifier)
	{
		if (mouseInputEnabled)
			NetMsg.SendInterfaceType(omniUI.PlayerDescription.InputDevice, aIdentifier.ID, 2);
	}

	/// <summary>
	/// A non-zero offset lets a click on a side icon pick the item that many slots from the centre,
	/// e.g. selectedIndex 3, offset 1 and 4 options gives item 0.
	/// </summary>
	public void AcceptSelection(int aSelectedOffset = 0)
	{
		selectedOffset = aSelectedOffset; // Need to call AcceptSelection through OnClick functions but still need param to get here

		int searchIndex = GetSectionIndex(sections[currentSectionIndex].type);
		EquipmentData equipment = sections[currentSectionIndex].equipmentData[searchIndex];

		if (equipment.unlocked)
		{
			AudioController.PlayOneShot("event:/UI/BTN_Back", transform.position);
			omniUI.SetEquipment(equipment, true);
			parentStateMachine.ReceiveMessage("GoBack");
		}
		else
		{
			// Only the centred item plays the invalid animation; clicking a locked side item does
			// nothing.
			if (selectedOffset == 0)
				omniUI.GetMenu(MODE_TYPE.equipment, false).menuAnimator.SetTrigger("Invalid Selection");
			selectedOffset = 0;
		}
	}

	public void PurchaseSelectionByMouse(ObjectIdentifier aIdentifier)
	{
		if (mouseInputEnabled)
			NetMsg.SendInterfaceType(omniUI.PlayerDescription.InputDevice, aIdentifier.ID, 2);
	}

	public void PurchaseSelection()
	{
		Section currentSection = sections[currentSectionIndex];
		// Buys the centred item only and ignores selectedOffset. It picks the same next level as
		// UpdateSelection, so the price charged matches the one shown.
		EquipmentData equipment = currentSection.equipmentData[currentSection.selectedIndex];
		EquipmentLevelData levelStat = equipment.equipmentLevelData[equipment.equipmentLevelData.Length-1];

		for (int iIndex = 0; iIndex < equipment.equipmentLevelData.Length; iIndex++)
		{
			if (equipment.equipmentLevelData[iIndex].purchased == false)
			{
				levelStat = equipment.equipmentLevelData[iIndex];
				break;
			}
		}

		int cost = omniUI.GetPriceWithDiscount(levelStat, currentSection.discountType);

		bool success = omniUI.BuyEquipment(equipment, levelStat, cost);
		if (success)
		{
			// UpdateSelection runs before SetEquipment so the icons and panels show the new
			// unlocked or upgraded state.
			sections[currentSectionIndex].selectAnimation.SetTrigger("Display");
			UpdateSelection(0);
			omniUI.SetEquipment(equipment, false);
			omniUI.PlayerDescription.Profile.UnlockCodexEntry(equipment.displayName);
		}
	}

	private int GetSectionIndex(SECTION aSection)
	{
		int index = 0;
		// The offset applies only when the asked-for section is the one on screen; other sections
		// use their plain selectedIndex.
		int offset = sections[currentSectionIndex].type == aSection ? selectedOffset : 0;

		switch (aSection)
		{
			case SECTION.weapon:
				index = (int)Mathf.Repeat(sections[0].selectedIndex + offset , sections[0].optionCount);
			break;

			case SECTION.bomb:
				index = (int)Mathf.Repeat(sections[1].selectedIndex + offset, sections[1].optionCount);
			break;

			case SECTION.utility:
				index = (int)Mathf.Repeat(sections[2].selectedIndex + offset, sections[2].optionCount);
			break;
		}

		return index;
	}

	private IEnumerator ToggleArrow(Button aArrow, int aDirection)
	{
		// StartCoroutine runs this body at once up to the yield, so the selection changes in the
		// same frame. The pressed sprite stays until ResetArrows.
		UpdateSelection(aDirection);

		aArrow.image.sprite = aArrow.spriteState.pressedSprite;
		yield return null;
	}

	private Sprite FindEquipmentIcon(EquipmentData aEquipmentData, out bool aIsUnlocked)
	{
		aIsUnlocked = aEquipmentData.unlocked;
		ICON_TYPE iconType = ICON_TYPE.inactive;
		if (aIsUnlocked == true)
			iconType = ICON_TYPE.selected;

		// Unlocked items use the selected icon and locked items the inactive one; the out flag
		// drives the lock overlay.
		return aEquipmentData.icons.GetIconType(iconType);
	}

	private void ResetArrows()
	{
		sections[currentSectionIndex].leftArrow.image.sprite = sections[currentSectionIndex].leftArrow.spriteState.disabledSprite;
		sections[currentSectionIndex].rightArrow.image.sprite = sections[currentSectionIndex].rightArrow.spriteState.disabledSprite;
	}

	public override void DoDisable()
	{
		// Hides only the current section, since only one is displayed at a time.
		sections[currentSectionIndex].container.GetComponent<Animator>().SetTrigger("Hide");
		sections[currentSectionIndex].canvasGroup.blocksRaycasts = false;

		canvasGroup.alpha = 0;
		canvasGroup.interactable = false;
		canvasGroup.blocksRaycasts = false;
	}
}
