/*
 * Drives a customization screen where a player steps through colours, insignias and skins, one
 * section at a time, with the look previewed live. Initialize builds the three Section records
 * from the dialog's children. DoEnable loads the selected and original indexes from the profile
 * and opens the section named by omniUI.openedSection. DoAction turns horizontal input into
 * UpdateSelection calls, and turns accept or back into AcceptSelection or RevertSelection, both
 * ending in a "GoBack" message. All methods share the sections array and currentSectionIndex, and
 * the colour section's option count depends on the selected skin, so it is recomputed whenever the
 * skin may change.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class JumperCustomizationSelect : State {

    // UI Values
    [SerializeField] private OmniUIController omniUI;

    [SerializeField] private LoadoutUIController loadoutUI;

    /// <summary>
    /// Initialize looks up this dialog's children by name ("Color", "Icon", "Skin" and their
    /// "...Select" animators), and its CanvasGroup shows or hides the whole screen.
    /// </summary>
    [SerializeField] private GameObject customizationDialog;
    /// <summary>
    /// Icon strips for each section; a strip's length sets how many options are shown around the
    /// selection, and its middle slot holds the selected option.
    /// </summary>
    [SerializeField] private Image[] colorIcons;
    [SerializeField] private Image[] insigniaIcons;
    [SerializeField] private Image[] skinIcons;
    /// <summary>
    /// Lock caption and requirement text, shown only while the centred option is locked and its
    /// requirements are unmet.
    /// </summary>
    [SerializeField] private Text lockTextField;
    [SerializeField] private Text lockDescriptionField;

    // Internal Values
    public struct Section {
		/// <summary>
		/// Section is a struct, so changes must be written through sections[i]; a copy, such as a
		/// foreach variable, only shares its reference-type fields like canvasGroup.
		/// </summary>
		public SECTION type;

		public RectTransform container;
		public CanvasGroup canvasGroup;

		public Image[] icons;

		/// <summary>
		/// selectedIndex is the option in the centre of the strip, originalIndex is the profile's
		/// value at DoEnable for RevertSelection, and optionCount is the wrap length passed to
		/// Mathf.Repeat.
		/// </summary>
		public int selectedIndex;
        public int originalIndex;
		public int optionCount;

		public Animator selectAnimation;
        public Button leftArrow;
        public Button rightArrow;

		/// <summary>
		/// Takes a strip slot position, not an option index, and toggles that icon's child named
		/// "Lock".
		/// </summary>
		public void DisplayLock(int aIconIndex, bool aDisplay) {
			icons[aIconIndex].transform.FindChild("Lock").gameObject.SetActive(aDisplay);
		}
    }

    /// <summary>
    /// Collects the Image, Animator and CanvasGroup on a panel object plus the Text on its child
    /// named "Cost"; without that child the constructor throws.
    /// </summary>
    public struct Panel {
        public Image panel;
        public Text costField;
        public Animator spriteAnimator;
        public CanvasGroup canvasGroup;

        public Panel(GameObject aPanelField) {
            panel = aPanelField.GetComponent<Image>();
            costField = aPanelField.transform.FindChild("Cost").GetComponent<Text>();
            spriteAnimator = aPanelField.GetComponent<Animator>();
            canvasGroup = aPanelField.GetComponent<CanvasGroup>();
        }
    }

    /// <summary>
    /// The values 0, 1 and 2 double as indexes into sections, because Initialize casts its loop
    /// counter to SECTION, so the order here must match.
    /// </summary>
    public enum SECTION {
		color,
		icon,
		skin
	}

    /// <summary>
    /// Set from the mode-select screen's EnableMouseInput; it gates both the dialog's clickability
    /// and the forwarding of mouse events.
    /// </summary>
    private bool mouseInputEnabled = true;
    public bool MouseInputEnabled {
        get { return mouseInputEnabled; }
        set { mouseInputEnabled = value; }
    }

    private Section[] sections;
    private int currentSectionIndex;
    private int selectedOffset;
    CanvasGroup canvasGroup;

    /// <summary>
    /// Handles of running coroutines, kept so that a new request can stop the pending one first.
    /// </summary>
    private Coroutine updateSkinCoroutine;
    private Coroutine doorCoroutine;
    private Coroutine arrowCoroutine;

    private PlayerPaletteController jumperPaletteController;

    /// <summary>
    /// "GoBack" is the only message this state sends its parent.
    /// </summary>
    public override List<string> SetupTransitionKeys() {
        List<string> transitions = new List<string>();
        transitions.Add("GoBack");
        return transitions;
    }

    /// <summary>
    /// Builds the three sections in SECTION order, finding each container, icon strip, select
    /// animator and arrow buttons by child name, then hides the dialog until DoEnable.
    /// </summary>
    public override void Initialize() {
        base.Initialize();
        // Set up panels
        sections = new Section[3];

        for (int i = 0; i < 3; i++) {
			sections[i].type = (SECTION)i;
			switch (sections[i].type) {
				case SECTION.color:
					sections[i].container = (RectTransform)customizationDialog.transform.FindChild("Color");
					sections[i].icons = colorIcons;
					sections[i].selectAnimation = customizationDialog.transform.FindChild("ColorSelect").GetComponent<Animator>();
					// Palette count depends on the selected skin, read from sections[2] before its
					// own setup runs, so at this point it is skin index 0; DoEnable and
					// UpdateSelection set it again for the selected skin.
					sections[i].optionCount = omniUI.SkinSupplier.skins[sections[2].selectedIndex].palettes.Length;
					break;
				case SECTION.icon:
					sections[i].container = (RectTransform)customizationDialog.transform.FindChild("Icon");
					sections[i].icons = insigniaIcons;
					sections[i].selectAnimation = customizationDialog.transform.FindChild("IconSelect").GetComponent<Animator>();
					sections[i].optionCount = omniUI.SkinSupplier.Insignias.Length;
					break;
				case SECTION.skin:
					sections[i].container = (RectTransform)customizationDialog.transform.FindChild("Skin");
					sections[i].icons = skinIcons;
					sections[i].selectAnimation = customizationDialog.transform.FindChild("SkinSelect").GetComponent<Animator>();
					sections[i].optionCount = omniUI.SkinSupplier.skins.Length;
					break;
			}

			// Every container needs a CanvasGroup and children named "Left Arrow" and "Right
			// Arrow".
			sections[i].canvasGroup = sections[i].container.GetComponent<CanvasGroup>();

			sections[i].leftArrow = sections[i].container.FindChild("Left Arrow").GetComponent<Button>();
			sections[i].rightArrow = sections[i].container.FindChild("Right Arrow").GetComponent<Button>();
		}

        // Starts invisible and unclickable; DoEnable shows it.
        canvasGroup = customizationDialog.GetComponent<CanvasGroup>();
        canvasGroup.alpha = 0;
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
    }

    public override void DoEnable() {
        // DoAction returns early while CanInput is false, so input is blocked while the selection
        // state is rebuilt and allowed again at the end.
        omniUI.PlayerDescription.CanInput = false;

        jumperPaletteController = omniUI.PlayerDescription.Player.GetComponent<PlayerPaletteController>();

        // we have to do this regardless, sometimes
        // the player doesn't have a skin, like after
        // a new install
        sections[2].selectedIndex = 0;
        if(!String.IsNullOrEmpty(omniUI.PlayerDescription.Profile.skin)) {
            sections[2].selectedIndex = omniUI.SkinSupplier.GetSkinIndex(omniUI.PlayerDescription.Profile.skin);
        }
        // Palette count is per skin, so it can only be set once the skin index is known.
        sections[0].optionCount = omniUI.SkinSupplier.skins[sections[2].selectedIndex].palettes.Length;

        string[] splitData;
        sections[0].selectedIndex = 0;
        if(!String.IsNullOrEmpty(omniUI.PlayerDescription.Profile.color)) {
            // The stored colour is four slash-separated floats, read as r, g, b and a.
            splitData = omniUI.PlayerDescription.Profile.color.Split('/');
            Color storedColor = new Color(float.Parse(splitData[0]), float.Parse(splitData[1]), float.Parse(splitData[2]), float.Parse(splitData[3]));
            // Exact Color equality; if no palette matches, the first is taken, as the profile's
            // look falls back to it.
            sections[0].selectedIndex = Mathf.Max(0, Array.FindIndex(omniUI.SkinSupplier.skins[sections[2].selectedIndex].palettes,p => storedColor == p.primaryColor));
        }

        // Matched by the insignia's PlayerIcon name; a name that matches nothing gives -1, which
        // is raised to 0.
        if(!String.IsNullOrEmpty(omniUI.PlayerDescription.Profile.icon)) {
            sections[1].selectedIndex = Mathf.Max(0, Array.FindIndex(omniUI.SkinSupplier.Insignias, icon => {
                return omniUI.PlayerDescription.Profile.icon == icon.PlayerIcon.name;
            }));
        }

        // Snapshot for RevertSelection, taken after all three indexes are loaded.
        sections[0].originalIndex = sections[0].selectedIndex;
        sections[1].originalIndex = sections[1].selectedIndex;
        sections[2].originalIndex = sections[2].selectedIndex;

        // openedSection is set by the mode-select screen's OpenMenu, and a negative value opens no
        // section; each type sits at its own index, so the switch picks
        // sections[currentSectionIndex].
        if (omniUI.openedSection >= 0) {
            currentSectionIndex = omniUI.openedSection;

            switch (sections[currentSectionIndex].type) {
			case SECTION.color:
				SetupSection(sections[0]);
				break;

			case SECTION.icon:
				SetupSection(sections[1]);
				break;

			case SECTION.skin:
				SetupSection(sections[2]);
				break;
			}

            UpdateSelection(0);
        }

        // The dialog becomes visible either way but takes clicks only when mouse input is enabled.
        canvasGroup.alpha = 1;
        if (mouseInputEnabled) {
            canvasGroup.interactable = true;
            canvasGroup.blocksRaycasts = true;
        }
        // An accept offset left from a previous visit would shift GetSectionIndex, so it is
        // cleared.
        selectedOffset = 0;
        omniUI.PlayerDescription.CanInput = true;
    }

    /// <summary>
    /// Input repeats while held. Once currentInputDelay reaches omniUI.inputDelay, a push past 0.1
    /// moves one step and restarts the delay. Releasing the stick sets the delay to full, so the
    /// next push acts at once; otherwise held time accumulates. With inputDelay 0.3, holding right
    /// steps about every 0.3 seconds.
    /// </summary>
    public override void DoAction() {
        if (!omniUI.PlayerDescription.CanInput) { return; }

        float horizontalInput = InputUtilities.GetMenuInput(MENU_DIRECTION.horizontal, omniUI.PlayerDescription.InputDevice, false);


        if (omniUI.currentInputDelay >= omniUI.inputDelay) {
            // The pressed arrow sprite from the last step is cleared each time the delay has
            // elapsed, before any new arrow is pressed.
            if (arrowCoroutine != null) {
                StopCoroutine(arrowCoroutine);

                ResetArrows();
            }

            if (horizontalInput > 0.1f) {
                arrowCoroutine = StartCoroutine(ToggleArrow(sections[currentSectionIndex].rightArrow));


                UpdateSelection(+1);
                omniUI.currentInputDelay = 0;
            } else if (horizontalInput < -0.1f) {
                arrowCoroutine = StartCoroutine(ToggleArrow(sections[currentSectionIndex].leftArrow));
                UpdateSelection(-1);
                omniUI.currentInputDelay = 0;
            }	
		}
		else if(horizontalInput == 0){
			omniUI.currentInputDelay = omniUI.inputDelay;
		}
		else{
			omniUI.currentInputDelay += NetTime.deltaTime;
		}

        // Back undoes the preview before leaving; accept leaves only if the option is unlocked.
        if(omniUI.Input.GetButtonUp("mAccept")) {
            AcceptSelection();
        } else if(omniUI.Input.GetButtonUp("mBack")) {
            RevertSelection();
            parentStateMachine.ReceiveMessage("GoBack");
        }
    }

    /// <summary>
    /// Clicks are not applied here; they are sent as a network interface message carrying the
    /// clicked object's ID, and only while mouse input is enabled.
    /// </summary>
    public void UpdateSelectionByMouse(ObjectIdentifier aIdentifier) {
        if(mouseInputEnabled) {
            NetMsg.SendInterfaceType(omniUI.PlayerDescription.InputDevice, aIdentifier.ID, 2);
        }
    }

    /// <summary>
    /// Steps the open section by aDirection (0 just redraws), refills its icon strip and previews
    /// the result.
    /// </summary>
    public void UpdateSelection(int aDirection) {

        AudioController.PlayOneShot("event:/UI/BTN_Highlight", gameObject.transform.position);

        // Mathf.Repeat wraps in both directions: index 0, direction -1 and 5 options give 4.
        sections[currentSectionIndex].selectedIndex = (int)Mathf.Repeat(sections[currentSectionIndex].selectedIndex + aDirection, sections[currentSectionIndex].optionCount);
        // Recomputed after the step because stepping the skin changes how many palettes exist; the
        // colour index itself is not clamped, and GetSectionIndex wraps it instead, so index 6
        // with 4 palettes reads as 2.
        sections[0].optionCount = omniUI.SkinSupplier.skins[sections[2].selectedIndex].palettes.Length;

        // Slot i shows option selectedIndex - halfCount + i, wrapped. With 5 icons halfCount is 2,
        // so at index 0 of 5 options the slots show 3, 4, 0, 1, 2, and slot 2 holds the selection.
        int halfCount = Mathf.FloorToInt(sections[currentSectionIndex].icons.Length / 2);
        for (int i = 0; i < sections[currentSectionIndex].icons.Length; i++) {
            int optionIndex = (int) Mathf.Repeat(sections[currentSectionIndex].selectedIndex - halfCount + i, sections[currentSectionIndex].optionCount);
            LockEquipmentData lockData = null;
            switch (sections[currentSectionIndex].type) {
			case SECTION.color:
                    PlayerPalette playerPalette = omniUI.SkinSupplier.GetPalette(sections[2].selectedIndex, optionIndex);
                    sections[currentSectionIndex].icons[i].sprite = playerPalette.colorIcon;
                    break;

			case SECTION.icon:
                    SkinSupplier.Insignia insignia = omniUI.SkinSupplier.Insignias[optionIndex];
                    sections[currentSectionIndex].icons[i].sprite = insignia.LoadoutIcon;

                    lockData = insignia.LockData;
                    break;

			case SECTION.skin:
                    Skin skin = omniUI.SkinSupplier.GetSkin(optionIndex);
                    sections[currentSectionIndex].icons[i].sprite = skin.icon;

                    lockData = skin.LockData;
                    break;
			}

            // Colours carry no lock data, so their strip hides the lock text; in the other
            // sections each slot shows its own lock overlay and the centre slot drives the lock
            // text.
            if (lockData != null) {
                sections[currentSectionIndex].DisplayLock(i, lockData.Locked && !AreRequirementsMet(lockData));
                if (i == halfCount) {
                    DisplayLockText(lockData);
                }
            } else {
                lockTextField.gameObject.SetActive(false);
                lockDescriptionField.gameObject.SetActive(false);
            }
        }

        // Palette for the current skin and colour, including the accept offset when the colour
        // section is open.
        PlayerPalette selectedPalette = omniUI.SkinSupplier.GetPalette(sections[2].selectedIndex, GetSectionIndex(SECTION.color));

        // A skin change closes the door and swaps the look half a second later. Pending swaps and
        // door openings are restarted rather than stacked, so quick steps apply only the last
        // skin. The door is closed only on a real step, and only when no reopen is pending.
        if (sections[currentSectionIndex].type == SECTION.skin) {
            if (doorCoroutine != null) {
                StopCoroutine(doorCoroutine);
            } else if(aDirection != 0) {
                loadoutUI.OpenDoor(false);
            }

            doorCoroutine = StartCoroutine(OpenDoor());

            if (updateSkinCoroutine != null) {
                StopCoroutine(updateSkinCoroutine);
            }
            updateSkinCoroutine = StartCoroutine(ChangeSkin(selectedPalette, sections[1].selectedIndex));
        } else {
            SetJumperCustomization(selectedPalette);
        }
    }

    /// <summary>
    /// Applies the palette and insignia to both the on-screen jumper and the player description;
    /// with no palette given, it looks one up from the current skin and colour indexes, offsets
    /// included.
    /// </summary>
    private void SetJumperCustomization(PlayerPalette aPalette = null) {
        int colorSectionIndex = GetSectionIndex(SECTION.color);
        int iconSectionIndex = GetSectionIndex(SECTION.icon);
        int skinSectionIndex = GetSectionIndex(SECTION.skin);

        if(aPalette == null) {
            aPalette = omniUI.SkinSupplier.GetPalette(skinSectionIndex, colorSectionIndex);
        }
        jumperPaletteController.SwapPalette(aPalette, omniUI.SkinSupplier.Insignias[iconSectionIndex].PlayerIcon);

        omniUI.PlayerDescription.SetSkin(aPalette, omniUI.SkinSupplier.Insignias[iconSectionIndex].PlayerIcon);

        omniUI.PlayerDescription.PlayerSharedData.IdleInDirection(2, true, true, false);
    }

    public void AcceptSelectionByMouse(ObjectIdentifier aIdentifier) {
        if(mouseInputEnabled) {
            NetMsg.SendInterfaceType(omniUI.PlayerDescription.InputDevice, aIdentifier.ID, 2);
        }
    }

    /// <summary>
    /// aSelectedOffset picks an option relative to the centre: centre 4, offset 2 and 5 options
    /// give 1. A locked choice clears the offset and keeps the screen open; an unlocked one is
    /// applied, reported to omniUI and leaves via "GoBack".
    /// </summary>
    public void AcceptSelection(int aSelectedOffset = 0) {
        selectedOffset = aSelectedOffset;
        int selectedIndex = GetSectionIndex(sections[currentSectionIndex].type);
        if(IsSelectionUnlocked(selectedIndex)) {
            SetJumperCustomization();
            omniUI.SetCustomization(sections[currentSectionIndex].type, selectedIndex);
            sections[currentSectionIndex].selectAnimation.SetTrigger("Display");
            AudioController.PlayOneShot("event:/UI/BTN_Back", gameObject.transform.position);
            parentStateMachine.ReceiveMessage("GoBack");
        } else {
            selectedOffset = 0;
        }
        
    }

    /// <summary>
    /// Returns a section's wrapped index; selectedOffset is added only for the section that is
    /// open.
    /// </summary>
    private int GetSectionIndex(SECTION aSection) {
        int value = 0;
        int additionalOffset = (sections[currentSectionIndex].type == aSection) ? selectedOffset : 0;
        switch(aSection) {
        case SECTION.color:
            value = (int)Mathf.Repeat(sections[0].selectedIndex + additionalOffset, sections[0].optionCount);
            break;
        case SECTION.icon:
            value = (int)Mathf.Repeat(sections[1].selectedIndex + additionalOffset, sections[1].optionCount);
            break;
        case SECTION.skin:
            value = (int)Mathf.Repeat(sections[2].selectedIndex + additionalOffset, sections[2].optionCount);
            break;
        }
        return value;
    }

    /// <summary>
    /// Colours have no lock data and always pass; icons and skins pass if they have no lock data,
    /// are not locked, or the profile's stats meet the requirements.
    /// </summary>
    private bool IsSelectionUnlocked(int aSelectedIndex) {
        LockEquipmentData lockData = null;
        switch (sections[currentSectionIndex].type) {
		case SECTION.color:
			break;

		case SECTION.icon:
                lockData = omniUI.SkinSupplier.Insignias[aSelectedIndex].LockData;
                break;

		case SECTION.skin:
                lockData = omniUI.SkinSupplier.GetSkin(aSelectedIndex).LockData;
                break;
		}
        return (lockData == null || !lockData.Locked || AreRequirementsMet(lockData));
    }

    private bool AreRequirementsMet(LockEquipmentData aLockData) {
        return aLockData.AreRequirementsMet(omniUI.PlayerDescription.Profile.Stats);
    }

    /// <summary>
    /// Shows the lock caption only for a locked option whose requirements are unmet. The
    /// description follows the first positive requirement in the order AppID, matches completed,
    /// matches won. The count shown is required minus done, so 10 required and 3 completed gives 7.
    /// </summary>
    private void DisplayLockText(LockEquipmentData aLockData) {
        if(aLockData.Locked && !AreRequirementsMet(aLockData)) {
            if(aLockData.AppID > 0) {
                lockDescriptionField.text = "Kickstarter Backer Reward";
            } else if(aLockData.MatchesCompleted > 0) {
                lockDescriptionField.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("UI-Store-Locked_MatchesCompleted"), aLockData.MatchesCompleted - omniUI.PlayerDescription.Profile.Stats.MissionsCompleted);
            } else if(aLockData.MatchesWon > 0) {
                lockDescriptionField.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("UI-Store-Locked_MatchesWon"), aLockData.MatchesWon - omniUI.PlayerDescription.Profile.Stats.MissionsWon);
            }

            lockTextField.gameObject.SetActive(true);
            lockDescriptionField.gameObject.SetActive(true);
        } else {
            lockTextField.gameObject.SetActive(false);
            lockDescriptionField.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the pressed sprite and ends a frame later without restoring it; ResetArrows puts the
    /// disabled sprite back.
    /// </summary>
    IEnumerator ToggleArrow(Button aArrow) {
        aArrow.image.sprite = aArrow.spriteState.pressedSprite;
        
        yield return null;
    }

	/// <summary>
	/// The palette for the jumper is fixed when the coroutine starts, while the one stored on the
	/// loadout description is read again after the wait.
	/// </summary>
	IEnumerator ChangeSkin(PlayerPalette aPlayerPalette, int aIconIndex) {
		yield return NetWaitFor.Seconds(this,0.5f);

		jumperPaletteController.SwapPalette(aPlayerPalette, omniUI.SkinSupplier.Insignias[aIconIndex].PlayerIcon);

		PlayerPalette setPalette = omniUI.SkinSupplier.GetPalette(sections[2].selectedIndex, GetSectionIndex(SECTION.color));
		loadoutUI.PlayerDescription.palette = setPalette;

		omniUI.PlayerDescription.PlayerSharedData.IdleInDirection(2, true, true, false);
    }

    /// <summary>
    /// Clearing doorCoroutine when done lets UpdateSelection tell whether a reopen is still
    /// pending.
    /// </summary>
    IEnumerator OpenDoor() {
        yield return NetWaitFor.Seconds(this,0.5f);
        loadoutUI.OpenDoor(true);
        doorCoroutine = null;
    }

	/// <summary>
	/// Acts on sections[currentSectionIndex], which must already be set; after all sections stop
	/// taking raycasts, only that one takes them again.
	/// </summary>
	public void SetupSection(Section aSectionToSwitchTo) {
		foreach (Section section in sections) {
			// Writing through the foreach copy works here because canvasGroup refers to the
			// component itself.
			section.canvasGroup.blocksRaycasts = false;
		}

        ResetArrows();
        UpdateSelection(0);

		// Clearing a pending Hide trigger keeps it from firing after Display.
		sections[currentSectionIndex].container.GetComponent<Animator>().ResetTrigger("Hide");
		sections[currentSectionIndex].container.GetComponent<Animator>().SetTrigger("Display");

		sections[currentSectionIndex].canvasGroup.blocksRaycasts = true;
	}

    private void ResetArrows() {
        sections[currentSectionIndex].leftArrow.image.sprite = sections[currentSectionIndex].leftArrow.spriteState.disabledSprite;
        sections[currentSectionIndex].rightArrow.image.sprite = sections[currentSectionIndex].rightArrow.spriteState.disabledSprite;
    }

	private void RevertSelection() {
		// A skin swap still waiting would put the previewed look back after the revert; with
		// nothing to revert it is left to run, since it then puts the original skin back.
		if (updateSkinCoroutine != null && sections[currentSectionIndex].originalIndex != sections[currentSectionIndex].selectedIndex) { StopCoroutine(updateSkinCoroutine); }
		// Only the open section is compared, but all three original indexes are restored together
		// on the loadout description and the jumper.
		if (sections[currentSectionIndex].originalIndex != sections[currentSectionIndex].selectedIndex) {
			PlayerPalette newPlayerPalette = omniUI.SkinSupplier.GetPalette(sections[2].originalIndex, sections[0].originalIndex);
			loadoutUI.PlayerDescription.palette = newPlayerPalette;
			loadoutUI.PlayerDescription.icon = omniUI.SkinSupplier.Insignias[sections[1].originalIndex].PlayerIcon;
			
			jumperPaletteController.SwapPalette(newPlayerPalette, loadoutUI.PlayerDescription.icon);
			
			omniUI.PlayerDescription.PlayerSharedData.IdleInDirection(2, true, true, false);
		}
    }

    /// <summary>
    /// Hides the open section and the whole dialog, blocking clicks until the next DoEnable.
    /// </summary>
    public override void DoDisable() {
		sections[currentSectionIndex].container.GetComponent<Animator>().SetTrigger("Hide");
		sections[currentSectionIndex].canvasGroup.blocksRaycasts = false;
		
		canvasGroup.alpha = 0;
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
    }
}
