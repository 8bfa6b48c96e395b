using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Helpers for lockstep play: fixed-point movement, deterministic choice among physics results,
/// and debug drawing/logging.
/// </summary>
public static class NetTools
{
    /// <summary>Moves by a fixed-point step, snapping the position to the fixed grid.</summary>
    public static void Translate(Transform aTransform, FixedVector2 aDelta)
    {
        Vector3 position = aTransform.position;
        FixedVector2 moved = ToFixed(position) + aDelta;
        aTransform.position = new Vector3((float)moved.x, (float)moved.y, position.z);
    }

    public static FixedVector2 ToFixed(Vector3 aPosition)
    {
        return new FixedVector2(aPosition.x, aPosition.y);
    }

    public static Fixed32 ToFixed(double aValue)
    {
        return aValue;
    }

    /// <summary>Seconds into the current state of the animator's base layer.</summary>
    public static float GetCurrentTime(Animator aAnimator)
    {
        if (aAnimator == null)
            return 0f;
        AnimatorStateInfo info = aAnimator.GetCurrentAnimatorStateInfo(0);
        return info.normalizedTime * info.length;
    }

    /// <summary>The nearest of the first aCount hits; equal distances go to the lower point.</summary>
    public static RaycastHit2D FindBestHit(RaycastHit2D[] aHits, int aCount)
    {
        int best = 0;
        for (int i = 1; i < aCount; i++)
        {
            if (aHits[i].distance < aHits[best].distance ||
                (aHits[i].distance == aHits[best].distance && ComparePoints(aHits[i].point, aHits[best].point) < 0))
                best = i;
        }
        return aCount > 0 ? aHits[best] : default(RaycastHit2D);
    }

    /// <summary>The collider among the first aCount nearest to aPosition, or null.</summary>
    public static Collider2D FindBestCol(Collider2D[] aColliders, int aCount, Vector3 aPosition)
    {
        Collider2D best = null;
        for (int i = 0; i < aCount; i++)
        {
            if (aColliders[i] != null && (best == null || CompareColliders(aColliders[i], best, aPosition) < 0))
                best = aColliders[i];
        }
        return best;
    }

    public static void SortByDistance(Collider2D[] aColliders, int aCount, Vector3 aPosition)
    {
        Array.Sort(aColliders, 0, aCount, Comparer<Collider2D>.Create((a, b) => CompareColliders(a, b, aPosition)));
    }

    private static int CompareColliders(Collider2D a, Collider2D b, Vector3 aPosition)
    {
        Vector2 pa = a.transform.position, pb = b.transform.position, origin = aPosition;
        int byDistance = (pa - origin).sqrMagnitude.CompareTo((pb - origin).sqrMagnitude);
        return byDistance != 0 ? byDistance : ComparePoints(pa, pb);
    }

    private static int ComparePoints(Vector2 a, Vector2 b)
    {
        return a.x != b.x ? a.x.CompareTo(b.x) : a.y.CompareTo(b.y);
    }

    public static void DrawBounds(Bounds aBounds, Color aColor)
    {
        Vector3 min = aBounds.min, max = aBounds.max;
        Debug.DrawRay(min, new Vector3(max.x - min.x, 0f), aColor);
        Debug.DrawRay(min, new Vector3(0f, max.y - min.y), aColor);
        Debug.DrawRay(max, new Vector3(min.x - max.x, 0f), aColor);
        Debug.DrawRay(max, new Vector3(0f, min.y - max.y), aColor);
    }

    /// <summary>Draws the two edges of a cone of half-width aHalfAngle (radians) around aAngle.</summary>
    public static void DrawCone(Vector3 aOrigin, float aRange, float aAngle, float aHalfAngle, Color aColor)
    {
        Debug.DrawRay(aOrigin, new Vector3(Mathf.Cos(aAngle - aHalfAngle), Mathf.Sin(aAngle - aHalfAngle)) * aRange, aColor);
        Debug.DrawRay(aOrigin, new Vector3(Mathf.Cos(aAngle + aHalfAngle), Mathf.Sin(aAngle + aHalfAngle)) * aRange, aColor);
    }

    public static void Log(string aMessage)
    {
        Debug.Log(aMessage);
        NetRandom.Log(aMessage);
    }
}
