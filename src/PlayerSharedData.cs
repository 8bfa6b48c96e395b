/*
 * Gathers one player's components in one place. Initialize stores the PlayerDescription and caches
 * the sibling components, and the properties hand these out so other scripts skip their own
 * lookups. IdleInDirection resets facing across the physics data, every animator and the weapon.
 * PausePlayer switches weapon, utility, input and knockback off or on and snaps every animator to
 * idle. Initialize must run first, because until then every cached reference is null and the
 * helpers fail.
 */
using System;
using UnityEngine;

public class PlayerSharedData : MonoBehaviour
{
    #region Private Variables
    private PlayerDescription playerDescription;
    private ReturnToBackpack returnToBackpack;
    private InputWeaponManager weaponManager;
    private Phys2dSharedData physSharedData;
    private UtilityManager utilityManager;
    private MasterAnimator masterAnimator;
    private StateMachine stateMachine;
    private Health health;
    private JetpackSharedData jetpackSharedData;
    private PlayerBackpack playerBackpack;
    private CheckForModification modificationCheck;
    private GooManager gooManager;

    public GameObject developerParticles;

    // Status Flags
    bool isInTransition;
    /// <summary>
    /// These are plain flags. PausePlayer writes isPaused, and isInTransition changes only through
    /// its property.
    /// </summary>
    bool isPaused;
    #endregion

    #region API Functions
    #region Properties
    public PlayerDescription PlayerDescription
    {
        get { return playerDescription; }
    }

    public ReturnToBackpack ReturnToBackpack
    {
        get { return returnToBackpack; }
    }

    public StateMachine StateMachine
    {
        get { return stateMachine; }
    }

    public InputWeaponManager WeaponManager
    {
        get { return weaponManager; }
    }

    public UtilityManager UtilityManager
    {
        get { return utilityManager; }
    }

    public Phys2dSharedData PhysSharedData
    {
        get { return physSharedData; }
    }

    public Health Health
    {
        get { return health; }
    }

    public JetpackSharedData JetpackSharedData
    {
        get { return jetpackSharedData; }
    }

    public MasterAnimator MasterAnimator
    {
        get { return masterAnimator; }
    }

    public PlayerBackpack PlayerBackpack
    {
        get { return playerBackpack; }
    }

    public CheckForModification ModificationCheck
    {
        get { return modificationCheck; }
    }

    public GooManager GooManager
    {
        get { return gooManager; }
    }

    public bool IsPaused
    {
        get { return isPaused; }
        set { isPaused = value; }
    }

    public bool IsInTransition
    {
        get { return isInTransition; }
        set { isInTransition = value; }
    }
    #endregion

    /// <summary>
    /// GetComponent looks only on this GameObject and returns null when a component is missing. The
    /// matching property is then null, and any helper that uses it fails.
    /// </summary>
    public void Initialize(PlayerDescription aPlayerDescription)
    {
        playerDescription = aPlayerDescription;
        health = GetComponent<Health>();
        returnToBackpack = GetComponent<ReturnToBackpack>();
        physSharedData = GetComponent<Phys2dSharedData>();
        stateMachine = GetComponent<StateMachine>();
        utilityManager = GetComponent<UtilityManager>();
        weaponManager = GetComponent<InputWeaponManager>();
        masterAnimator = GetComponent<MasterAnimator>(); 
        jetpackSharedData = GetComponent<JetpackSharedData>();
        playerBackpack = GetComponent<PlayerBackpack>();
        modificationCheck = GetComponent<CheckForModification>();
        gooManager = GetComponent<GooManager>();
    }
    #endregion

