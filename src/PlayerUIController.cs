/*
 * Drives one player's HUD. Initialize binds it to a PlayerDescription, tints its elements from the
 * player's palette, and registers the panel with the player's health, weapon, utility and goo
 * managers, which then push updates through its public methods. Animator triggers switch between
 * the active and respawn panels, show and hide the HUD, and play health, overheat and utility
 * feedback. When switching panels or visibility, the opposing trigger is reset first, so a pending
 * one does not fire later. Text fields carry the name, goo, bomb count and respawn countdown.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PlayerUIController : HealthUIController
{
    [SerializeField]
    private CanvasGroup activeUI;
    [SerializeField]
    private CanvasGroup respawnUI;

    [Header("Always On UI")]
    [SerializeField]
    private Text nameTextField;
    [SerializeField]
    private Image backgroundFade;

    [Header("Active UI")]
    [SerializeField]
    private Text gooTextField;
    [SerializeField]
    private Text bombTextField;
    [SerializeField]
    private Image icon;
    [SerializeField]
    private Image healthBar;
    [SerializeField]
    private Image healthBarFrame;
    [SerializeField]
    private Image overshieldBar;
    /// <summary>
    /// Element 0 is handed to the UtilityManager as its UI object in InitializePlayerComponents.
    /// </summary>
    [SerializeField]
    private GameObject[] OptionalElements;
    [SerializeField]
    private Slider overheatSlider;
    [SerializeField]
    private Slider utilitySlider;
    [SerializeField]
    private Image backpackIcon;

    [Header("Respawn UI")]
    [SerializeField]
    private Text incomingTextField;
    [SerializeField]
    private Text incomingCountdown;
    [SerializeField]
    private Text reinforcementTextField;
    [SerializeField, Tooltip("Text used when reinforcements are no longer available")]
    private string reinforcementsUnavailableText;
    [SerializeField, Tooltip("Text used when reinforcements are blocked from being sent")]
    private string reinforcementsBlockedText;

    [Header("Multiplayer-Only UI")]
    [SerializeField] private GameObject badConnectionUI;

    private Animator uiAnimator;
    private PlayerDescription playerDescription;
    /// <summary>
    /// Handle of the running DisplayGoo coroutine; DisplayGoo sets it back to null when it
    /// finishes.
    /// </summary>
    private Coroutine displayGooCoroutine;

    public Text BombTextField { get { return bombTextField; } }
    public Text NameTextField { get { return nameTextField; } }

    /// <summary>
    /// Colors come from the palette's primary, lowlight and highlight colors; a null palette leaves
    /// the serialized colors in place. The object is activated only when aStatus is true, so by
    /// default the panel starts hidden.
    /// </summary>
    public void Initialize(PlayerDescription aPlayerDescription, bool aStatus = false)
    {
        playerDescription = aPlayerDescription;
        icon.sprite = playerDescription.icon;
        UpdateName();
        if (playerDescription.palette != null)
        {
            icon.color = playerDescription.palette.primaryColor;
            nameTextField.color = playerDescription.palette.primaryColor;
            healthBar.color = playerDescription.palette.primaryColor;
            backgroundFade.color = playerDescription.palette.lowlightColor;
            healthBarFrame.color = playerDescription.palette.lowlightColor;
            overshieldBar.color = playerDescription.palette.highlightColor;
        }
        uiAnimator = GetComponent<Animator>();
        InitializePlayerComponents();
        gameObject.SetActive(aStatus);
    }

    /// <summary>
    /// Registers this panel with the player's health, weapon, utility and goo managers, so they can
    /// drive its fields and triggers.
    /// </summary>
    private void InitializePlayerComponents()
    {
        playerDescription.PlayerSharedData.Health.Initialize(this, true);
        playerDescription.PlayerSharedData.WeaponManager.PlayerUI = this;
        UtilityManager uM = playerDescription.PlayerSharedData.UtilityManager;
        uM.playerUI = this;
        uM.utilityUIObject = OptionalElements[0];
        GooManager gM = playerDescription.PlayerSharedData.GooManager;
        gM.SetupUI(this);
    }

    /// <summary>
    /// A player who can respawn sees the incoming text and countdown; one who cannot sees the
    /// reinforcement message instead.
    /// </summary>
    public void DisplayRespawnUI(bool aCanRespawn)
    {
        if (aCanRespawn)
        {
            reinforcementTextField.enabled = false;
            incomingTextField.enabled = true;
            incomingCountdown.enabled = true;
        }
        else
        {
            reinforcementTextField.enabled = true;
            incomingTextField.enabled = false;
            incomingCountdown.enabled = false;
        }
        uiAnimator.ResetTrigger("Display Active UI");
        uiAnimator.SetTrigger("Display Respawn UI");
    }

    /// <summary>
    /// aStatus first adjusts the countdown or the message text, then aCanRespawn decides
    /// visibility. When respawn is not possible, the countdown is hidden whatever the status;
    /// blocked and unavailable change only the message text.
    /// </summary>
    public void UpdateRespawnStatus(bool aCanRespawn, REINFORCEMENT_STATUS aStatus = REINFORCEMENT_STATUS.counting_down)
    {
        switch (aStatus)
        {
            case REINFORCEMENT_STATUS.counting_down:
            incomingCountdown.enabled = true;
            break;
            case REINFORCEMENT_STATUS.incoming:
            incomingCountdown.enabled = false;
            break;
            case REINFORCEMENT_STATUS.blocked:
            reinforcementTextField.text = reinforcementsBlockedText;
            break;
            case REINFORCEMENT_STATUS.unavailable:
            reinforcementTextField.text = reinforcementsUnavailableText;
            break;
        }
        if (aCanRespawn)
        {
            reinforcementTextField.enabled = false;
            incomingTextField.enabled = true;
        }
        else
        {
            reinforcementTextField.enabled = true;
            incomingTextField.enabled = false;
            incomingCountdown.enabled = false;
        }
    }

    public void DisplayActiveUI()
    {
        uiAnimator.ResetTrigger("Display Respawn UI");
        uiAnimator.SetTrigger("Display Active UI");
    }

    /// <summary>
    /// The Animator is fetched here too, because DisplayUI can be set before Initialize has run.
    /// </summary>
    public override bool DisplayUI
    {
        set
        {
            if (uiAnimator == null)
            {
                uiAnimator = GetComponent<Animator>();
            }

            if (value)
            {
                uiAnimator.ResetTrigger("Hide");
                uiAnimator.SetTrigger("Display");
            }
            else
            {
                uiAnimator.ResetTrigger("Display");
                uiAnimator.SetTrigger("Hide");
            }
        }
    }

    public void ClearName()
    {
        nameTextField.text = string.Empty;
    }

    public void UpdateName()
    {
        playerDescription.UpdateJumperName();
        // Shows the jumper name offline, or online the alias for the player's input device index.
        nameTextField.text = (!draterex.Status.isOnline) ? playerDescription.JumperName : this.GetOnlineAliasAsName();
    }

    public void UpdateBomb(int aAmount)
    {
        bombTextField.text = aAmount.ToString();
    }

    public string GetOnlineAliasAsName()
    {
        return draterex.Slot.getAlias(playerDescription.InputDevice.index);
    }

    public override void TriggerHealth()
    {
        uiAnimator.SetTrigger("Health-Hurt");
    }

    /// <summary>
    /// Fills the bar as a fraction; for example, 30 heat of 120 gives 0.25.
    /// </summary>
    public void UpdateOverheatSlider(float currentHeat, float maxHeat)
    {
        overheatSlider.value = currentHeat / maxHeat;
    }

    public void TriggerOverheat(bool aIsOverheated)
    {
        if (aIsOverheated)
        {
            uiAnimator.ResetTrigger("Overheat-Idle");
            uiAnimator.SetTrigger("Overheat-Overheated");
        }
        else
        {
            uiAnimator.SetTrigger("Overheat-Idle");
        }
    }

    public void UpdateCooldownSlider(float cooldown, float maxCooldown)
    {
        utilitySlider.value = cooldown / maxCooldown;
    }

    public void TriggerUtilityCooldown(bool aIsCooledDown)
    {
        if (aIsCooledDown)
        {
            uiAnimator.ResetTrigger("Utility-Idle");
            uiAnimator.SetTrigger("Utility-Ready");
        }
        else
        {
            uiAnimator.ResetTrigger("Utility-Ready");
            uiAnimator.SetTrigger("Utility-Idle");
        }
    }

    public void DisplayBackpackIcon(bool aShouldDisplay)
    {
        backpackIcon.enabled = aShouldDisplay;
    }

    /// <summary>
    /// Shows the profile's banked goo plus the amount passed in, for example "250 + 40".
    /// </summary>
    public void UpdateGooAmount(int aAmount, bool aDisplayGoo = true)
    {
        gooTextField.text = playerDescription.Profile.Goo + " + " + aAmount.ToString();
    }

    /// <summary>
    /// Shows two integer digits from 10 upward (12.345 shows "12.35") and one below (9.5 shows
    /// "9.50").
    /// </summary>
    public void UpdateIncomingCountdown(float aCountdownValue)
    {
        if(aCountdownValue >= 10f)
        {
            incomingCountdown.text = string.Format("{0:00.00}", aCountdownValue);
        }
        else
        {
            incomingCountdown.text = string.Format("{0:0.00}", aCountdownValue);
        }
    }

    /// <summary>
    /// Only a quality value of exactly 3 shows the bad-connection element.
    /// </summary>
    public void UpdateConnectionQuality(int quality)
    {
        badConnectionUI.SetActive(quality == 3);
    }

    /// <summary>
    /// Shows the goo text for one second of NetWaitFor time, then hides it and clears
    /// displayGooCoroutine.
    /// </summary>
    private IEnumerator DisplayGoo()
    {
        gooTextField.enabled = true;
        yield return NetWaitFor.Seconds(this, 1f);
        gooTextField.enabled = false;
        displayGooCoroutine = null;
    }
}
