/*
 * A grenade that explodes shortly after anything on impactLayers comes within impactRadius. It
 * checks for this by polling at a fixed interval, not on every frame. If checkOnDelay is set,
 * polling only starts checkDelayTime seconds after the throw. The working copy of that flag is
 * reset from the serialized value on Start and on each RePool.
 */
using System.Collections;
using UnityEngine;
using TNetSdk;

public class GrenadeImpact : LaunchThrownWeaponProjectile
{
    [Header("Impact Properties")]
    [SerializeField] private LayerMask impactLayers;
    [SerializeField] private float impactExplodeDelay = 0.5f;
    [SerializeField] private float impactCheckFrequency = 0.5f;
    [SerializeField] private float impactRadius = 1f;
    [SerializeField] private bool checkOnDelay;
    [SerializeField] private float checkDelayTime;

    private bool didImpact;
    private float currentCheckTime;
    private bool pCheckOnDelay; //Private so we can reset it on each rePool

    public override void RePool()
    {
        base.RePool();

        didImpact = false;
        pCheckOnDelay = checkOnDelay;
    }

    private void Start()
    {
        pCheckOnDelay = checkOnDelay;
    }

    public override void OnThrow()
    {
        if (pCheckOnDelay)
            StartCoroutine(CheckDelayTimer());
    }

    protected override void Update()
    {
        base.Update();

        // Once an impact is found, didImpact stops further checks, so only one Impact coroutine is
        // ever started.
        if (!didImpact && !pCheckOnDelay)
            CheckVicinity();
    }

    private void CheckVicinity()
    {
        // currentCheckTime is a timestamp; if it is left over from an earlier use and already in
        // the past, the check just runs right away.
        if (currentCheckTime <= NetTime.time)
        {
            //Check if we hit anything
            if (NetPhysics.OverlapCircleAny(transform.position, impactRadius, impactLayers))
            {
                didImpact = true;
                StartCoroutine(Impact(impactExplodeDelay));
            }

            // With a frequency of 0.5, a check at time 10 means the next one comes at 10.5,
            // whether or not something was hit.
            currentCheckTime = NetTime.time + impactCheckFrequency;
        }
    }

    private IEnumerator Impact(float delay)
    {
        yield return NetWaitFor.Seconds(this, delay);
        Explode();
    }

    private IEnumerator CheckDelayTimer()
    {
        yield return NetWaitFor.Seconds(this, checkDelayTime);
        pCheckOnDelay = false;
    }
}
