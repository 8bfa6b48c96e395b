using UnityEngine;

/// <summary>
/// Text forms the level editor shows in its fields and parses back: vectors as "(x, y)" and
/// "(x, y, z)" with full float precision, never null.
/// </summary>
public static class StringUtilities
{
    /// <summary>A zero-padding format for a number with aDigits digits, e.g. 3 -> "000".</summary>
    public static string ConvertDigitCount(int aDigits)
    {
        return new string('0', Mathf.Max(1, aDigits));
    }

    public static string ToValidString(int aValue) { return aValue.ToString(); }
    public static string ToValidString(float aValue) { return aValue.ToString(); }
    public static string ToValidString(bool aValue) { return aValue.ToString(); }
    public static string ToValidString(string aValue) { return aValue ?? string.Empty; }

    public static string ToValidString(Vector2 aValue)
    {
        return "(" + aValue.x + ", " + aValue.y + ")";
    }

    public static string ToValidString(Vector3 aValue)
    {
        return "(" + aValue.x + ", " + aValue.y + ", " + aValue.z + ")";
    }
}
