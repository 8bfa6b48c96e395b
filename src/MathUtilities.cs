using System;

public static class MathUtilities
{
    /// <summary>Wraps aValue into [aMin, aMax), e.g. an angle into [-pi, pi).</summary>
    public static float Cycle(float aValue, float aMin, float aMax)
    {
        float range = aMax - aMin;
        if (range <= 0f)
            return aMin;
        float offset = (aValue - aMin) % range;
        return (offset < 0f ? offset + range : offset) + aMin;
    }

    public static int RoundToNearestMultiple(int aValue, int aMultiple)
    {
        if (aMultiple == 0)
            return aValue;
        return (int)Math.Round((double)aValue / aMultiple, MidpointRounding.AwayFromZero) * aMultiple;
    }

    /// <summary>Decimal digits of the number, sign not counted; 0 has one digit.</summary>
    public static int DigitCount(int aValue)
    {
        long value = Math.Abs((long)aValue);
        int digits = 1;
        while (value >= 10)
        {
            value /= 10;
            digits++;
        }
        return digits;
    }
}
