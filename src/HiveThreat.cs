/*
 * Keeps the hive's threat score as Fixed32, raised by enemy deaths and other events, by elapsed
 * time scaled by depth, and lowered by level transitions and boss deaths, always clamped between 0
 * and maxHiveThreat. Positive changes also feed a spike window, and a periodic check measures how
 * little threat grew. ShouldRush combines the two, and its timers advance only when it is called,
 * so the caller must poll it each frame. After a rush, ResetRushDeterminants restarts both checks
 * and puts spikes on cooldown.
 */
using System;
using UnityEngine;
using System.Collections;

public class HiveThreat : MonoBehaviour
{
    public enum ThreatType
    {
        none,
        flyer,
        soldier,
        crawler,
        boss,
        egg,
        player,
        spawner,
        time,
        transition,
        swarm,
        rush
    }


    /// <summary>
    /// Multiplies the time-based growth and rises by depthIncrement at each transition.
    /// </summary>
    Fixed32 currentHiveLevel = (Fixed32)1;

    Fixed32 currentHiveThreat = (Fixed32)0;
    [SerializeField] float maxHiveThreat = 10f;
    [SerializeField] float swarmThreatThreshold = 9f;
    [SerializeField] [Header("Spike - Rush Determinants")] float spikeDuration = 15f;
    [SerializeField] float spikeThreatThreshold = 15f;

    /// <summary>
    /// Raw sum of positive changes within the current spike window, not clamped like the threat
    /// itself.
    /// </summary>
    Fixed32 currentSpikeAmount;
    Fixed32 currentSpikeTime;

    bool isSpiking = false;
    bool spikeOnCooldown = false;
    [SerializeField] float spikeCooldown = 10f;

    [SerializeField] [Header("Stagnant - Rush Determinants")] float stagnantCheckRate = 30f;
    [SerializeField] float stagnantThreatThreshold = 1f;
    /// <summary>
    /// Threat recorded at the last stagnation check and seconds until the next one.
    /// </summary>
    Fixed32 currentStagnantAmount;
    Fixed32 currentStagnantTime;

    [SerializeField] float eggThreat;
    [SerializeField] float playerThreat;
    [SerializeField] float spawnerThreat;

    [SerializeField] [Header("Death - Threat Modifier")] float flyerThreat = 0.1f;
    [SerializeField] float soldierThreat = 0.1f;
    [SerializeField] float crawlerThreat = 0.1f;
    [SerializeField] float swarmWaveEnd = -1f;

    [SerializeField] [Header("Time - Threat Modifier")] float depthIncrement = 1f;
    [SerializeField] float depthDivisor = 80f;

    [SerializeField] float bossThreatDivisor;

    [SerializeField] [Header("Transition - Threat Modifier")] float levelTransitionDivisor = 4f;


    [SerializeField] float rushSpawn;

    /// <summary>
    /// Each range gives the bounds for the random starting threat at that difficulty.
    /// </summary>
    [LimitedRangeAttribute(0f, 10f)] [SerializeField] private LimitedRange easyDifficulty;
    [LimitedRangeAttribute(0f, 10f)] [SerializeField] private LimitedRange mediumDifficulty;
    [LimitedRangeAttribute(0f, 10f)] [SerializeField] private LimitedRange hardDifficulty;
    [LimitedRangeAttribute(0f, 10f)] [SerializeField] private LimitedRange insaneDifficulty;
    [LimitedRangeAttribute(0f, 10f)] [SerializeField] private LimitedRange impossibleDifficulty;

    public float CurrentHiveThreat { get { return (float)currentHiveThreat; } }
    public float MaxHiveThreat { get { return maxHiveThreat; } set { maxHiveThreat = value; } }
    /// <summary>
    /// Threat as a fraction of its cap: 5 of 10 gives 0.5.
    /// </summary>
    public float CurrentHiveThreatModifier { get { return (float)(currentHiveThreat / (Fixed32)maxHiveThreat); } }
    public float SwarmThreatThreshold { get { return swarmThreatThreshold; } }
    public bool AtMaxThreat { get { return currentHiveThreat >= (Fixed32)maxHiveThreat; } }

    AIManager aiManager;

    [HideInInspector]
    public HiveThreatUIController hiveThreatUI;

    void Start()
    {
        currentStagnantTime = (Fixed32)stagnantCheckRate;
        aiManager = GetComponent<AIManager>();
    }

    /// <summary>
    /// A difficulty without a case leaves the starting threat at 0.
    /// </summary>
    public void StartHiveThreat()
    {
        float level = 0f;

        switch (HiveManager.Instance.Difficulty)
        {
            case DIFFICULTY.easy:
                level = NetRandom.Range(easyDifficulty.Min, easyDifficulty.Max);
                break;

            case DIFFICULTY.medium:
                level = NetRandom.Range(mediumDifficulty.Min, mediumDifficulty.Max);
                break;

            case DIFFICULTY.hard:
                level = NetRandom.Range(hardDifficulty.Min, hardDifficulty.Max);
                break;

            case DIFFICULTY.insane:
                level = NetRandom.Range(insaneDifficulty.Min, insaneDifficulty.Max);
                break;

            case DIFFICULTY.impossible:
                level = NetRandom.Range(impossibleDifficulty.Min, impossibleDifficulty.Max);
                break;
        }

        currentHiveThreat = (Fixed32)level;
    }

