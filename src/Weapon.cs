/*
 * Abstract base for weapons: it holds the aim pivots, a heat meter and multiplier fields, while
 * subclasses implement FireWeapon. WeaponManager calls FireWeapon each frame with a pivot taken
 * from GetAimObject. Heat rises through IncreaseHeat and falls through DecreaseHeat; crossing
 * overheatCapacity switches the overheat UI and sound on, and cooling to overheatRecoveryAmount
 * switches them off. SetPlayerUI must be called first, because those paths and OnDeath call
 * playerUI directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base class for all weapons.
/// </summary>
public abstract class Weapon : MonoBehaviour
{

    /// <summary>
    /// Indexed by the sprite index WeaponManager computes; GetAimObject does no range check, so an
    /// index outside this array throws.
    /// </summary>
    public GameObject[] aimObjects;
    public GameObject mainPivot;
    public bool doesOverheat;
    /// <summary>
    /// Each IncreaseHeat call adds overheatRate × (modifier + overheatBonusModifier × 0.0332333).
    /// </summary>
    public float overheatRate;
    /// <summary>
    /// Heat removed per second while cooling, scaled by overheatCooldownModifier.
    /// </summary>
    public float recoveryRate;
    /// <summary>
    /// DecreaseHeat clears the overheat state whenever heat is at or below this level, not only
    /// after an overheat.
    /// </summary>
    public float overheatRecoveryAmount;

    [SerializeField]
    private WeaponSupplier.eWeaponTypes type;
    [SerializeField]
    private bool rumbleOnShoot;
    [SerializeField]
    private bool rumbleProjectileFired;
    [SerializeField]
    private bool shootsOnRelease;


    protected ObjectPool bulletObjectPool;
    protected float currentHeatAmount;
    protected bool isOverheated;
    protected bool overheatRecovering;
    /// <summary>
    /// Set when the overheat sound plays, so the reset sound plays once per overheat instead of on
    /// every cooling step below the threshold.
    /// </summary>
    protected bool soundDidOverheat;
    /// <summary>
    /// While true, DecreaseHeat leaves heat unchanged.
    /// </summary>
    protected bool holdHeat;
    protected PlayerUIController playerUI;

    [Header("FMOD Events")]
    [SerializeField]
    [FMODUnity.EventRef]
    protected string weaponSoundPath;

    [FMODUnity.EventRef]
    [SerializeField]
    protected string overheatSoundPath = "event:/UI/UI_OVERHEAT";

    [SerializeField]
    [FMODUnity.EventRef]
    protected string overheatResetSoundPath = "event:/UI/UI_OVERHEAT_RESET";

    public float overheatCapacity = 100.0f;
    public float recoveryDelay = 0.1f;
    public float overheatRecoveryDelay = 1.0f;
    [ReadOnly]
    public float overheatBonusModifier = 1.0f;
    [ReadOnly]
    public float overheatCooldownModifier = 1.0f;

    protected Fixed32 currentTime = 0;
    /// <summary>
    /// Multipliers start at 1; this class only stores them for subclasses and callers.
    /// </summary>
    protected Fixed32 accuracyModifier = 1;
    protected Fixed32 fireRateModifier = 1;
    protected Fixed32 beamLengthModifier = 1;

    public bool Overheated
    {
        get { return isOverheated;}
    }

    public float CurrentHeat
    {
        get { return currentHeatAmount; }
    }

    public bool OverheatRecovering
    {
        set { overheatRecovering = value; }
        get { return overheatRecovering; }     
    }

    public bool RumbleOnShoot
    {
        get { return rumbleOnShoot; }
    }

    public bool RumbleProjectileFired
    {
        get { return rumbleProjectileFired; }
    }

    public bool ShootsOnRelease
    {
        get { return shootsOnRelease; }
    }

    public Fixed32 AccuracyModifier
    {
        get { return accuracyModifier; }
        set { accuracyModifier = value; }
    }

    public Fixed32 FireRateModifier
    {
        get { return fireRateModifier; }
        set { fireRateModifier = value; }
    }

    public Fixed32 BeamLengthModifier
    {
        get { return beamLengthModifier; }
        set { beamLengthModifier = value; }
    }

    public WeaponSupplier.eWeaponTypes Type
    {
        get { return type; }
    }

    public void SetPlayerUI(PlayerUIController aPlayerUI)
    {
        playerUI = aPlayerUI;
    }

    public void SetBulletType(ObjectPool aBulletObjectPool)
    {
        bulletObjectPool = aBulletObjectPool;
    }

    /// <summary>
    /// Example: heat 50, recoveryRate 20, cooldown modifier 1, deltaTime 0.1 gives heat 48.
    /// </summary>
    public void DecreaseHeat()
    {
        if (doesOverheat && (currentHeatAmount > 0) && holdHeat == false)
        {
            currentHeatAmount = (currentHeatAmount <= 0) ?
                                    0 : currentHeatAmount - recoveryRate * overheatCooldownModifier * NetTime.deltaTime;
            // This branch runs on every cooling step at or below the threshold, so the UI call and
            // flag resets repeat each frame.
            if (currentHeatAmount <= overheatRecoveryAmount)
            {
                playerUI.TriggerOverheat(false);
                isOverheated = false;

                if (soundDidOverheat)
                {
                    AudioController.PlayOneShot(overheatResetSoundPath, transform.position);
                    soundDidOverheat = false;
                }

                overheatRecovering = false;
            }
        }
    }

    /// <summary>
    /// When doesOverheat is false, heat is forced to 0. Example: overheatRate 10, modifier 0, bonus
    /// modifier 1 adds 10 × 0.0332333 ≈ 0.33.
    /// </summary>
    public void IncreaseHeat(float modifier = 0)
    {
        currentHeatAmount = (doesOverheat == false) ? 0 : 
                                    (currentHeatAmount + (overheatRate * modifier + (overheatRate * overheatBonusModifier * 0.0332333f)));

        // Overheat
        if (currentHeatAmount >= overheatCapacity)
        {
            // This runs on every call while heat stays at or above capacity, so the overheat sound
            // plays again for each further increase.
            playerUI.TriggerOverheat(true);
            isOverheated = true;
            soundDidOverheat = true;
            AudioController.PlayOneShot(overheatSoundPath, transform.position);
        }
    }

    /// <summary>
    /// WeaponManager sets its Fire animator trigger when this returns true, and passes aIsFiring
    /// back as its own result.
    /// </summary>
    public abstract bool FireWeapon(GameObject aPivot, FixedVector2 aDirection, int aSpriteIndex, out bool aIsFiring);

    /// <summary>
    /// Must be started as a coroutine; it raises rumbleProjectileFired for 0.3 seconds, then clears
    /// it, overwriting the inspector value.
    /// </summary>
    protected IEnumerator RumbleOnce()
    {
        rumbleProjectileFired = true;
        yield return NetWaitFor.Seconds(this, 0.3f);
        rumbleProjectileFired = false;
    }

    public GameObject GetAimObject(int aIndex)
    {
        return aimObjects[aIndex];
    }

    /// <summary>
    /// WeaponManager.EnableWeapon calls this and ClearEffects before toggling the weapon.
    /// </summary>
    public virtual void DeactivateMuzzleFlashes() { }

    /// <summary>
    /// WeaponManager.SwapWeapons calls the parameterless overload.
    /// </summary>
    public virtual void Initialize() { }
    public virtual void Initialize(WeaponManager aWeaponManager) { }
    public virtual void Initialize(NetPlayer aInputDevice) { }

    /// <summary>
    /// Clears heat and overheat at once without playing the reset sound; overheatRecovering and
    /// holdHeat keep their values.
    /// </summary>
    public virtual void OnDeath()
    {
        playerUI.TriggerOverheat(false);
        isOverheated = false;
        soundDidOverheat = false;
        currentHeatAmount = 0;
    }

    public virtual void ClearEffects()
    {
    }
}
