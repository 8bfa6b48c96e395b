/*
 * Abstract base for player utilities. Initialize binds the owner, UI and deployable pool, and must
 * run before Enable, which subclasses use to read components from the player. ActivateAbility
 * notifies the UI and then starts a lifespan countdown for toggled abilities that are now active,
 * or otherwise a cooldown. ProcessCooldown, driven from outside each frame, counts up to cooldown
 * × cooldownModifier and then clears onCooldown. Deployables are tracked in deployedObjects and
 * repooled by HandleLifespan or ClearDeployedObjects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class Utility : MonoBehaviour
{
    [SerializeField]
    private UtilitySupplier.eUtilityTypes type;

    public UtilitySupplier.eUtilityTypes Type
    {
        get { return type; }
    }

    [Tooltip("Whether the ability requires the player to be grounded to be activated")]
    [SerializeField]
    private bool requiresGrounded;

    /// <summary>
    /// The effective cooldown is cooldown × cooldownModifier; e.g. 4 × 0.5 gives 2 seconds.
    /// </summary>
    public float cooldown = 1;

    public float cooldownModifier = 1;

    [Tooltip("Lifespan of the deployable once the utility's ability is activated")]
    [SerializeField]
    private float deployableLifespan = 1;

    [Tooltip("Lifespan of the ability once activated. This is for activated abilities that can also be de-activated")]
    [SerializeField]
    protected float abilityLifespan;

    protected GameObject player;

    protected PlayerSharedData playerSharedData;

    protected ObjectPool deployablePool;

    protected PlayerUIController playerUI;

    protected bool activated = false;

    protected bool ready;

    protected bool onCooldown;

    protected bool isEnabled;

    public bool hasActiveAbility;

    public bool Ready
    {
        get { return ready; }
    }

    public bool OnCooldown
    {
        get { return onCooldown; }
    }

    /// <summary>
    /// Counts up from 0 after StartCooldown; the cooldown is over once it reaches the effective
    /// cooldown.
    /// </summary>
    protected float currentCooldown;

    public float CurrentCooldown
    {
        get { return currentCooldown; }
    }

    protected float currentLifespan;

    public bool Activated
    {
        get { return activated; }
    }

    protected Coroutine lifespanCoroutine;

    protected Animator animator;

    protected List<GameObject> deployedObjects = new List<GameObject>();

    public void Initialize(GameObject aOwner, PlayerUIController aPlayerUI, ObjectPool aDeployableObjectPool)
    {
        player = aOwner;
        playerSharedData = player.GetComponent<PlayerSharedData>();
        playerUI = aPlayerUI;
        deployablePool = aDeployableObjectPool;
    }

    public virtual void Enable(bool aInitialEnable)
    {
        if (aInitialEnable)
        {
            // Starting full means the utility can be used right away after its first enable.
            currentCooldown = cooldown * cooldownModifier;

            var masterAnimator = GetComponent<MasterAnimator>();
            if (masterAnimator != null)
            {
                // Only the first animator is kept; animator stays null if there is no
                // MasterAnimator.
                animator = masterAnimator.animators[0];
            }
        }

        isEnabled = true;
    }

    public bool CanAbilityActivate()
    {
        if (requiresGrounded)
        {
            // Grounded-only abilities are refused while airborne or knocked back.
            return (!playerSharedData.PhysSharedData.IsInAir && !playerSharedData.PhysSharedData.IsKnockedBack);
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Tells the passive ability update that the player is ready to activate the power
    /// </summary>
    public virtual void ReadyAbility()
    {
        ready = true;
    }

    /// <summary>
    /// Activate an ability that runs when the player ability button is pressed, if they are not on cooldown
    /// </summary>
    public virtual void ActivateAbility()
    {
        playerUI.TriggerUtilityCooldown(false);

        // Apply the utilities' cooldown as necessary. Applies to non-passive abilities, or abilities that have an activation time
        if (abilityLifespan > 0 && activated)
        {
            lifespanCoroutine = StartCoroutine(ReduceLifespan());
        }
        else if (cooldown > 0)
        {
            StartCooldown();
        }
    }

    // NOTE: if ability has no activation or lifespan it is completely passive and should override the ability method

    /// <summary>
    /// Optional additional per-update statement, not necessary for most abilities
    /// </summary>
    public virtual void PerformPassiveUpdate() { }

    protected virtual IEnumerator ReduceLifespan()
    {
        // Sets the lifespan and waits one frame; subclass overrides yield on this and then run
        // their own countdown.
        currentLifespan = abilityLifespan;
        yield return null;
    }

    protected virtual IEnumerator HandleLifespan(UtilityDeployable aDeployable, System.Action aCallbackBeforeRepool = null)
    {
        yield return NetWaitFor.Seconds(this, deployableLifespan);

        if (aCallbackBeforeRepool != null)
        {
            aCallbackBeforeRepool.Invoke();
        }

        // The object leaves the list before deactivation, so a later ClearDeployedObjects will not
        // repool it a second time.
        deployedObjects.Remove(aDeployable.gameObject);
        aDeployable.HandleDeactivation(true);
    }

    protected void StartCooldown()
    {
        activated = false;
        onCooldown = true;
        // activated is cleared here, so a toggle ability becomes inactive as soon as its cooldown
        // starts.
        currentCooldown = 0f;
    }

    /// <summary>
    /// This does not check onCooldown itself, so once the threshold is reached each further call
    /// notifies the UI again.
    /// </summary>
    public void ProcessCooldown()
    {
        currentCooldown += NetTime.deltaTime;

        if (currentCooldown >= cooldown * cooldownModifier)
        {
            onCooldown = false;
            playerUI.TriggerUtilityCooldown(true);
        }
    }

    public void ResetCooldown()
    {
        // Only the counter is set to full; onCooldown stays as it is until the next
        // ProcessCooldown call clears it.
        currentCooldown = cooldown * cooldownModifier;
    }

    public virtual void OnDialogueStart() { }

    public virtual void OnDialogueEnd() { }

    public void ClearDeployedObjects()
    {
        foreach (var deployable in deployedObjects)
        {
            // Destroyed objects compare equal to null in Unity and are skipped; the list is
            // emptied either way.
            if (deployable != null)
                deployable.GetComponent<UtilityDeployable>().RePool();
        }

        deployedObjects.Clear();
    }

    /// <summary>
    /// Proper cooldown reset for map changes.
    /// </summary>
    public virtual void Reset()
    {
        // Applies only after a lifespan countdown has been started; the field keeps its handle
        // after the coroutine is stopped.
        if (lifespanCoroutine != null)
        {
            StartCooldown();

            StopCoroutine(lifespanCoroutine);
        }
    }

    /// <summary>
    /// Marks the utility as disabled
    /// </summary>
    public virtual void Disable(bool aIsDeath)
    {
        // The base only clears isEnabled; subclasses undo their own effects.
        isEnabled = false;
    }
}
