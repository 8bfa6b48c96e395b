using System;
using UnityEngine;

/// <summary>
/// Physics2D overlap queries whose results come in one fixed order (nearest first, ties by
/// position), so every lockstep peer picks the same collider.
/// </summary>
public static class NetPhysics
{
    public static Collider2D OverlapCircle(Vector2 aPosition, float aRadius, int aLayerMask)
    {
        Collider2D[] found = Physics2D.OverlapCircleAll(aPosition, aRadius, aLayerMask);
        return NetTools.FindBestCol(found, found.Length, aPosition);
    }

    public static bool OverlapCircleAny(Vector2 aPosition, float aRadius, int aLayerMask)
    {
        return Physics2D.OverlapCircleAll(aPosition, aRadius, aLayerMask).Length > 0;
    }

    /// <summary>
    /// Fills aBuffer (grown when too small, hence returned) and sets aCount to the number found.
    /// </summary>
    public static Collider2D[] OverlapCircleNonAlloc(Vector2 aPosition, float aRadius, Collider2D[] aBuffer, out int aCount, int aLayerMask)
    {
        Collider2D[] found = Physics2D.OverlapCircleAll(aPosition, aRadius, aLayerMask);
        NetTools.SortByDistance(found, found.Length, aPosition);
        if (aBuffer == null || aBuffer.Length < found.Length)
            aBuffer = new Collider2D[Math.Max(found.Length, aBuffer == null ? 0 : aBuffer.Length * 2)];
        Array.Copy(found, aBuffer, found.Length);
        aCount = found.Length;
        return aBuffer;
    }

    public static Collider2D OverlapArea(Vector2 aPointA, Vector2 aPointB, int aLayerMask)
    {
        Collider2D[] found = Physics2D.OverlapAreaAll(aPointA, aPointB, aLayerMask);
        return NetTools.FindBestCol(found, found.Length, (aPointA + aPointB) / 2f);
    }
}
