/*
 * Marks the player paused while active. Entering first closes any airborne interval: it adds the
 * time since StartTimeInAir to the profile and Steam stats, then zeroes it.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerPausedGame : State 
{
	PlayerSharedData playerSharedData;
	
    public override List<string> SetupTransitionKeys()
    {
        List<string> keys = new List<string>();
        return keys;
    }
	
	public override void Initialize()
	{
		base.Initialize();
		
		playerSharedData = GetComponent<PlayerSharedData>();
	}
	
    public override void DoEnable()
    {
		Phys2dSharedData data = playerSharedData.PhysSharedData;
		// A StartTimeInAir of 0 means no airborne interval is open.
		if (data.StartTimeInAir != 0)
		{
			playerSharedData.PlayerDescription.Profile.Stats.TimeAirborne += NetTime.time - data.StartTimeInAir;
			SteamStats.Instance.IncrementStat("time_Airborne", NetTime.time - data.StartTimeInAir);
			data.StartTimeInAir = 0;
		}
		
		playerSharedData.IsPaused = true;
    }
    
	public override void DoAction()
	{

	}

    public override void DoDisable()
    {
		playerSharedData.IsPaused = false;
    }
}
