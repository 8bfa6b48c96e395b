using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shared random stream of the game. Lockstep peers set the same seed at flow start, draw in
/// the same order and so stay in step; the seed is the whole state and is compared to catch
/// desyncs. Log lines are kept (when LogEnabled) for desync dumps.
/// </summary>
public static class NetRandom
{
    private static RNG rng = new RNG(System.Environment.TickCount);
    private static Stack<int> savedSeeds = new Stack<int>();

    public static bool UseNet = false;
    public static bool LogEnabled = false;
    public static List<string> LogList = new List<string>();

    public static int seed
    {
        get { return rng.seed; }
        set { rng.seed = value; }
    }

    /// <summary>Switches to a given seed until RevertSeed puts the previous stream back.</summary>
    public static void OverwriteSeed(int aSeed)
    {
        savedSeeds.Push(rng.seed);
        rng.seed = aSeed;
    }

    public static void RevertSeed()
    {
        if (savedSeeds.Count > 0)
            rng.seed = savedSeeds.Pop();
    }

    public static int Range(int aMin, int aMax) { return rng.Range(aMin, aMax); }
    public static float Range(float aMin, float aMax) { return rng.Range(aMin, aMax); }
    public static Fixed32 Range(Fixed32 aMin, Fixed32 aMax) { return rng.Range(aMin, aMax); }
    public static Fixed32 Spread(Fixed32 aSpread) { return rng.Spread(aSpread); }

    public static Vector2 onUnitCircle
    {
        get
        {
            Fixed32 angle = rng.Range(0, FixedMath.TwoPI);
            return new Vector2((float)FixedMath.Cos(angle), (float)FixedMath.Sin(angle));
        }
    }

    public static Vector3 insideUnitSphere
    {
        get
        {
            Vector3 v;
            do
            {
                v = new Vector3(rng.Range(-1f, 1f), rng.Range(-1f, 1f), rng.Range(-1f, 1f));
            } while (v.x * v.x + v.y * v.y + v.z * v.z > 1f);
            return v;
        }
    }

    public static void Log(string aMessage)
    {
        if (LogEnabled)
            LogList.Add(aMessage);
    }

    /// <summary>Logs with the current seed and clock, to find where two peers' streams part.</summary>
    public static void LogFull(string aMessage)
    {
        if (LogEnabled)
            LogList.Add(string.Format("{0} [seed {1:x8} t {2}]", aMessage, seed, NetTime.time32));
    }
}
