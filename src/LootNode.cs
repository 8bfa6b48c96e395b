using UnityEngine;

/// <summary>
/// This script sits on the treasure chest prefab after being added via the editor level tool.
/// </summary>
public class LootNode : RandomLevelFeature
{

    [SerializeField]
    [Tooltip("The percentage threshhold after which the node will become any type of treasure chest")]
    private float lootChanceThreshhold;
    [SerializeField]
    private GameObject chestRelic;
    [SerializeField]
    private GameObject chestMiniBomb;
    [SerializeField]
    private GameObject chestMiniGoo;
    [SerializeField]
    private GameObject chestMiniHeal;

    public bool isLootEnabled = false;

    /// <summary>
    /// Determines if the chest will become an available loot container.
    /// </summary>
    public override void Initialize()
    {
        // The roll is scaled by the depth multiplier and clamped to 0..100. With a multiplier
        // above 1, deeper levels pass the threshold more often.
        float roll = NetRandom.Range(0f, 100f);
        roll = Mathf.Clamp(roll * HiveManager.Instance.LevelSharedData.DepthProbabilityMultiplier(), 0f, 100f);
        // Loot appears when the roll reaches the threshold, so a threshold of 0 always spawns loot
        // and a threshold above 100 never does.
        if (roll >= lootChanceThreshhold)
        {
            EnableLoot();
        }
    }

    /// <summary>
    /// Check what type of loot to weight is on a hierarchy, with relics being the most rare, and bombs being the most common.
    /// </summary>
    private void EnableLoot()
    {
        isLootEnabled = true;
        float roll = NetRandom.Range(0f, 100f);
        // Rough odds: relic 10%, goo 29%, heal 30%, bomb 31%. Only one chest object is activated.
        if (roll <= 10f)
        {
            // The relic is assigned before the chest is activated.
            chestRelic.GetComponent<TreasureChest>().Initialize(HiveManager.Instance.RelicSupplier.GetRandomRelic());
            chestRelic.SetActive(true);
        }
        else if (roll <= 39f)
        {
            chestMiniGoo.SetActive(true);
        }
        else if (roll <= 69f)
        {
            chestMiniHeal.SetActive(true);
        }
        else if (roll <= 100f)
        {
            chestMiniBomb.SetActive(true);
        }
    }
}
