/*
 * Activates through the base deployable's coroutine and adds no behavior of its own.
 */
using System.Collections;

public class DeployableRejuvenationField : UtilityDeployable
{
    public override IEnumerator Activate()
    {
        yield return StartCoroutine(base.Activate());
    }
}
