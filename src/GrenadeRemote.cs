/*
 * A grenade that explodes only when RemoteDetonate is called, after the delay it is given.
 */
using System.Collections;
using UnityEngine;
using TNetSdk;

public class GrenadeRemote : LaunchThrownWeaponProjectile
{
    private float explosionDelay;

    public void RemoteDetonate(float explodeSequenceDelay)
    {
        // The delay is kept in a field so the coroutine can read it.
        explosionDelay = explodeSequenceDelay;
        StartCoroutine(ExplodeOnDelay());
    }

    private IEnumerator ExplodeOnDelay()
    {
        yield return NetWaitFor.Seconds(this, explosionDelay);
        Explode();
    }
}
