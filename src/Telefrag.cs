/*
 * Sets the hasTelefrag flag on the player's Phys2dSharedData while the utility is enabled. Disable
 * clears the flag except when it is caused by death, so the flag survives a death.
 */
using UnityEngine;

public class Telefrag : Utility
{
    private Phys2dSharedData data;

    public override void Enable(bool aInitialEnable)
    {
        base.Enable(aInitialEnable);

        if (data == null)
        {
            data = player.GetComponent<Phys2dSharedData>();
        }

        data.hasTelefrag = true;
    }

    public override void Disable(bool aIsDeath)
    {
        base.Disable(aIsDeath);

        if (!aIsDeath)
        {
            data.hasTelefrag = false;
        }
    }
}
