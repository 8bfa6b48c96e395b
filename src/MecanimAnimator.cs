using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Coroutines that wait for an Animator to enter a state (by name or tag) and play it out, then
/// run a callback.
/// </summary>
public static class MecanimAnimator
{
    public static IEnumerator WaitForAnimation(Animator aAnimator, string aStateName, int aLayer, Action aCallback, MonoBehaviour aOwner, float aDelay = 0f)
    {
        return WaitFor(aAnimator, aLayer, aCallback, aOwner, aDelay, info => info.IsName(aStateName));
    }

    public static IEnumerator WaitForAnimationByTag(Animator aAnimator, string aTag, int aLayer, Action aCallback, MonoBehaviour aOwner, float aDelay = 0f)
    {
        return WaitFor(aAnimator, aLayer, aCallback, aOwner, aDelay, info => info.IsTag(aTag));
    }

    /// <summary>
    /// Waits aDelay (on the game clock, for the transition to start), then until the state is
    /// entered, then until it has played once or been left.
    /// </summary>
    private static IEnumerator WaitFor(Animator aAnimator, int aLayer, Action aCallback, MonoBehaviour aOwner, float aDelay, Func<AnimatorStateInfo, bool> aIsState)
    {
        if (aDelay > 0f && aOwner != null)
            yield return NetWaitFor.Seconds(aOwner, aDelay);
        else
            yield return null;

        while (aAnimator != null && !aIsState(aAnimator.GetCurrentAnimatorStateInfo(aLayer)))
            yield return null;

        while (aAnimator != null)
        {
            AnimatorStateInfo info = aAnimator.GetCurrentAnimatorStateInfo(aLayer);
            if (!aIsState(info) || info.normalizedTime >= 1f)
                break;
            yield return null;
        }

        if (aCallback != null)
            aCallback();
    }
}
