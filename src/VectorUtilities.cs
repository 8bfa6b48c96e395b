using UnityEngine;

public static class VectorUtilities
{
    /// <summary>True when the two points are at most aRange apart.</summary>
    public static bool WithinRange(Vector3 aFirst, Vector3 aSecond, float aRange)
    {
        return (aFirst - aSecond).sqrMagnitude <= aRange * aRange;
    }

    /// <summary>True when the distance between the points lies in [aMinRange, aMaxRange].</summary>
    public static bool WithinRange(Vector3 aFirst, Vector3 aSecond, float aMinRange, float aMaxRange)
    {
        float sqrDistance = (aFirst - aSecond).sqrMagnitude;
        return sqrDistance >= aMinRange * aMinRange && sqrDistance <= aMaxRange * aMaxRange;
    }
}
