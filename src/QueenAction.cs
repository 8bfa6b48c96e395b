/*
 * A BossAction for the Queen with a random extra delay on its timing, a usable flag, and a
 * cooldown measured on NetTime's fixed-point clock.
 */
using UnityEngine;

[System.Serializable]
public class QueenAction : BossAction
{
    [SerializeField]
    [Tooltip("Maximum offset the action can have added to its timing.")]
    private float timingMaxOffset;
    [SerializeField]
    private bool usable = true;
    [SerializeField]
    private float cooldown;
    
    Fixed32 cooldown32;
    
    Fixed32 cooldownStartTime = (Fixed32)0;
    float currentOffset;
    
    public float TimingOffset
    {
        get { return currentOffset; }
    }

    public bool Usable
    {
        get { return usable; }
    }

    public bool IsOnCooldown
    {
        // The check is inclusive: with a cooldown of 2 started at time 10, it still reports true
        // at 12. The start time begins at 0, and cooldown32 is only set by Initialize.
        get { return (NetTime.time32 - cooldownStartTime) <= cooldown32; }
    }

    public void Initialize()
    {
        cooldown32 = (Fixed32)cooldown;
    }
    
    public void ConfigureTimingOffset()
    {
        currentOffset = NetRandom.Range(0f, timingMaxOffset);
    }
    
    public void StartCooldown()
    {
        cooldownStartTime = NetTime.time32;
    }

    public void Unlock()
    {
        usable = true;
    }
}
