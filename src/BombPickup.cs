/*
 * Gives one bomb of ammo when collected, to every player listed by the game info manager when the
 * pickup is shared or else only to the collector, then returns the object to its pool.
 */
using UnityEngine;

/// <summary>
/// When collected, increments bomb count in the player's weapon manager
/// </summary>
public class BombPickup : Collectable
{
    private InputWeaponManager weaponManager;

    public override void Pickup(PlayerSharedData aPlayerSharedData)
    {
        if (sharedPickup)
        {
            foreach (PlayerDescription description in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
            {
                description.PlayerSharedData.WeaponManager.IncreaseBombAmmo(1);
            }
        }
        else
        {
            aPlayerSharedData.WeaponManager.IncreaseBombAmmo(1);
        }
        Repool();
    }
}
