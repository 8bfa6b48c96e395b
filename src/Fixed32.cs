using System;

/// <summary>
/// Fixed-point number (48.16) for lockstep simulation: every peer computes the same bits.
/// </summary>
[Serializable]
public struct Fixed32 : IEquatable<Fixed32>
{
    public const int FractionBits = 16;
    public const long OneRaw = 1L << FractionBits;

    public long RawValue;

    public static Fixed32 FromRaw(long aRaw) { Fixed32 f; f.RawValue = aRaw; return f; }

    public static Fixed32 Fraction(long aNumerator, long aDenominator)
    {
        return FromRaw((aNumerator << FractionBits) / aDenominator);
    }

    public static implicit operator Fixed32(int aValue) { return FromRaw((long)aValue << FractionBits); }
    public static implicit operator Fixed32(float aValue) { return FromRaw((long)Math.Round((double)aValue * OneRaw)); }
    public static implicit operator Fixed32(double aValue) { return FromRaw((long)Math.Round(aValue * OneRaw)); }
    public static explicit operator int(Fixed32 aValue) { return (int)(aValue.RawValue >> FractionBits); }
    public static implicit operator float(Fixed32 aValue) { return (float)((double)aValue.RawValue / OneRaw); }
    public static explicit operator double(Fixed32 aValue) { return (double)aValue.RawValue / OneRaw; }

    public static Fixed32 operator +(Fixed32 a, Fixed32 b) { return FromRaw(a.RawValue + b.RawValue); }
    public static Fixed32 operator -(Fixed32 a, Fixed32 b) { return FromRaw(a.RawValue - b.RawValue); }
    public static Fixed32 operator -(Fixed32 a) { return FromRaw(-a.RawValue); }
    public static Fixed32 operator *(Fixed32 a, Fixed32 b) { return FromRaw((long)(((Int128)a.RawValue * b.RawValue) >> FractionBits)); }
    public static Fixed32 operator /(Fixed32 a, Fixed32 b) { return FromRaw((long)(((Int128)a.RawValue << FractionBits) / b.RawValue)); }
    public static Fixed32 operator %(Fixed32 a, Fixed32 b) { return FromRaw(a.RawValue % b.RawValue); }

    public static bool operator ==(Fixed32 a, Fixed32 b) { return a.RawValue == b.RawValue; }
    public static bool operator !=(Fixed32 a, Fixed32 b) { return a.RawValue != b.RawValue; }
    public static bool operator <(Fixed32 a, Fixed32 b) { return a.RawValue < b.RawValue; }
    public static bool operator >(Fixed32 a, Fixed32 b) { return a.RawValue > b.RawValue; }
    public static bool operator <=(Fixed32 a, Fixed32 b) { return a.RawValue <= b.RawValue; }
    public static bool operator >=(Fixed32 a, Fixed32 b) { return a.RawValue >= b.RawValue; }

    // Engine vectors scaled by a fixed factor become fixed vectors (Vector2 * Fixed32).
    public static FixedVector2 operator *(UnityEngine.Vector2 v, Fixed32 f) { return new FixedVector2(v.x * f, v.y * f); }
    public static FixedVector2 operator *(Fixed32 f, UnityEngine.Vector2 v) { return new FixedVector2(v.x * f, v.y * f); }

    public bool Equals(Fixed32 aOther) { return RawValue == aOther.RawValue; }
    public override bool Equals(object aOther) { return aOther is Fixed32 && ((Fixed32)aOther).RawValue == RawValue; }
    public override int GetHashCode() { return RawValue.GetHashCode(); }

    public override string ToString() { return ((double)this).ToString("0.#####", System.Globalization.CultureInfo.InvariantCulture); }
}
