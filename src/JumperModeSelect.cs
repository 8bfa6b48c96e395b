/*
 * Runs the vertical menu of buttons from which a player opens a customization section or marks
 * themselves ready. Buttons whose name contains "Select" open a section, and only the first three,
 * matching colour, insignia and skin, can; the others call Ready. DoEnable shows the menu,
 * refreshes button icons through Display and unlocks input after a short delay. DoAction moves the
 * highlight with vertical input and handles accept and back. OpenMenu stores the chosen button in
 * omniUI.openedSection, which the customization state reads as its section index, before sending
 * "ModeSelect" to the parent.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class JumperModeSelect : BaseModeSelect {

    // UI Values
    [SerializeField]
    public OmniUIController omniUI;

    [SerializeField]
    private GameObject menuDialog;
    [SerializeField]
    private CanvasGroup dialogCanvasGroup;

    [SerializeField]
    private MenuButton[] menuButtons;

    /// <summary>
    /// Name is checked with Contains("Select") to choose between opening a section and readying up.
    /// </summary>
    [Serializable]
    public struct MenuButton {
        [SerializeField]
        private string name;
        public string Name { get { return name; } }

        public Image background;
        public Button menuButton;
        public Animator spriteAnimator;
        public Image sectionIconField;
        public GameObject selectedBorder;
    }

    // Internal Values
    private bool mouseInputEnabled;
    private int currentSelection;
    private float horizontalInput;

    CanvasGroup canvasGroup;

    private Coroutine borderCoroutine;

    /// <summary>
    /// "ModeSelect" is the only key registered here, though Ready also sends "Lock".
    /// </summary>
    public override List<string> SetupTransitionKeys() {
        List<string> transitions = new List<string>();
        transitions.Add("ModeSelect");
        return transitions;
    }

    public override void Initialize() {
        base.Initialize();

        currentSelection = 0;

        canvasGroup = menuDialog.GetComponent<CanvasGroup>();
    }

    /// <summary>
    /// Input stays blocked until DelayedActivation restores it 0.25 seconds later.
    /// </summary>
    public override void DoEnable() {
        omniUI.PlayerDescription.CanInput = false;

        canvasGroup.alpha = 1;
        if (mouseInputEnabled) {
            canvasGroup.interactable = true;
            canvasGroup.blocksRaycasts = true;
        }

        Display();
        HighlightCurrentButton(currentSelection);

        StartCoroutine(DelayedActivation());
    }

    private IEnumerator DelayedActivation() {
        yield return NetWaitFor.Seconds(this,0.25f);
        omniUI.PlayerDescription.CanInput = true;
    }

    /// <summary>
    /// Uses the same repeat timing as the customization screen: one step per inputDelay while held,
    /// and an immediate step on a fresh push.
    /// </summary>
    public override void DoAction() {
        if (omniUI.Input == null || !omniUI.PlayerDescription.CanInput) { return; }

        float verticalInput = InputUtilities.GetMenuInput(MENU_DIRECTION.vertical, omniUI.PlayerDescription.InputDevice, false);

        if (omniUI.currentInputDelay >= omniUI.inputDelay) {
            if (verticalInput > 0.1f) {			
                UpdateCursor(+1);
                omniUI.currentInputDelay = 0;
            } else if (verticalInput < -0.1f) {			
                UpdateCursor(-1);
                omniUI.currentInputDelay = 0;
            }	
        }
        else if(verticalInput == 0){
			omniUI.currentInputDelay = omniUI.inputDelay;
		}
		else{
			omniUI.currentInputDelay += NetTime.deltaTime;
		}

        // Accept also responds to "mInteract" when the input has a mouse.
        if(omniUI.Input.GetButtonUp("mAccept") || (omniUI.Input.hasMouse && omniUI.Input.GetButtonUp("mInteract"))) {
            if (menuButtons[currentSelection].Name.Contains("Select")) {
                    OpenMenu();
                } else {
                    Ready();
                }
        } else if(omniUI.Input.GetButtonUp("mBack")) {
            if (omniUI.ReturnCallback != null)
                omniUI.ReturnCallback();
        }
    }

    /// <summary>
    /// Clamped, not wrapped: at the last of 4 buttons, +1 gives 3 again and returns without
    /// highlighting or sound.
    /// </summary>
    private void UpdateCursor(int aDirection) {
        int newSelection = Mathf.Clamp(currentSelection + aDirection, 0, menuButtons.Length - 1);
        if (currentSelection == newSelection) { return; }

        HighlightCurrentButton(newSelection);
    }

    public void OpenMenuByMouse(ObjectIdentifier aIdentifier) {
        if(mouseInputEnabled) {
            NetMsg.SendInterfaceType(omniUI.PlayerDescription.InputDevice, aIdentifier.ID, 2);
        }
    }

    /// <summary>
    /// Acts only while input is enabled and for the first three buttons; input is then blocked,
    /// every button gets primaryColor with its border hidden, and openedSection records the choice.
    /// </summary>
    public void OpenMenu() {

        if (omniUI.PlayerDescription.CanInput && currentSelection < 3) {
            omniUI.PlayerDescription.CanInput = false;
            omniUI.openedSection = currentSelection;

            for (int i = 0; i < menuButtons.Length; i++) {
                menuButtons[i].background.color = omniUI.PlayerDescription.palette.primaryColor;
                menuButtons[i].selectedBorder.SetActive(false);
            }
            AudioController.PlayOneShot("event:/UI/BTN_Select", gameObject.transform.position);
            parentStateMachine.ReceiveMessage("ModeSelect");
        }
    }

    /// <summary>
    /// With openedSection -1 every button's icon is refreshed; otherwise only the opened section's
    /// button is refreshed, and that button is highlighted. Buttons 0 to 2 show the current colour,
    /// insignia and skin.
    /// </summary>
    public override void Display() {
        if (menuButtons != null) {
            gameObject.SetActive(true);

            for (int i = 0; i < menuButtons.Length; i++) {
                if (menuButtons[i].spriteAnimator != null) {
                    if (omniUI.openedSection == -1 || omniUI.openedSection == i) {
                        int skinIndex;
                        switch (i) {
                        case 0:
                            skinIndex = omniUI.SkinSupplier.GetSkinIndex(omniUI.PlayerDescription.Profile.skin);
                            menuButtons[i].sectionIconField.sprite = omniUI.SkinSupplier.GetColorIcon(skinIndex, omniUI.PlayerDescription.palette.primaryColor);
                            break;
                        case 1:
                            menuButtons[i].sectionIconField.sprite = omniUI.SkinSupplier.GetIcon(omniUI.PlayerDescription.icon.name, true);

                            break;
                        case 2:
                            menuButtons[i].sectionIconField.sprite = omniUI.SkinSupplier.GetSkin(omniUI.PlayerDescription.Profile.skin).icon;

                            break;
                        }


                        menuButtons[i].spriteAnimator.SetTrigger("Display");
                    }
                }
            }

            if (omniUI.openedSection != -1) {
                HighlightCurrentButton(omniUI.openedSection);
            } else {
                HighlightCurrentButton(0);
            }

            // Restarts the delayed unlock if input is still blocked, as it is after OpenMenu.
            if (!omniUI.PlayerDescription.CanInput) {
                StartCoroutine(DelayedActivation());
            }
        }
    }

    public void HighlightButtonByMouse(ObjectIdentifier aIdentifier) {
        if(mouseInputEnabled) {
            NetMsg.SendInterfaceType(omniUI.PlayerDescription.InputDevice, aIdentifier.ID, 1);
        }
    }

    /// <summary>
    /// Redraws only when the target's background differs from the palette's highlightColor: all
    /// buttons are lowlit with borders hidden, the target gets primaryColor, and its border appears
    /// after its Display animation ends, or at once without an animator. The highlight sound plays
    /// on every call.
    /// </summary>
    public void HighlightCurrentButton(int aSelection) {
        currentSelection = aSelection;

        if (menuButtons[currentSelection].background.color != omniUI.PlayerDescription.palette.highlightColor) {
            for (int i = 0; i < menuButtons.Length; i++) {
                menuButtons[i].background.color = omniUI.PlayerDescription.palette.lowlightColor;
                menuButtons[i].selectedBorder.SetActive(false);
            }
            menuButtons[currentSelection].background.color = omniUI.PlayerDescription.palette.primaryColor;

            // A border still pending from an earlier highlight is cancelled, so only the new
            // button's border appears.
            if (borderCoroutine != null) {
                StopCoroutine(borderCoroutine);
                borderCoroutine = null;
            }

            if (menuButtons[currentSelection].spriteAnimator != null) {
                borderCoroutine = StartCoroutine(WaitForAnimation(menuButtons[currentSelection].spriteAnimator, "Display", ShowBorder));
            } else {
                ShowBorder();
            }
        }
        AudioController.PlayOneShot("event:/UI/BTN_Highlight", gameObject.transform.position);
    }

    private void ShowBorder() {
        menuButtons[currentSelection].selectedBorder.SetActive(true);
    }

    public void ReadyByMouse(ObjectIdentifier aIdentifier) {
        if(mouseInputEnabled) {
            NetMsg.SendInterfaceType(omniUI.PlayerDescription.InputDevice, aIdentifier.ID, 2);
        }
    }

    /// <summary>
    /// After the base ready step, the menu stops taking clicks if the dialog group is interactive,
    /// the finished callback runs and the parent is sent "Lock"; Unready lifts the click block.
    /// </summary>
    public override void Ready() {
        base.Ready();
        if (dialogCanvasGroup.interactable) {
            canvasGroup.interactable = false;
        }

        if(omniUI.FinishedCallback != null)
            omniUI.FinishedCallback();
        parentStateMachine.ReceiveMessage("Lock");
    }

    public override void Unready() {
        base.Unready();
        if (dialogCanvasGroup.interactable) {
            canvasGroup.interactable = true;
        }
    }

    /// <summary>
    /// Polls every 0.1 seconds until layer 0 leaves the named state; the first check comes after
    /// one wait, so the callback runs at least 0.1 seconds later.
    /// </summary>
    IEnumerator WaitForAnimation(Animator aAnimation, string aAnimationName, Action aCallback) {
        AnimatorStateInfo info;
        do {
            yield return NetWaitFor.Seconds(this,0.1f);
            info = aAnimation.GetCurrentAnimatorStateInfo(0);
        } while (info.IsName(aAnimationName));

        aCallback();
    }

    public void ChangeSelectionButtonsColor(string aImageColor) {
        omniUI.ChangeButtonColor(MODE_TYPE.customization, aImageColor);
    }

    /// <summary>
    /// Online, a player description not in a local slot forces mouse input off. The flag goes to
    /// this menu, the dialog group and the JumperCustomizationSelect on the same object, which must
    /// be present; the dialog's raycasts change only offline.
    /// </summary>
    public override void EnableMouseInput(bool aEnable) {
        //If online and if we are NOT our local player.
        if (draterex.Status.isOnline) {
            PlayerDescription playerDescription = omniUI.PlayerDescription;
            if (playerDescription != null && !draterex.Slot.isLocal(playerDescription.playerNumber)) {
                aEnable = false;
            }
        }

        mouseInputEnabled = aEnable;
        dialogCanvasGroup.interactable = aEnable;
        GetComponent<JumperCustomizationSelect>().MouseInputEnabled = aEnable;
        if (!draterex.Status.isOnline) {
            dialogCanvasGroup.blocksRaycasts = aEnable;
        }

        // Fetched again here, so the menu's group is set whether or not Initialize has run.
        canvasGroup = menuDialog.GetComponent<CanvasGroup>();
        canvasGroup.interactable = aEnable;
        canvasGroup.blocksRaycasts = aEnable;
    }

    public override void DoDisable() {
        canvasGroup.alpha = 0;
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
    }
}
