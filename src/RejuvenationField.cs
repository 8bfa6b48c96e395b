/*
 * Each activation starts the base cooldown and takes a DeployableRejuvenationField from the
 * deployable pool. It initializes the field, tracks it in deployedObjects, drops it to the ground
 * at the player's position and activates it. HandleLifespan deactivates it after the deployable
 * lifespan.
 */
using UnityEngine;

public class RejuvenationField : Utility
{
    /// <summary>
    /// Holds only the most recent deployment; earlier ones are still tracked through
    /// deployedObjects.
    /// </summary>
    private DeployableRejuvenationField rejuvenationField;

    public override void Disable(bool aIsDeath)
    {
        base.Disable(aIsDeath);
    }

    public override void ActivateAbility()
    {
        base.ActivateAbility();

        rejuvenationField = deployablePool.GetObjectComponent<DeployableRejuvenationField>();
        rejuvenationField.InitializeUtility();

        deployedObjects.Add(rejuvenationField.gameObject);

        rejuvenationField.transform.position = player.transform.position;
        rejuvenationField.MoveToGround();
        StartCoroutine(rejuvenationField.Activate());

        StartCoroutine(HandleLifespan(rejuvenationField));
    }
}
