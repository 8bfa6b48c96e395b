/*
 * Heals by healthAmount and grants gooAmount goo, with a bonus-goo count, to the collector or,
 * when shared, to every player; unlike Goo it leaves profile stats untouched, then repools.
 */
using UnityEngine;

/// <summary>
/// When collected, heals player
/// </summary>
public class HealingPickup : Collectable
{
    [SerializeField]
    private int gooAmount;
    [SerializeField]
    private int healthAmount;

    public override void Pickup(PlayerSharedData aPlayerSharedData)
    {
        GooManager lGooManager;
        if (sharedPickup)
        {
            foreach (PlayerDescription description in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
            {
                description.PlayerSharedData.Health.Heal(healthAmount);
                lGooManager = description.PlayerSharedData.GooManager;
                lGooManager.AddGoo(gooAmount);
                lGooManager.IncrementBonusGoo();
            }
        }
        else
        {
            aPlayerSharedData.Health.Heal(healthAmount);
            lGooManager = aPlayerSharedData.GooManager;
            lGooManager.AddGoo(gooAmount);
            lGooManager.IncrementBonusGoo();
        }
        // Counted once per pickup, even when several players received the goo.
        SteamStats.Instance.IncrementStat("collected_Goo", gooAmount);
        Repool();
    }
}
