/*
 * Base for weapons driven by a player's input: it keeps the NetPlayer passed to Initialize as
 * device, which subclasses poll for buttons.
 */
using UnityEngine;
using TNetSdk;

public abstract class InputWeapon : Weapon
{

    [HideInInspector]
    public NetPlayer device;

    protected bool active = false;

    public override void Initialize(NetPlayer aInputDevice)
    {
        base.Initialize(aInputDevice);

        device = aInputDevice;
    }
}
