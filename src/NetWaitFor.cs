using System.Collections;
using UnityEngine;

/// <summary>
/// Coroutine waits measured on the game clock (NetTime) or in frames, so lockstep peers resume on
/// the same frame.
/// </summary>
public static class NetWaitFor
{
    public static Coroutine Seconds(MonoBehaviour aOwner, float aSeconds)
    {
        return aOwner.StartCoroutine(WaitSeconds(aSeconds));
    }

    public static IEnumerator Frames(int aFrames)
    {
        for (int i = 0; i < aFrames; i++)
            yield return null;
    }

    private static IEnumerator WaitSeconds(Fixed32 aSeconds)
    {
        Fixed32 end = NetTime.time32 + aSeconds;
        do
        {
            yield return null;
        } while (NetTime.time32 < end);
    }
}
