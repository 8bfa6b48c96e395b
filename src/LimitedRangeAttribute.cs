/*
 * Property attribute that holds a minimum and a maximum float limit, set in the constructor and
 * changeable later through MinLimit and MaxLimit.
 */
using UnityEngine;

public class LimitedRangeAttribute : PropertyAttribute
{
    private float minLimit;
    private float maxLimit;

    public LimitedRangeAttribute(float aMinLimit, float aMaxLimit)
    {
        this.minLimit = aMinLimit;
        this.maxLimit = aMaxLimit;
    }

    public float MinLimit
    {
        set { minLimit = value; }

        get { return minLimit; }
    }

    public float MaxLimit
    {
        set { maxLimit = value; }

        get { return maxLimit; }
    }
}