    #region Helper Functions
    /// <summary>
    /// Set the player to idle into a specific direction.
    /// </summary>
    /// <param name="aDirection">The direction the player is facing.</param>
    /// <param name="aResetAnimations">Whether to reset the animations in transition.</param>
    /// <param name="aUpdateWeaponSprite">Whether to update the weapon direction to face the player's walk direction.</param>
    public void IdleInDirection(int aDirection = 2, bool aResetAnimations = true, bool aUpdateWeaponSprite = true, bool aForceRightFacing = false)
    {
        // Update walk direction
        physSharedData.lastMovingLeft = false;
        physSharedData.lastMovingRight = false;
        // The default of 2 faces right. Any value below 2 is handled as left when the weapon is
        // updated below.
        physSharedData.AnimationWalkDirection = aDirection;

        // Every animator gets the same direction and stops shooting. The Reset trigger fires only
        // when aResetAnimations is true, so passing false keeps the current animation state.
        foreach (Animator torsoAnimator in masterAnimator.animators)
        {
            torsoAnimator.SetInteger("WalkDirection", aDirection);
            torsoAnimator.SetBool("IsShooting", false);

            if (aResetAnimations)
            {
                torsoAnimator.SetTrigger("Reset");
            }
        }

        if (aUpdateWeaponSprite)
        {
            // For example, aDirection 1 aims left with weapon sprite 14, and the default 2 aims
            // right with sprite 4.
            if (aDirection < 2)
            {
                // Left
                weaponManager.UpdateAimingDirection(Vector3.left);
                weaponManager.UpdateWeaponSprite(14);
            }
            else
            {
                weaponManager.UpdateAimingDirection(Vector3.right);
                weaponManager.UpdateWeaponSprite(4);
            }
        }

        // These two steps run even when aUpdateWeaponSprite is false: the weapon manager is told
        // about the transition, and the torso is moved back to its parent's origin.
        weaponManager.OnTransition();
        weaponManager.torsoObject.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Prevents the player from inputing, and stops most player activity, such as running or shooting, 
    /// then transitions to the requested state if the player's health situation allows for such direct transition.
    /// Pausing is an imperative action, and can not be stopped once requested.
    /// </summary>
    public void PausePlayer(bool aPause, string aStateToTransitionTo = null, bool aUpdateEffects = true)
    {
        // Each switch takes !aPause, so calling with false turns the same settings back on and
        // restores input.
        weaponManager.EnableWeapon(!aPause);
        utilityManager.EnableUtility(!aPause, false);
        playerDescription.CanInput = !aPause;

        if (aUpdateEffects)
        {
            modificationCheck.EnableCheck(!aPause);
        }

        isPaused = aPause;
        physSharedData.CanBeKnockedBack = !aPause;
        // Reads the facing from animators[1], so at least two animators are needed. A
        // WalkDirection below 2 becomes 1 and anything else becomes 2; for example, 0 gives 1 and
        // 3 gives 2. All animators then get that value and the Idle trigger.
        physSharedData.AnimationWalkDirection = (masterAnimator.animators[1].GetInteger("WalkDirection") < 2 ? 1 : 2);

        foreach (Animator animator in masterAnimator.animators)
        {
            animator.SetInteger("WalkDirection", physSharedData.AnimationWalkDirection);
            animator.SetTrigger("Idle");
        }

        // Dead players skip the state transition, and so do null or empty state names; the pause
        // settings above still apply.
        if (!health.isDead && !string.IsNullOrEmpty(aStateToTransitionTo))
        {
            stateMachine.ReceiveMessage(aStateToTransitionTo);
        }
    }

    public void CheckForDeveloperParticles()
    {
        // The Steam ID for this player's slot number is turned into a string and then compared
        // against GameInfoManager's list of developer IDs.
        var steamID = draterex.Slot.getSteamID(playerDescription.playerNumber).ToString();
        var valid = Singleton<GameInfoManager>.Instance.DeveloperSteamIDs.Contains(steamID);

        // Only a match changes anything: the particles are turned on and take the palette's
        // primary color. Without a match, developerParticles is left as it was.
        if (valid)
        {
            developerParticles.SetActive(true);
            developerParticles.GetComponent<ParticleSystem>().startColor = playerDescription.palette.primaryColor;
        }
    }
    #endregion
}
