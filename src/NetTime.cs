using UnityEngine;

/// <summary>
/// Fixed-step game clock: each engine frame advances it by one step of 1/targetFrameRate
/// (1/60 when unset, 1/30 in lockstep play), counted in Fixed32 so every peer adds the same
/// bits. A paused game (timeScale 0) does not advance it.
/// </summary>
public static class NetTime
{
    private static int lastFrame;
    private static float lastTime;
    private static Fixed32 now;
    private static Fixed32 step = Fixed32.Fraction(1, 60);

    private static void Advance()
    {
        int frame = Time.frameCount;
        if (frame == lastFrame)
            return;
        int rate = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
        step = Time.timeScale > 0f ? Fixed32.Fraction(1, rate) : (Fixed32)0;
        // Frames since the last read count as far as the scaled clock ran, so paused ones add
        // nothing. In a fixed step that clock may lag a frame; a later read makes it up.
        int frames = Mathf.RoundToInt((Time.time - lastTime) * rate);
        if (Time.inFixedTimeStep && frames <= 0)
            return;
        now += Fixed32.Fraction(1, rate) * frames;
        lastTime += (float)frames / rate;
        if (!Time.inFixedTimeStep)
            lastFrame = frame;
    }

    public static Fixed32 time32 { get { Advance(); return now; } }
    public static Fixed32 deltaTime32 { get { Advance(); return step; } }
    public static float time { get { return (float)time32; } }
    public static float deltaTime { get { return (float)deltaTime32; } }
}
