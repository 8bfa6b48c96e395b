/*
 * Adds a fixed goo amount to the collector, or to every player when shared, updating each
 * profile's goo stat and goo manager and counting toward the bonus-goo threshold, then repools.
 */
using UnityEngine;

/// <summary>
/// When collected, increments player's currency
/// </summary>
public class Goo : Collectable
{
	[SerializeField]
	private int amount;

	public override void Pickup(PlayerSharedData aPlayerSharedData)
	{
        GooManager lGooManager;
        if (sharedPickup)
        {
            foreach (PlayerDescription description in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions )
            {
                description.Profile.Stats.Goo += amount;
                lGooManager = description.PlayerSharedData.GooManager;
                lGooManager.AddGoo( amount );
                lGooManager.IncrementBonusGoo();
            }
        }
        else
        {
            aPlayerSharedData.PlayerDescription.Profile.Stats.Goo += amount;
            lGooManager = aPlayerSharedData.GooManager;
            lGooManager.AddGoo(amount);
            lGooManager.IncrementBonusGoo();

        }
        // The stat rises by amount once per pickup, not once per player who received goo.
        SteamStats.Instance.IncrementStat("collected_Goo", amount);
        
        Repool();
	}
}
