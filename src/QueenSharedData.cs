/*
 * Holds Queen-specific boss data. It scales claw armor health at setup, counts how many actions
 * run at once against a cap that can be raised, and tears down lingering head and body effects on
 * Reset.
 */
using UnityEngine;

public class QueenSharedData : BossSharedData
{
    [SerializeField]
    [Header("Queen Data")]
    private GameObject coverup;

    [SerializeField]
    private Health[] clawsArmor;

    [SerializeField, Tooltip("Maximum number of actions being ran simultaneously.")]
    private int maxConcurrentActions = 4;
    [SerializeField, FMODUnity.EventRef]
    private string roarSound;

    private QueenController controller;
    private int currentActionsCount;

    public int MaxConcurrentActions { get { return maxConcurrentActions; } }
    public int CurrentActionsCount { get { return currentActionsCount; } }
    /// <summary>
    /// Extensions increment and decrement the count around each action. With the default cap of 4,
    /// four running actions block another until one finishes or AddAdditionalConcurrentAction
    /// raises the cap.
    /// </summary>
    public bool CanStartAdditionalAction { get { return currentActionsCount < maxConcurrentActions; } }

    public override void Initialize(AIManager aAIManager, BossSpawner aBossSpawner)
    {
        base.Initialize(aAIManager, aBossSpawner);
        controller = GetComponent<QueenController>();
        controller.Initialize();

        foreach (Health armor in clawsArmor)
        {
            // Scaled health is rounded and kept at 1 or more. For example, 3 × 0.1 = 0.3 rounds to
            // 0 and is clamped to 1.
            armor.maxHealth = Mathf.Clamp(Mathf.RoundToInt(armor.maxHealth * aAIManager.HealthModifier), 1, int.MaxValue);
        }
    }

    public void AddAdditionalConcurrentAction()
    {
        ++maxConcurrentActions;
        AudioController.PlayOneShot(roarSound, transform.position);
    }

    public void IncrementConcurrentActions()
    {
        ++currentActionsCount;
    }

    public void DecrementConcurrentActions()
    {
        --currentActionsCount;
    }

    public override void Reset()
    {
        bossSpawner.BossUI.DisplayUI = false;
        aiManager.StopAllSpawning();
        (controller.GetExtension("Head")).GetComponent<QueenHeadTelepathy>().Cleanup();
        (controller.GetExtension("Body")).GetComponent<QueenBodyTentacles>().Cleanup();
    }
}
