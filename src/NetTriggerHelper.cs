using UnityEngine;

/// <summary>
/// Polls what overlaps a trigger collider each frame instead of relying on physics callbacks, in
/// a fixed order, and reports which colliders entered or left since the previous poll.
/// </summary>
public class NetTriggerHelper
{
    public Collider2D[] current;
    public Collider2D[] entering;
    public Collider2D[] leaving;

    private Collider2D[] previous;
    private int currentCount;
    private int previousCount;
    private int layerMask;

    public NetTriggerHelper(int aLayerMask, int aCapacity = 16)
    {
        layerMask = aLayerMask;
        current = new Collider2D[aCapacity];
        previous = new Collider2D[aCapacity];
        entering = new Collider2D[aCapacity];
        leaving = new Collider2D[aCapacity];
    }

    /// <summary>Polls the overlaps of aTrigger (itself excluded) into current; returns their count.</summary>
    public int UpdateFor(Collider2D aTrigger)
    {
        Collider2D[] swap = previous;
        previous = current;
        previousCount = currentCount;
        current = swap;
        currentCount = 0;
        if (aTrigger == null || !aTrigger.enabled || !aTrigger.gameObject.activeInHierarchy)
            return 0;

        Bounds bounds = aTrigger.bounds;
        Collider2D[] found = aTrigger is CircleCollider2D
            ? Physics2D.OverlapCircleAll(bounds.center, bounds.extents.x, layerMask)
            : Physics2D.OverlapAreaAll(bounds.min, bounds.max, layerMask);
        NetTools.SortByDistance(found, found.Length, bounds.center);
        for (int i = 0; i < found.Length && currentCount < current.Length; i++)
        {
            if (found[i] != aTrigger)
                current[currentCount++] = found[i];
        }
        return currentCount;
    }

    /// <summary>Fills entering with the colliders found now but not at the previous poll.</summary>
    public int FindEntering()
    {
        return Difference(current, currentCount, previous, previousCount, entering);
    }

    /// <summary>Fills leaving with the colliders found at the previous poll but not now.</summary>
    public int FindLeaving()
    {
        return Difference(previous, previousCount, current, currentCount, leaving);
    }

    /// <summary>Forgets every overlap, so everything still there counts as entering again.</summary>
    public void Clear()
    {
        System.Array.Clear(current, 0, current.Length);
        System.Array.Clear(previous, 0, previous.Length);
        currentCount = previousCount = 0;
    }

    private static int Difference(Collider2D[] aFrom, int aFromCount, Collider2D[] aWithout, int aWithoutCount, Collider2D[] aResult)
    {
        int count = 0;
        for (int i = 0; i < aFromCount; i++)
        {
            if (System.Array.IndexOf(aWithout, aFrom[i], 0, aWithoutCount) < 0 && count < aResult.Length)
                aResult[count++] = aFrom[i];
        }
        return count;
    }
}
