/*
 * Gives the player's Health a shield of shieldCapacity on first enable and refills it on later
 * enables. On each passive update, while the player is alive and the shield is below capacity, it
 * waits rechargeDelay after the latest damage and then refills the shield fully.
 */
using UnityEngine;

public class Overshield : Utility
{
    private Health health;

    [SerializeField]
    private float rechargeDelay = 1f;

    [SerializeField]
    private float shieldCapacity = 10f;

    private float rechargeTimestamp;

    private float lastDamagedTimestamp;

    public override void Enable(bool aInitialEnable)
    {
        base.Enable(aInitialEnable);

        if (health == null)
        {
            health = player.GetComponent<Health>();
        }

        if (aInitialEnable)
        {
            health.InitializeShield(shieldCapacity, null, animator);
        }
        else
        {
            health.FillShield();
        }
    }

    public override void PerformPassiveUpdate()
    {
        if (!health.isDead && health.ShieldCapacity < shieldCapacity)
        {
            // A changed damagedTimestamp means fresh damage, so the delay restarts; e.g. damage at
            // time 10 with rechargeDelay 1 refills at 11 or later.
            if (lastDamagedTimestamp != health.damagedTimestamp)
            {
                rechargeTimestamp = health.damagedTimestamp + rechargeDelay;
                lastDamagedTimestamp = health.damagedTimestamp;
            }
            else if (rechargeTimestamp <= NetTime.time)
            {
                health.FillShield();
            }
        }
    }
}
