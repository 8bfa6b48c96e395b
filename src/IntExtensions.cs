public static class IntExtensions
{
    /// <summary>True when the value lies in [-aRange, aRange].</summary>
    public static bool IsWithinRange(this int aValue, int aRange)
    {
        return aValue >= -aRange && aValue <= aRange;
    }
}
