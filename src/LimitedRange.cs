using System;
using UnityEngine;

/// <summary>
/// A min/max pair set in the inspector (limits given by LimitedRangeAttribute).
/// </summary>
[Serializable]
public struct LimitedRange
{
    [SerializeField] private float min;
    [SerializeField] private float max;

    public LimitedRange(float aMin, float aMax)
    {
        min = aMin;
        max = aMax;
    }

    public float Min { get { return min; } }
    public float Max { get { return max; } }

    /// <summary>True when aValue lies in [Min, Max).</summary>
    public bool WithinRange(float aValue)
    {
        return aValue >= min && aValue < max;
    }
}