    /// <summary>
    /// Adds level times frame time over depthDivisor: at level 1 with divisor 80, about 1 point per
    /// 80 seconds.
    /// </summary>
    public void AdjustHiveThreatTime()
    {
        currentHiveThreat = FixedMath.Clamp(currentHiveThreat + (currentHiveLevel * NetTime.deltaTime32) /
            (Fixed32)depthDivisor, (Fixed32)0, (Fixed32)maxHiveThreat);
    }

    public void AdjustHiveThreat(ThreatType aThreatType)
    {
        //Adjust hive threat and send signal
        float threatChange = 0;

        switch (aThreatType)
        {

            case ThreatType.flyer:
                threatChange = flyerThreat;
                break;

            case ThreatType.soldier:
                threatChange = soldierThreat;
                break;

            case ThreatType.crawler:
                threatChange = crawlerThreat;
                break;

            case ThreatType.egg:
                threatChange = eggThreat;
                break;

            case ThreatType.player:
                threatChange = playerThreat;
                break;

            case ThreatType.spawner:
                threatChange = spawnerThreat;
                break;

            case ThreatType.transition:
                currentHiveLevel += (Fixed32)depthIncrement;
                // Removes a share of current threat: threat 8 with divisor 4 drops by 2.
                threatChange = (float)(-(currentHiveThreat / (Fixed32)levelTransitionDivisor));
                break;

            case ThreatType.swarm:
                threatChange = swarmWaveEnd;
                break;

            case ThreatType.boss:
                threatChange = (float)(-(currentHiveThreat / (Fixed32)bossThreatDivisor));
                break;

            case ThreatType.rush:
                threatChange = rushSpawn;
                break;
        }

        // Types without a case, such as none and time, pass a change of 0.
        UpdateHiveThreat(threatChange);
    }

    public void UpdateHiveThreat(float aThreatChange)
    {
        if (aThreatChange > 0)
        {
            // A positive change opens a new spike window only when none is open, the cooldown is
            // over and no swarm is running.
            if (!isSpiking && !spikeOnCooldown && !aiManager.IsSwarming)
            {
                currentSpikeTime = (Fixed32)spikeDuration;
                currentSpikeAmount = (Fixed32)0;
                isSpiking = true;
            }

            currentSpikeAmount += (Fixed32)aThreatChange;
        }

        // Negative changes lower threat but never reduce the spike sum.
        currentHiveThreat = FixedMath.Clamp(currentHiveThreat + (Fixed32)aThreatChange, (Fixed32)0, (Fixed32)maxHiveThreat);
    }

    public void ResetThreatAmount()
    {
        currentHiveThreat = (Fixed32)0;
    }

    /// <summary>
    /// Each call also lengthens the spike cooldown by 5 seconds.
    /// </summary>
    public void IncreaseThreatCap()
    {
        maxHiveThreat++;
        swarmThreatThreshold++;
        spikeThreatThreshold++;
        spikeCooldown += 5;
    }

    public bool ShouldRush()
    {
        return !aiManager.IsRushing && (HasThreatSpiked() || HasThreatStagnated());
    }

    /// <summary>
    /// True while the window is open and its sum has reached the threshold: with 0.1 per kill and
    /// threshold 15, 150 kills within the window. The window closes on the first call after its
    /// timer drops below zero.
    /// </summary>
    bool HasThreatSpiked()
    {
        if (isSpiking)
        {
            if (currentSpikeTime >= 0)
            {
                currentSpikeTime -= NetTime.deltaTime32;
                return (currentSpikeAmount >= (Fixed32)spikeThreatThreshold);
            }
            else
            {
                isSpiking = false;
            }
        }

        return false;
    }

    /// <summary>
    /// Every stagnantCheckRate seconds, compares growth since the last check: from 3 to 3.8 with
    /// threshold 1 is stagnant, and any drop in threat counts as stagnant.
    /// </summary>
    bool HasThreatStagnated()
    {
        if (currentStagnantTime <= 0)
        {
            currentStagnantTime = (Fixed32)stagnantCheckRate;

            bool stagnantRushTime = currentHiveThreat - currentStagnantAmount <= (Fixed32)stagnantThreatThreshold;

            currentStagnantAmount = currentHiveThreat;

            return stagnantRushTime;
        }
        else
        {
            currentStagnantTime -= NetTime.deltaTime32;
            return false;
        }
    }

    /// <summary>
    /// Restarts both checks from the current threat and blocks new spike windows for spikeCooldown
    /// seconds.
    /// </summary>
    public void ResetRushDeterminants()
    {
        currentStagnantAmount = currentHiveThreat;
        currentStagnantTime = (Fixed32)stagnantCheckRate;
        isSpiking = false;

        StartCoroutine(Cooldown());
    }

    IEnumerator Cooldown()
    {
        spikeOnCooldown = true;
        yield return NetWaitFor.Seconds(this, spikeCooldown);
        spikeOnCooldown = false;
    }

    public void StopSpike()
    {
        isSpiking = false;
    }

    public void UpdateBugCount(int currentBugCount, int bugMaxCount)
    {
        // Requires hiveThreatUI to be assigned.
        hiveThreatUI.SetBugCount(currentBugCount, bugMaxCount);
    }
}
