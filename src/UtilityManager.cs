/*
 * Per-player controller that owns the current Utility, feeds it input and cooldown each frame, and
 * swaps, enables or releases it. Initialize runs once and hides the utility UI. SwitchUtility then
 * installs a utility and shows its UI outside the Loadout scene. While enabled, Update readies the
 * active ability when the button goes down and activates it when the button comes up, if allowed.
 * If the ability is on cooldown, Update advances the cooldown and the UI slider instead, and it
 * always runs the passive update. A cooldown multiplier is kept here so it carries over to each
 * new utility.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class UtilityManager : MonoBehaviour
{
    [HideInInspector] public PlayerUIController playerUI;
    [HideInInspector] public GameObject utilityUIObject;
    [HideInInspector] public ObjectPool deployablePool;
    [HideInInspector] public InitLevelSharedData sharedData;
    
    private NetPlayer inputDevice;
    private UtilitySupplier utilitySupplier;
    private Utility currentUtility;
    private bool isEnabled;
    private bool initialized;
    /// <summary>
    /// When set, the cooldown is reset on every frame it would otherwise be processed.
    /// </summary>
    private bool ignoreCooldown = false;
    private float cooldownBonusModifier = 1f;
    public Utility CurrentUtility { get { return currentUtility; } }

    public void Initialize(PlayerDescription aPlayerDescription)
    {
        if (!initialized)
        {
            initialized = true;

            inputDevice = aPlayerDescription.InputDevice;
            utilityUIObject.SetActive(false);
        }
    }

    private void Update()
    {
        if (isEnabled)
        {
            // Update expects a utility to be installed whenever isEnabled is true.
            if (currentUtility.hasActiveAbility)
            {
                if (!currentUtility.OnCooldown)
                {
                    if (inputDevice.GetButtonDown("Activate Utility"))
                    {
                        currentUtility.ReadyAbility();
                    }
                    // The press readies the ability and the release fires it, but only if
                    // CanAbilityActivate allows it at that moment.
                    if (inputDevice.GetButtonUp("Activate Utility") && currentUtility.CanAbilityActivate())
                    {
                        currentUtility.ActivateAbility();
                    }
                }
                else
                {
                    if (ignoreCooldown)
                    {
                        currentUtility.ResetCooldown();
                    }
                    currentUtility.ProcessCooldown();
                    // The slider maximum is the base cooldown times the modifier; for example, 10
                    // seconds at 0.8 gives 8.
                    playerUI.UpdateCooldownSlider(currentUtility.CurrentCooldown, currentUtility.cooldown * currentUtility.cooldownModifier);
                }
            }
            currentUtility.PerformPassiveUpdate();
        }
    }

    /// <summary>
    /// Used to change the utility at runtime via a video game style "switch off"
    /// </summary>
    public void SwitchUtility(Utility newUtility)
    {
        if (currentUtility != null)
        {
            // The old utility is disabled and destroyed before the new one is parented and placed
            // on this object.
            currentUtility.Disable(false);
            Destroy(currentUtility.gameObject);
        }

        currentUtility = newUtility;
        currentUtility.gameObject.SetActive(true);
        currentUtility.transform.parent = gameObject.transform; 
        currentUtility.transform.position = gameObject.transform.position;

        currentUtility.Initialize(this.gameObject, playerUI, deployablePool);

        if(SceneManager.GetActiveScene().name != "Loadout")
        {
            ReadyUtilityUI();
        }
        // The stored modifier is applied again so it survives utility swaps.
        currentUtility.cooldownModifier = cooldownBonusModifier;
        currentUtility.Enable(true);
    }

    private void ReadyUtilityUI()
    {
        // Find PlayerUIController if missing
        if (playerUI == null)
        {
            playerUI = gameObject.GetComponent<PlayerUIController>();
        }

        // Check if the utility has an active ability
        if (currentUtility.hasActiveAbility)
        {
            utilityUIObject.SetActive(true);
            playerUI.TriggerUtilityCooldown(true);
        }
        else
        {
            utilityUIObject.SetActive(false);
        }
    }

    /// <summary>
    /// Enables control of utility ability, interactable utility buildables, and passive updates.
    /// </summary>
    public void EnableUtility(bool aStatus, bool aIsDeath = false)
    {
        // Recorded even when no utility is installed, and it gates Update once one is.
        isEnabled = aStatus;

        if(currentUtility != null)
        {
            if (isEnabled)
            {
                currentUtility.Enable(false);
            }
            else
            {
                currentUtility.Disable(aIsDeath);
            }
        }
    }

    /// <summary>
    /// Increase or decrease utility cooldown by multiplier based on parameter
    /// </summary>
    public void SetCooldownBonusModifier(float aValue)
    {
        cooldownBonusModifier = aValue;
        // Needs a current utility; with none, this call fails.
        currentUtility.cooldownModifier = cooldownBonusModifier;
    }

    public void SetCooldownToMax()
    {
        currentUtility.ResetCooldown();
    }

    public void IgnoreCooldown(bool aIgnore)
    {
        ignoreCooldown = aIgnore;
    }

    /// <summary>
    /// Wipes the active utility so it is not loaded when session starts again
    /// </summary>
    public void ReleaseUtility()
    {
        if (currentUtility != null)
        {
            currentUtility.Disable(false);
            Destroy(currentUtility.gameObject);
        }
    }

    public void ClearUtilityDeployables()
    {
        if(currentUtility != null)
        {
            currentUtility.ClearDeployedObjects();
        }
    }

    public void OnDeath()
    {
        // Needs a current utility; with none, this call fails.
        currentUtility.Reset();
    }
}
