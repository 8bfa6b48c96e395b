/// <summary>
/// Each Enable applies the bomb multiplier and the store's bomb discount to the player. Ammo is
/// filled only on the initial enable. A non-death Disable sets the multiplier to 0, recomputes max
/// ammo and clears the discount; a death Disable leaves them in place. Enable must run before
/// Disable, since both components are fetched there.
/// </summary>
public class BombBandolier : Utility
{
    public int storeDiscount;
    public int maxBombMultiplier;
    InputWeaponManager weaponManager;
    GooManager gooManager;

    public override void Enable(bool aInitialEnable)
    {
        base.Enable(aInitialEnable);
        if (weaponManager == null || gooManager == null)
        {
            weaponManager = player.GetComponent<InputWeaponManager>();
            gooManager = player.GetComponent<GooManager>();
        }
        weaponManager.ModifyMaxBombMultiplier(maxBombMultiplier);
        if (aInitialEnable)
        {
            weaponManager.FillAmmo();
        }
        gooManager.SetDiscount(DISCOUNT_TYPE.bomb, storeDiscount);
    }
    public override void Disable(bool aIsDeath)
    {
        base.Disable(aIsDeath);
        if (!aIsDeath)
        {
            weaponManager.ModifyMaxBombMultiplier(0);
            weaponManager.UpdateMaxAmmo();
            gooManager.SetDiscount(DISCOUNT_TYPE.bomb, 0);
        }
    }
}
