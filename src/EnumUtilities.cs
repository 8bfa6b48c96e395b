using System;
using System.Collections.Generic;

public static class EnumUtilities
{
    /// <summary>True when the two flag values share any bit (e.g. Flying and Buzzer).</summary>
    public static bool HasFlag<T>(T aFlags, T aValue) where T : struct, Enum
    {
        return (Convert.ToInt64(aFlags) & Convert.ToInt64(aValue)) != 0;
    }

    public static T GetEnumValue<T>(string aName) where T : struct, Enum
    {
        return (T)Enum.Parse(typeof(T), aName.Trim());
    }

    /// <summary>The single-bit values contained in aFlags, lowest first.</summary>
    public static IEnumerable<T> GetIndividualFlags<T>(this T aFlags) where T : struct, Enum
    {
        long flags = Convert.ToInt64(aFlags);
        List<T> result = new List<T>();
        foreach (T value in Enum.GetValues(typeof(T)))
        {
            long bits = Convert.ToInt64(value);
            if (bits != 0 && (bits & (bits - 1)) == 0 && (flags & bits) == bits && !result.Contains(value))
                result.Add(value);
        }
        return result;
    }
}
