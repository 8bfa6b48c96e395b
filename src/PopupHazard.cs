/*
 * Pops a hazard up when targets come near and keeps its collision live only for short windows.
 * Update polls a circle every vicinityCheckRate seconds. The first detection sets the animator's
 * "Active" bool, and an empty check resets the animator, stops coroutines and stops listening when
 * checksVicinity is set. DoCollisionCheck is public, and nothing in this file calls it. It turns
 * listening on for collisionResetDelay seconds and can start a cooldown that sets "OnCooldown",
 * then clears it or, for oneShot, returns both bools to idle. Start must run before any of these,
 * since it caches OnCollision and turns listening off.
 */
using UnityEngine;
using System.Collections;
using System;


public class PopupHazard : MonoBehaviour
{
    [Header("Components")]
    [SerializeField]
    private Animator hazardAnimator;

    [Header("Preferences")]
    [Tooltip("Optimization: checks if object is onscreen and enables and disables it accordingly")]
    [SerializeField]
    private bool checksVicinity = true;

    [SerializeField]
    [Tooltip("Will check for collision once and then return animator to an idle state until told to reactivate.")]
    private bool oneShot;

    [SerializeField]
    [Tooltip("Time after doing a collision check for the collider to turn back off.")]
    private float collisionResetDelay = 0.25f;

    [Tooltip("If 'usesCooldown' is true, object will begin cooldown after collision check for 'cooldownTime' duration.")]
    [SerializeField]
    private bool usesCooldown = true;

    [SerializeField]
    private float cooldownTime = 3;

    [SerializeField]
    private bool randomizeCooldown;

    [SerializeField]
    private float cooldownRandomMin = 1;

    [SerializeField]
    private float cooldownRandomMax = 3;

    [Header("Vicinity Fields")]
    [SerializeField]
    private LayerMask targetLayers;

    [SerializeField]
    private float vicinityRadius = 12;

    [SerializeField]
    private float vicinityCheckRate = 0.125f;

    private OnCollision onCollision;

    private float currentVicinityCheckTime;

    private bool inActiveVicinity;

    void Start()
    {
        onCollision = GetComponent<OnCollision>();
        onCollision.isListening = false;
    }

    void Update()
    {
        currentVicinityCheckTime -= NetTime.deltaTime;

        if (currentVicinityCheckTime <= 0)
        {
            bool objectDetected = NetPhysics.OverlapCircleAny(transform.position, vicinityRadius, targetLayers);

            if (objectDetected == true)
            {
                // Activation happens only on the change from out of range to in range; staying in
                // range does not set "Active" again.
                if (inActiveVicinity == false)
                {
                    inActiveVicinity = true;
                    ActivateAnimator();
                }
            }
            else
            {
                // Cleanup runs on every check that finds nothing, not only when a target leaves.
                inActiveVicinity = false;
                Cleanup();
            }

            currentVicinityCheckTime = vicinityCheckRate;
        }
    }

    public void ActivateAnimator()
    {
        // With checksVicinity false, activation works at any range; otherwise it needs a target
        // detected by the last check.
        if (checksVicinity == false || inActiveVicinity == true)
        {
            hazardAnimator.SetBool("Active", true);
        }
        else
        {
            Debug.LogError("You're trying to activate me, but I'm out of range so I won't go. Set 'checksVicinity' to False if you want me to.");
        }
    }

    public void DoCollisionCheck()
    {
        onCollision.isListening = true;
        StartCoroutine(DelayedCollisionReset());
        if(usesCooldown == true)
        {
            StartCoroutine(Cooldown());
        }
    }

    private IEnumerator DelayedCollisionReset()
    {
        yield return NetWaitFor.Seconds(this, collisionResetDelay);

        onCollision.isListening = false;
        // A oneShot without cooldown returns to idle as soon as the window closes; with a
        // cooldown, Cooldown does that instead.
        if(oneShot == true && usesCooldown == false)
        {
            ResetAnimatorValues();
        }
    }

    private IEnumerator Cooldown()
    {
        hazardAnimator.SetBool("OnCooldown", true);

        if(randomizeCooldown)
        {
            // With the default range, the wait is picked between 1 and 3 seconds.
            float randomTime = NetRandom.Range(cooldownRandomMin, cooldownRandomMax);
            yield return NetWaitFor.Seconds(this, randomTime);
        }
        else
        {
            yield return NetWaitFor.Seconds(this, cooldownTime);
        }
        
        if(oneShot == true)
        {
            ResetAnimatorValues();
        }
        else
        {
            hazardAnimator.SetBool("OnCooldown", false);
        }
    }

    private void Cleanup()
    {
        if (checksVicinity == true)
        {
            ResetAnimatorValues();
            // Stopping coroutines also cancels a pending DelayedCollisionReset, so listening is
            // cleared directly on the next line.
            StopAllCoroutines();
            onCollision.isListening = false;
        }
    }

    private void ResetAnimatorValues()
    {
        hazardAnimator.SetBool("Active", false);
        hazardAnimator.SetBool("OnCooldown", false);
    }
}
