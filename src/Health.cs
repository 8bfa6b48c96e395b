/*
 * Tracks an entity's hit points and an optional shield, and sends every hit through DoDamage.
 * DoDamage drops hits while the entity is invincible, dead or dying. When the shield is empty, it
 * scales damage by the per-type reduction, by weakening or by the weakpoint multiplier, then
 * passes it to DamageShield or DamageHealth. DamageHealth handles death resistance, kill stats,
 * hive threat and the state machine's Died message, then refreshes the UI and fires threshold
 * events. Damage-over-time objects are created under a holder and tracked by tag. Coroutines run
 * regeneration, flashes, timed invincibility and timed weakening, and ClearAllCoroutines stops
 * them together and resets the flags they would leave set.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections;
using System.Collections.Generic;
using System;

//This will serve as the main script for all entities to process damage
public class Health : MonoBehaviour
{
    /// <summary>
    /// For hits that are not on a weakpoint, each value except none selects one reduction field in
    /// AdjustDamage; none takes the default branch and keeps the damage unchanged.
    /// </summary>
    public enum DamageTYPE
    {
        explosion = 1,
        fire = 5,
        ice = 6,
        gas = 7,
        acid = 8,
        phys = 9,
        impale = 10,
        plasma = 11,
        electric = 12,
        none = 13,
        radiation = 14
    }

    /// <summary>
    /// DoDamage ignores every hit while this is true; nothing in this class sets it.
    /// </summary>
    [ReadOnly] public bool isDead = false;
    [ReadOnly] public int health = 100;
    /// <summary>
    /// While true, DoDamage deals no damage and only asks the DyingState to drop loot.
    /// </summary>
    [HideInInspector] public bool isDying = false;
    /// <summary>
    /// Set to NetTime.time on each hit whose damage is still positive after reductions, whether the
    /// shield or health took it.
    /// </summary>
    [HideInInspector] public float damagedTimestamp;
    /// <summary>
    /// Materials here receive the _FlashWhite and _FlashPrimaryColor values; DamageHealth and
    /// ClearAllCoroutines read Length, so the array must be assigned.
    /// </summary>
    public SpriteRenderer[] spriteRenderers;
    public int maxHealth = 100;
    [SerializeField] private HiveThreat.ThreatType threatType;

    /// <summary>
    /// Initialize falls back to this GameObject when none is set, so AddToDotList always has a
    /// parent.
    /// </summary>
    [SerializeField]
    [Tooltip("Object to hold DOTs. If nothing is set here the primary gameobject will contain the dot.")]
    private GameObject dotHolder;

    /// <summary>
    /// Read only by AddKillStat to choose which stat to credit and whether every player shares it.
    /// </summary>
    [SerializeField] [Header("Death")] private PlayerStats.StatType deathStatType;
    [SerializeField] private bool sharedDeathStat;
    [SerializeField] private string codexID;
    [ReadOnly] public bool explodesOnDeath = false;

    /// <summary>
    /// Holds one DOT per tag, so a repeated tag restarts the existing effect instead of stacking a
    /// second one.
    /// </summary>
    private Dictionary<string, DOT> allDots = new Dictionary<string, DOT>();
    private DyingState dyingState;

    private HealthUIController healthUI;
    private GameObject lastAttacker;
    private Animator shieldAnimator;
    private System.Action shieldDisabledCallback;
    private bool initialized;

    #region Weakening Variables

    private bool isWeakened = false;
    private bool isWeakenedByDOT = false;
    private bool isTimedInvincible = false;

    #endregion

    #region Health Events

    [Header("Health Events")] public bool usesEvents = false;
    public HealthEvent[] events;

    #endregion

    #region Health/Shield Variables

    //Shields
    private bool shieldInitialized;
    /// <summary>
    /// Stays at 1 until InitializeShield sets it; shieldCapacity starts at 0, so no shield absorbs
    /// damage until it is filled.
    /// </summary>
    private float maxShieldCapacity = 1f;
    private float shieldCapacity;
    public float ShieldCapacity { get { return shieldCapacity; } }
    /// <summary>
    /// ProcessTimedWeaken counts currentWeakenTime down from maxWeakenTime and reports their ratio
    /// to the step callback.
    /// </summary>
    private float currentWeakenTime;
    private float maxWeakenTime;

    #endregion

    #region Weakness Variables

    [Header("Weakpoints")]
    [FormerlySerializedAs("usesWeakpoints")] [SerializeField] private bool dotOnlyOnWeakpoints;
    /// <summary>
    /// With the default 4, a 20 damage weakpoint hit becomes 80 and ignores all reductions.
    /// </summary>
    [SerializeField] private float weakpointMultiplier = 4;

    #endregion

    #region Reduction Variables

    /// <summary>
    /// Turns on AdjustDamage and lets WeakenViaDOT take effect.
    /// </summary>
    [Header("Reductions")] public bool usesReductions;
    /// <summary>
    /// Both amounts are percentage points taken off a type's reduction, capped so the reduction
    /// never goes below zero.
    /// </summary>
    private float weakenedAmount;
    private float weakenedDotAmount;

    /// <summary>
    /// Reductions are percentages: 30 turns a 20 damage hit into 14, 100 removes it, and
    /// AdjustDamage uses them only while the shield is empty.
    /// </summary>
    public float explosionReduction;
    public float fireReduction;
    public float iceReduction;
    public float gasReduction;
    public float acidReduction;
    public float physReduction;
    public float impaleReduction;
    public float plasmaReduction;
    public float electricReduction;
    public float radiationReduction;

    #endregion

    #region Modifications

    [Header("Modifications")]
    public bool isInvincible;
    /// <summary>
    /// Pause after each 0.1 second primary-color flash while timed invincibility is shown.
    /// </summary>
    [Tooltip("Rate between the blinks")] [SerializeField] private float invincibilityBlinkRate = 0.2f;

    public bool canResistDeath;
    /// <summary>
    /// Compared against a roll from 0 to 100, so 25 resists roughly one lethal hit in four.
    /// </summary>
    public float deathResistChance;

    public bool regeneratesHealth;
    public int regenAmount;
    /// <summary>
    /// Seconds between heals of regenAmount.
    /// </summary>
    public float regenFrequency;

    [SerializeField] private bool resistsDOT;

    #endregion

    #region FMOD Event Names

    [SerializeField] [FMODUnity.EventRef] [Header("FMOD Events")]
    private string hurtSoundName;
    [FMODUnity.EventRef] [SerializeField] private string armorSoundName;
    [SerializeField] [FMODUnity.EventRef] private string shieldRechargeSoundName;
    [SerializeField] [FMODUnity.EventRef] private string shieldBreakSoundName;
    [SerializeField] [FMODUnity.EventRef] private string shieldHitSoundName;
    [SerializeField] [FMODUnity.EventRef] private string resistDeathSoundName;
    [FMODUnity.EventRef] [SerializeField] private string healSoundName;

    #endregion

    #region Coroutines
    private Coroutine flashCoroutine;
    private Coroutine repeatFlashCoroutine;
    private Coroutine regenCoroutine;

    #endregion

    #region Forced Initialization References
    public GameObject LastAttacker { get { return lastAttacker; } }
    public HealthUIController HealthUI { get { return healthUI; } }
    #endregion
    public bool ShieldInitialized { get { return shieldInitialized; } }

    void Start()
    {
        Initialize();
    }

    /// <summary>
    /// Sets health to max, updates healthbar, assigns states and possibly starts health regeneration.
    /// </summary>
    public void Initialize( HealthUIController aHealthUI = null, bool aExternalBypass = false)
    {
        // Runs once from Start; a later call with the bypass flag reinitializes and refills
        // health, so passing a UI after Start needs aExternalBypass.
        if(!initialized ||aExternalBypass)
        {
            health = maxHealth;

            dyingState = GetComponent<DyingState>();

            // Replaced even when the argument is null, so a reinitialize without a UI detaches the
            // health bar.
            healthUI = aHealthUI;

            if (healthUI != null)
            {
                healthUI.UpdateHealthSlider(health, maxHealth);

                if (healthUI.ShieldSlider != null)
                {
                    healthUI.UpdateShieldSlider(shieldCapacity, maxShieldCapacity);
                }
            }

            if (regeneratesHealth)
            {
                // StartHealthRegen does nothing if regeneration is already running, so
                // reinitializing does not start a second loop.
                StartHealthRegen();
            }

            dotHolder = dotHolder != null ? dotHolder : this.gameObject;
            initialized = true;
        }
    }


    /// <summary>
    /// The callback and animator are replaced only when non-null, so a later call keeps earlier
    /// ones; the shield is filled at once to the new maximum.
    /// </summary>
    public void InitializeShield(float aMaxAmount, System.Action aShieldDisabledCallback = null, Animator aShieldAnimator = null)
    {
        maxShieldCapacity = aMaxAmount;

        if (aShieldDisabledCallback != null)
        {
            shieldDisabledCallback = aShieldDisabledCallback;
        }

        if (aShieldAnimator != null)
        {
            shieldAnimator = aShieldAnimator;
        }

        FillShield();

        shieldInitialized = true;
    }

    /// <summary>
    /// Refills to the maximum; the recharge trigger and sound play only when the shield animator's
    /// object is active.
    /// </summary>
    public void FillShield()
    {
        shieldCapacity = maxShieldCapacity;

        if (healthUI != null)
        {
            healthUI.UpdateShieldSlider(shieldCapacity, maxShieldCapacity);
        }

        if (shieldAnimator != null && shieldAnimator.gameObject.activeSelf)
        {
            shieldAnimator.SetTrigger("Recharged");

            if (shieldRechargeSoundName != string.Empty)
                AudioController.PlayOneShot(shieldRechargeSoundName, this.transform.position);
        }
    }

    /// <summary>
    /// Calls the damage steps directly, so invincibility, dying state and reductions are skipped;
    /// the shield breaks first with its callback, then death resistance is bypassed so the entity
    /// dies.
    /// </summary>
    public void Kill()
    {
        if (shieldCapacity > 0)
        {
            DamageShield(int.MaxValue);
        }

        DamageHealth(int.MaxValue, true);
    }

    public void DoDamage(int aAmount, GameObject aAttacker)
    {
        DoDamage(aAmount, aAttacker, DamageTYPE.none, false);
    }

    public void DoDamage(int aAmount, GameObject aAttacker, DamageTYPE aType)
    {
        DoDamage(aAmount, aAttacker, aType, false);
    }

    /// <summary>
    /// Main method to deal damage to one of these GameObjects. Must supply the int amount, GameObject attacker, and type of damage.
    /// </summary>
    public void DoDamage(int aAmount, GameObject aAttacker, DamageTYPE aType, bool aIsWeakpoint, bool aIgnoreInvincibility = false, bool aIgnoreDeathResist = false)
    {
        // Invincibility wins over every other check unless the caller asks to ignore it.
        if (isInvincible && !aIgnoreInvincibility)
        {
            return;
        }

        if (isDead)
        {
            return;
        }

        if (isDying)
        {
            if (dyingState != null)
                dyingState.DropLoot();

            return;
        }

        // Reductions apply only with the shield down, so a shield always takes the raw amount.
        if (usesReductions)
        {
            if(shieldCapacity <= 0)
            aAmount = AdjustDamage(aAmount, aType, aIsWeakpoint);
        }

        lastAttacker = aAttacker;

        // Zero or negative damage after reductions, for example with a 100 reduction, changes
        // nothing and plays only the armor sound.
        if (aAmount > 0)
        {
            damagedTimestamp = NetTime.time;
            // The shield absorbs the whole hit with no spillover: a shield of 5 hit for 20 drops
            // to 0 while health stays unchanged.
            if (shieldCapacity > 0)
            {
                DamageShield(aAmount);
            }
            else
            {
                DamageHealth(aAmount, aIgnoreDeathResist);
            }
        }
        else if (armorSoundName != string.Empty)
        {
            AudioController.PlayOneShot(armorSoundName, this.transform.position);
        }
    }

    /// <summary>
    /// The shield is a float, so hits subtract exactly; at zero it clamps, fires the disabled
    /// callback and plays the break effects, otherwise the hit effects.
    /// </summary>
    void DamageShield(int aDamageAmount)
    {

        shieldCapacity -= aDamageAmount;

        if (shieldCapacity <= 0)
        {
            shieldCapacity = 0;

            if (shieldDisabledCallback != null)
            {
                shieldDisabledCallback();
            }

            if (shieldAnimator != null && shieldAnimator.gameObject.activeSelf)
            {
                shieldAnimator.SetTrigger("Break");
            }

            if (shieldBreakSoundName != string.Empty)
                AudioController.PlayOneShot(shieldBreakSoundName, this.transform.position);

        }
        else
        {
            if (shieldAnimator != null && shieldAnimator.gameObject.activeSelf)
            {
                shieldAnimator.SetTrigger("Hit");
            }

            if (shieldHitSoundName != string.Empty)
                AudioController.PlayOneShot(shieldHitSoundName, this.transform.position);
        }


        if (healthUI != null)
        {
            healthUI.UpdateShieldSlider(shieldCapacity, maxShieldCapacity);
        }
    }

    /// <summary>
    /// Virtual so derived classes can change how health loss is handled.
    /// </summary>
    protected virtual void DamageHealth(int aDamageAmount, bool aIgnoreDeathResist)
    {
        health -= aDamageAmount;

        // A new white flash starts only when none is running, so rapid hits do not stack flashes.
        if (spriteRenderers.Length > 0 && flashCoroutine == null)
        {
            flashCoroutine = StartCoroutine(ProcessDamageFlash());
        }
        if (health <= 0)
        {
            // With deathResistChance 25 and a roll of 10, the entity survives at full health; Kill
            // and callers passing aIgnoreDeathResist skip the roll.
            if (!aIgnoreDeathResist && canResistDeath && deathResistChance >= NetRandom.Range(0f, 100f))
            {
                health = maxHealth;
                // Resisting grants one second of blinking invincibility, so follow-up hits cannot
                // kill at once.
                ActivateTimedInvincibility(1f, true);

                if (resistDeathSoundName != string.Empty)
                    AudioController.PlayOneShot(resistDeathSoundName, this.transform.position);
            }
            else
            {
                // Health is clamped to 0, then ClearAllCoroutines stops regeneration and flashes
                // so nothing heals or blinks after death.
                health = 0;

                ClearAllCoroutines();

                AddKillStat();

                if (HiveManager.Instance.HiveThreat != null)
                {
                    HiveManager.Instance.HiveThreat.AdjustHiveThreat(threatType);
                }

                StateMachine sm = GetComponent<StateMachine>();

                if (sm != null)
                {
                    sm.ReceiveMessage("Died");
                }
            }
        }

        // The UI refresh, hurt sound and health events run on every health hit, including the
        // lethal one and a resisted one.
        if (healthUI != null)
        {
            healthUI.TriggerHealth();
            healthUI.UpdateHealthSlider(health, maxHealth);
        }

        if (hurtSoundName != string.Empty)
            AudioController.PlayOneShot(hurtSoundName, this.transform.position);

        PerformHealthEventAction();
    }

    /// <summary>
    /// Credits only a player attacker other than this object; a shared stat goes to every player,
    /// otherwise only the attacker gets it.
    /// </summary>
    private void AddKillStat()
    {
        if (lastAttacker != null)
        {
            if (lastAttacker.CompareTag("Player") && lastAttacker != this.gameObject)
            {
                if (sharedDeathStat)
                {
                    foreach (PlayerDescription pd in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
                    {
                        pd.Player.GetComponent<PlayerStats>().AddStat(deathStatType, false, codexID);
                    }

                    bool hasHardMode = false;
                    string guid = null;

                    // Maps the listed kill stats to a key and flags the hard-mode queen; any other
                    // stat leaves guid null and hasHardMode false.
                    switch (deathStatType)
                    {
                        case PlayerStats.StatType.crusherKill:
                            guid = "kills_Crushers";
                            break;
                        case PlayerStats.StatType.harvesterKill:
                            guid = "kills_Harvesters";
                            break;
                        case PlayerStats.StatType.caretakerKill:
                            guid = "kills_Caretakers";
                            break;
                        case PlayerStats.StatType.scorcherKill:
                            guid = "kills_Scorchers";
                            break;
                        case PlayerStats.StatType.queenHardKill:
                            guid = "kills_Queens";
                            hasHardMode = true;
                            break;
                    }

                    HiveManager.Instance.LevelSharedData.StatsManager.IncrementBossKills(guid, hasHardMode);
                }
                else
                {
                    lastAttacker.GetComponent<PlayerStats>().AddStat(deathStatType, true, codexID);
                }
            }
        }
    }

    /// <summary>
    /// Increase health by amount not to exceed the max
    /// </summary>
    public void Heal(int aAmount)
    {
        // Clamping keeps health within 0 and maxHealth, so a negative amount lowers health but
        // never below 0.
        health = Mathf.Clamp(health + aAmount, 0, maxHealth);


        // The heal sound plays only while the result is below maximum, so a heal that reaches full
        // health is silent.
        if (healSoundName != string.Empty && health != maxHealth)
            AudioController.PlayOneShot(healSoundName, this.transform.position);


        if (healthUI != null)
        {
            healthUI.UpdateHealthSlider(health, maxHealth);
        }
    }

    public void AddToDotList(string aTag, GameObject aDotObject)
    {
        AddToDotList(aTag, aDotObject, false);
    }

    /// <summary>
    /// Activated when DOTs are hitting player. If player already has param as a DOT the timer is reset, otherwise add new DOT to list so
    /// it can be tracked and a prefab of the DOT is instantiated.
    /// </summary>
    public void AddToDotList(string aTag, GameObject aDotObject, bool isWeakpoint)
    {
        // Rejects DOTs on resistant, dead or invincible entities, and non-weakpoint DOTs when
        // weakpoints are required.
        if (resistsDOT)
            return;

        if (health <= 0)
            return;

        if (isInvincible)
            return;

        if (dotOnlyOnWeakpoints && !isWeakpoint)
            return;

        // A tag already present only restarts that DOT's timer and ignores the new prefab.
        if (allDots.ContainsKey(aTag))
        {
            allDots[aTag].ResetTotalTime();
        }
        else
        {
            GameObject dot = Instantiate(aDotObject, transform.position, Quaternion.identity) as GameObject;

            // Parenting without keeping world position and then snapping to the holder places the
            // DOT exactly on the holder.
            dot.transform.SetParent(dotHolder.transform, false);
            dot.transform.position = dotHolder.transform.position;

            DOT dotClass = dot.GetComponent<DOT>();
            // The DOT receives the attacker stored by the last DoDamage call, which is not
            // necessarily the source of this DOT.
            dotClass.Initialize(lastAttacker, this, aTag);

            allDots[aTag] = dotClass;
        }
    }

    public void RemoveDotFromDictionary(string aTag)
    {
        allDots.Remove(aTag);
    }

    public void RemoveAllDOTs()
    {
        // Iterates over a copy of the values, so entries removed from allDots during the loop do
        // not break enumeration.
        foreach (DOT dot in new List<DOT>(allDots.Values))
        {
            dot.RemoveDOT();
        }
    }

    /// <summary>
    /// Health is reset to the new maximum, so a negative modifier also heals, and the UI is not
    /// refreshed here.
    /// </summary>
    public void ModifyMaxHealth(int maxHealthModifier)
    {
        maxHealth = maxHealth + maxHealthModifier;
        health = maxHealth;

    }

    /// <summary>
    /// Requires a health UI set through Initialize.
    /// </summary>
    public void UpdateHealthUI()
    {
        healthUI.UpdateHealthSlider(health, maxHealth);
    }

    /// <summary>
    /// Iterates the events list and if the action hasn't already been processed
    /// it invokes the corresponding action
    /// </summary>
    private void PerformHealthEventAction()
    {
        // Events fire when health is at or below their share of maxHealth: with Percent 0.5 and
        // maxHealth 100, at 50 or less. Repeating events fire again on every later health hit
        // below that level.
        if (usesEvents)
        {
            for (int i = 0; i < events.Length; ++i)
            {
                if (!events[i].Processed)
                {
                    if (health <= (maxHealth * events[i].Percent))
                    {
                        events[i].Action.Invoke();
                        if (!events[i].Repeats)
                            events[i].Processed = true;
                    }
                }
            }
        }
    }

    public void StartHealthRegen()
    {
        if (regenCoroutine == null)
            regenCoroutine = StartCoroutine(ProcessHealthRegen());
    }

    /// <summary>
    /// Loops until the coroutines are stopped; each tick goes through Heal, so it never exceeds
    /// maxHealth.
    /// </summary>
    private IEnumerator ProcessHealthRegen()
    {
        while (true)
        {
            yield return NetWaitFor.Seconds(this, regenFrequency);
            Heal(regenAmount);
        }
    }

    #region Timed Abilities

    /// <summary>
    /// Each call starts its own coroutine, and the first to finish turns invincibility off.
    /// </summary>
    public void ActivateTimedInvincibility(float aTime, bool aIndicateInvincibility = false)
    {
        StartCoroutine(ProcessTimedInvincibility(aTime, aIndicateInvincibility));
    }

    private IEnumerator ProcessTimedInvincibility(float aTime, bool aIndicateInvincibility = false)
    {
        isInvincible = true;
        isTimedInvincible = true;

        if (aIndicateInvincibility)
        {
            float currentTime = aTime;

            // Runs at least one blink; each pass takes 0.1 plus the blink rate, so aTime 1 with
            // rate 0.2 runs 4 passes (1, 0.7, 0.4, 0.1, then -0.2), about 1.2 seconds.
            do
            {
                //Turn on primary color flash
                for (int i = 0; i < spriteRenderers.Length; i++)
                {
                    spriteRenderers[i].material.SetInt("_FlashPrimaryColor", 1);
                }

                yield return NetWaitFor.Seconds(this, 0.1f); //duration of the flash

                //Turn off primary color flash
                for (int i = 0; i < spriteRenderers.Length; i++)
                {
                    spriteRenderers[i].material.SetInt("_FlashPrimaryColor", 0);
                }

                yield return NetWaitFor.Seconds(this, invincibilityBlinkRate);
                currentTime -= 0.1f + invincibilityBlinkRate;
            }
            while (currentTime > 0);
        }
        else
        {
            yield return NetWaitFor.Seconds(this, aTime);
        }

        isInvincible = false;
        isTimedInvincible = false;
    }

    /// <summary>
    /// The step callback receives the remaining fraction each frame, going from near 1 down to 0 or
    /// below.
    /// </summary>
    public void ActivateTimedWeaken(float aTime, Action<float> aStepCallback = null, Action aFinishCallback = null)
    {
        StartCoroutine(ProcessTimedWeaken(aTime, aStepCallback, aFinishCallback));
    }

    private IEnumerator ProcessTimedWeaken(float aTime, Action<float> aStepCallback, Action aFinishCallback)
    {
        isWeakened = true;
        // Fixed at 50 points off the reduction; with a 30 fire reduction the cap leaves 0, so fire
        // hits land in full.
        weakenedAmount = 50;
        maxWeakenTime = aTime;
        currentWeakenTime = aTime;

        do
        {
            yield return null;
            currentWeakenTime -= NetTime.deltaTime;

            if (aStepCallback != null)
            {
                aStepCallback(currentWeakenTime / maxWeakenTime);
            }
        }
        while (currentWeakenTime > 0f);

        isWeakened = false;
        weakenedAmount = 0;

        if (aFinishCallback != null)
        {
            aFinishCallback();
        }
    }
    #endregion
    /// <summary>
    /// Has no effect on invincible entities or ones without reductions; the amount adds to any
    /// timed weakening.
    /// </summary>
    public void WeakenViaDOT(float aWeakenAmount)
    {
        if (usesReductions && !isInvincible)
        {
            isWeakenedByDOT = true;
            weakenedDotAmount = aWeakenAmount;
        }
    }

    public void UnweakenViaDOT()
    {
        if (usesReductions)
        {
            weakenedDotAmount = 0;
            isWeakenedByDOT = false;
        }
    }

    /// <summary>
    /// Returns adjusted damaged amount based on weakness and reduction amounts. 
    /// </summary>
    private int AdjustDamage(int amount, DamageTYPE type, bool isWeakpoint)
    {
        float reductionAmount = 0;
        int finalDamageAmount = amount;

        // Weakpoint hits skip the type switch entirely, so even none-typed weakpoint damage is
        // multiplied.
        if (isWeakpoint)
        {
            //Weakpoints are not affected by armor and are always a multiple of the damage dealt
            finalDamageAmount = (int)(amount * weakpointMultiplier);
        }
        else
        {
            switch (type)
            {
                case DamageTYPE.explosion:
                    reductionAmount = explosionReduction;
                    break;
                case DamageTYPE.fire:
                    reductionAmount = fireReduction;
                    break;
                case DamageTYPE.ice:
                    reductionAmount = iceReduction;
                    break;
                case DamageTYPE.gas:
                    reductionAmount = gasReduction;
                    break;
                case DamageTYPE.acid:
                    reductionAmount = acidReduction;
                    break;
                case DamageTYPE.phys:
                    reductionAmount = physReduction;
                    break;
                case DamageTYPE.impale:
                    reductionAmount = impaleReduction;
                    break;
                case DamageTYPE.plasma:
                    reductionAmount = plasmaReduction;
                    break;
                case DamageTYPE.electric:
                    reductionAmount = electricReduction;
                    break;
                 case DamageTYPE.radiation:
                    reductionAmount = radiationReduction;
                    break;
                default:
                    return amount;
            }

            if (isWeakened || isWeakenedByDOT)
            {
                // The combined weakening is capped at the type's reduction: with a 30 reduction
                // and weakening 50, the reduction falls to 0 rather than going negative.
                float adjustedAmount = Mathf.Clamp(weakenedAmount + weakenedDotAmount, 0, reductionAmount);
                reductionAmount = reductionAmount - adjustedAmount;
            }

            // With a 25 reduction, 10 damage becomes RoundToInt(7.5), which rounds to 8.
            finalDamageAmount = Mathf.RoundToInt(amount * ((100f - reductionAmount) / 100f));
        }

        return finalDamageAmount;
    }

    /// <summary>
    /// Forces the flash to be performed regardless of existing flash state.
    /// </summary>
    private void ForceFlash()
    {
        flashCoroutine = StartCoroutine(ProcessDamageFlash());
    }

    /// <summary>
    /// Only one repeat sequence runs at a time, and none starts while the GameObject is inactive.
    /// </summary>
    public void BeginRepeatFlash(int aRepeatCount, Action aCallback = null)
    {
        if (repeatFlashCoroutine == null && gameObject.activeSelf)
            repeatFlashCoroutine = StartCoroutine(ProcessRepeatFlash(aRepeatCount, aCallback));
    }

    private IEnumerator ProcessRepeatFlash(int aRepeatCount, Action aCallback)
    {
        int currentCount = 0;
        while (currentCount < aRepeatCount)
        {
            currentCount += 1;

            // Each repeat waits for a full flash and then 0.1 seconds, so three repeats take about
            // 0.6 seconds before the callback.
            yield return this.StartCoroutine(ProcessDamageFlash());

            yield return NetWaitFor.Seconds(this, 0.1f);
        }

        repeatFlashCoroutine = null;

        if (aCallback != null)
        {
            aCallback();
        }
    }

    private IEnumerator ProcessDamageFlash()
    {
        //Turn on flash white
        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            spriteRenderers[i].material.SetInt("_FlashWhite", 1);
        }

        yield return NetWaitFor.Seconds(this, 0.1f); //cooldown for flash white

        //Turn off flash white
        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            spriteRenderers[i].material.SetInt("_FlashWhite", 0);
        }

        // Clearing the handle lets DamageHealth start the next flash.
        flashCoroutine = null;
    }

    void OnDisable()
    {
        ClearAllCoroutines();
    }

    void ClearAllCoroutines()
    {
        StopAllCoroutines();
        regenCoroutine = null;
        repeatFlashCoroutine = null;
        flashCoroutine = null;

        // Only invincibility set by a timer is cleared; isInvincible set in the inspector stays.
        if (isTimedInvincible)
        {
            isInvincible = false;
            isTimedInvincible = false;
        }

        // Only the timed weakening is reset; DOT weakening stays until UnweakenViaDOT.
        isWeakened = false;
        weakenedAmount = 0;

        // ensure all sprites are set back to their normal state.
        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            spriteRenderers[i].material.SetInt("_FlashWhite", 0);
        }
    }


    /// <summary>
	/// adds a progression for the health restored achievement
	/// </summary>
	/// <param name="progressAmount">Progress amount.</param>
	public void AchievementProgress(int progressAmount)
    {
        // Counts only health that can actually be restored: health 80 of 100 with progress 30 adds
        // 20, and full health adds 0.
        int healthToGain = Mathf.Clamp(progressAmount, 0, this.maxHealth - this.health);
        // Requires a PlayerSharedData component on the same object.
        PlayerDescription player = base.gameObject.GetComponent<PlayerSharedData>().PlayerDescription;

        if (player != null)
        {
            // Online, only the local player's slot increments the stat; offline every call does.
            if (draterex.Status.isOnline)
            {
                if (draterex.Slot.isLocal(player.playerNumber))
                {
                    SteamStats.Instance.IncrementStat("health_Restored", healthToGain);
                    Debug.Log("You have healed like " + healthToGain + " health points.");
                }
            }
            else
            {
                SteamStats.Instance.IncrementStat("health_Restored", healthToGain);
                Debug.Log("You have healed like " + healthToGain + " health points.");
            }
        }
    }

}
