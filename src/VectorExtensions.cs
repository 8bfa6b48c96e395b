/*
 * Extension forms of the range helpers: the Vector3 test forwards to VectorUtilities, the Vector2
 * one compares squared distances itself, and ToVector2 drops z.
 */
using UnityEngine;

public static class VectorExtensions
{
    public static bool WithinRange(this Vector3 aFirst, Vector3 aSecond, float aRange)
    {
        return VectorUtilities.WithinRange(aFirst, aSecond, aRange);
    }

    public static bool WithinRange(this Vector2 aFirst, Vector2 aSecond, float aRange)
    {
        return (aFirst - aSecond).sqrMagnitude <= aRange * aRange;
    }

    public static Vector2 ToVector2(this Vector3 aVector)
    {
        return new Vector2(aVector.x, aVector.y);
    }
}
