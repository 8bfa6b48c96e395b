/// <summary>
/// Deterministic random stream: the whole state is the 32-bit seed, so equal seeds give equal
/// draws on every peer (a Weyl step mixed by a murmur finaliser).
/// </summary>
public class RNG
{
    public int seed;

    public RNG(int aSeed)
    {
        seed = aSeed;
    }

    public uint Next()
    {
        unchecked
        {
            uint z = (uint)seed + 0x9E3779B9u;
            seed = (int)z;
            z = (z ^ (z >> 16)) * 0x85EBCA6Bu;
            z = (z ^ (z >> 13)) * 0xC2B2AE35u;
            return z ^ (z >> 16);
        }
    }

    /// <summary>min inclusive, max exclusive; min when the range is empty.</summary>
    public int Range(int aMin, int aMax)
    {
        if (aMax <= aMin) return aMin;
        return aMin + (int)(((ulong)Next() * (ulong)((long)aMax - aMin)) >> 32);
    }

    /// <summary>Both ends inclusive.</summary>
    public float Range(float aMin, float aMax)
    {
        return aMin + (aMax - aMin) * (float)(Next() / (double)uint.MaxValue);
    }

    public Fixed32 Range(Fixed32 aMin, Fixed32 aMax)
    {
        long span = aMax.RawValue - aMin.RawValue;
        return Fixed32.FromRaw(aMin.RawValue + (long)(((System.Int128)span * Next()) / uint.MaxValue));
    }

    /// <summary>A value in [-aSpread, aSpread].</summary>
    public Fixed32 Spread(Fixed32 aSpread)
    {
        return Range(-aSpread, aSpread);
    }
}
