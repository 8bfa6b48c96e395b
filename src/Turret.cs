/*
 * Deploys a pooled DeployableTurret at the player's feet, with the player set as its owner before
 * activation so that its projectiles are launched on the player's behalf. HandleLifespan
 * deactivates the turret after the deployable lifespan, and deployedObjects keeps track of it
 * until then.
 */
using UnityEngine;

public class Turret : Utility
{
    private DeployableTurret deployedTurret;

    public override void ActivateAbility()
    {
        base.ActivateAbility();

        deployedTurret = deployablePool.GetObjectComponent<DeployableTurret>();
        deployedTurret.InitializeUtility();
        deployedTurret.owningPlayer = player;

        deployedObjects.Add(deployedTurret.gameObject);

        deployedTurret.transform.position = player.transform.position;
        deployedTurret.MoveToGround();

        StartCoroutine(deployedTurret.Activate());
        StartCoroutine(HandleLifespan(deployedTurret));
    }

    /// <summary>
    /// Left empty, so the base Reset logic that turns a running lifespan into a cooldown does not
    /// run for this utility.
    /// </summary>
    public override void Reset()
    {
    }

    public override void Disable(bool aIsDeath)
    {
        base.Disable(aIsDeath);
    }
}
