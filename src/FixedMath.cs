/// <summary>
/// Math on Fixed32 done in integer steps, so results match bit for bit on every peer.
/// </summary>
public static class FixedMath
{
    public static readonly Fixed32 PI = Fixed32.FromRaw(205887);
    public static readonly Fixed32 HalfPI = Fixed32.FromRaw(102944);
    public static readonly Fixed32 TwoPI = Fixed32.FromRaw(411775);
    public static readonly Fixed32 Deg2Rad = Fixed32.FromRaw(1144);

    public static Fixed32 Abs(Fixed32 aValue) { return aValue.RawValue < 0 ? -aValue : aValue; }

    /// <summary>1 for zero and positive values, -1 for negative ones, as Mathf.Sign.</summary>
    public static Fixed32 Sign(Fixed32 aValue) { return aValue.RawValue < 0 ? -1 : 1; }

    public static Fixed32 Max(Fixed32 a, Fixed32 b) { return a > b ? a : b; }

    public static Fixed32 Clamp(Fixed32 aValue, Fixed32 aMin, Fixed32 aMax)
    {
        if (aValue < aMin) return aMin;
        if (aValue > aMax) return aMax;
        return aValue;
    }

    /// <summary>t is clamped to [0, 1].</summary>
    public static Fixed32 Lerp(Fixed32 a, Fixed32 b, Fixed32 t)
    {
        return a + (b - a) * Clamp(t, 0, 1);
    }

    public static Fixed32 Sqrt(Fixed32 aValue)
    {
        if (aValue.RawValue <= 0) return 0;
        // sqrt(raw * 2^16) is the raw result.
        ulong n = (ulong)aValue.RawValue << Fixed32.FractionBits, root = 0, bit = 1UL << 62;
        while (bit > n) bit >>= 2;
        while (bit != 0)
        {
            if (n >= root + bit) { n -= root + bit; root = (root >> 1) + bit; }
            else root >>= 1;
            bit >>= 2;
        }
        return Fixed32.FromRaw((long)root);
    }

    /// <summary>Sine of an angle in radians (Taylor series after folding into [-pi/2, pi/2]).</summary>
    public static Fixed32 Sin(Fixed32 aRadians)
    {
        Fixed32 x = aRadians % TwoPI;
        if (x > PI) x -= TwoPI;
        else if (x < -PI) x += TwoPI;
        if (x > HalfPI) x = PI - x;
        else if (x < -HalfPI) x = -PI - x;
        Fixed32 x2 = x * x, term = x, sum = x;
        for (int i = 1; i <= 5; i++)
        {
            term = -term * x2 / ((2 * i) * (2 * i + 1));
            sum += term;
        }
        return sum;
    }

    public static Fixed32 Cos(Fixed32 aRadians) { return Sin(aRadians + HalfPI); }

    /// <summary>Angle of (x, y) in radians, in [-pi, pi].</summary>
    public static Fixed32 Atan2(Fixed32 y, Fixed32 x)
    {
        if (x.RawValue == 0)
        {
            if (y.RawValue == 0) return 0;
            return y.RawValue > 0 ? HalfPI : -HalfPI;
        }
        Fixed32 ax = Abs(x), ay = Abs(y), angle;
        angle = ay <= ax ? Atan(ay / ax) : HalfPI - Atan(ax / ay);
        if (x.RawValue < 0) angle = PI - angle;
        return y.RawValue < 0 ? -angle : angle;
    }

    // Polynomial for atan on [0, 1], error below 1e-5.
    private static Fixed32 Atan(Fixed32 z)
    {
        Fixed32 z2 = z * z;
        Fixed32 p = Fixed32.FromRaw(1365);              // 0.0208351
        p = p * z2 - Fixed32.FromRaw(5579);             // 0.0851330
        p = p * z2 + Fixed32.FromRaw(11806);            // 0.1801410
        p = p * z2 - Fixed32.FromRaw(21647);            // 0.3302995
        p = p * z2 + Fixed32.FromRaw(65527);            // 0.9998660
        return p * z;
    }
}
