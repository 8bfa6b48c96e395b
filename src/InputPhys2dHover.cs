/*
 * Adds input to the jetpack hover. On entry it carries the previous horizontal momentum, picks the
 * initial side from the animator's WalkDirection, fires Jetpack and lights a booster. On each
 * frame it maps the horizontal and vertical axes to DIRECTION values for the base hover, resetting
 * the matching speed whenever a direction changes. On exit it adds the time spent hovering to the
 * profile stats and to the stat service.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class InputPhys2dHover : Phys2dHover 
{
    Animator[] animators;

    /// <summary>
    /// NetTime.time at entry. DoDisable subtracts it to get the hover duration.
    /// </summary>
    float jetpackStartingTime;

	#region Public Methods

    public override void Initialize()
    {
        base.Initialize();
        animators = GetComponent<PlayerSharedData>().MasterAnimator.animators;
    }

	public override void DoEnable()
	{
		base.DoEnable();

        jetpackStartingTime = NetTime.time;

		currentHorizontalSpeed = 0;
        horizontalDirection = DIRECTION.none;

        if (physData.isMovingLeft || physData.isMovingRight)
        {
            // The horizontal timer becomes the starting speed, clamped to [0, maxSpeed]. For
            // example, a timer of 1.5 with maxSpeed 1 gives 1. This only happens when a moving
            // flag was left set.
            currentHorizontalSpeed = FixedMath.Clamp(physData.horizontalTimer, 0, maxSpeed);
        }

		currentVerticalSpeed = 0;
        verticalDirection = DIRECTION.none;

        foreach (Animator anim in animators)
        {
            anim.SetTrigger("Jetpack");
        }

        // Reads the first animator only, so the array must hold at least one. A value above 1 (3
        // is written for right) means right; 0, 1 or less means left.
        if (animators[0].GetInteger("WalkDirection") > 1)
        {
            horizontalDirection = DIRECTION.right;
            SwitchBooster(DIRECTION.right);                
        }
        else
        {
            horizontalDirection = DIRECTION.left;
            SwitchBooster(DIRECTION.left);               
        }
		ActivateBooster();

		physData.StartTimeInAir = NetTime.time32;
	}

	public override void DoAction()
	{
        if (playerSharedData.PlayerDescription.CanInput)
            horizontalInput = InputUtilities.GetMovementInput(physData.device, true);
        else
            horizontalInput = 0;

        // Only input beyond ±0.1 changes direction. Inside the dead zone the previous direction
        // stays, so the booster keeps its side. The speed drops to 0 on a switch so acceleration
        // restarts in the new direction.
        if (horizontalInput > 0.1f)
        {
            if (horizontalDirection != DIRECTION.right)
            {
                foreach (Animator anim in animators)
                {
                    anim.SetInteger("WalkDirection", 3);
                }
                currentHorizontalSpeed = 0;
                horizontalDirection = DIRECTION.right;
                SwitchBooster(DIRECTION.right);
            }                        
        }
        else if (horizontalInput < -0.1f)
        {
            if (horizontalDirection != DIRECTION.left)
            {
                foreach (Animator anim in animators)
                {
                    anim.SetInteger("WalkDirection", 0);
                }
                currentHorizontalSpeed = 0;
                horizontalDirection = DIRECTION.left;
                SwitchBooster (DIRECTION.left);
            }
        }

        if (playerSharedData.PlayerDescription.CanInput)
            verticalInput = InputUtilities.GetMovementInput(physData.device, false);
        else
            verticalInput = 0;

        // Works the same as horizontal, without animator changes. Inside the dead zone
        // verticalDirection keeps its last value.
        if (verticalInput > 0.1f)
        {
            if (verticalDirection != DIRECTION.up)
            {
                currentVerticalSpeed = 0;               
                verticalDirection = DIRECTION.up;
            }
        }
        else if (verticalInput < -0.1f)
        {
            if (verticalDirection != DIRECTION.down)
            {
                currentVerticalSpeed = 0;
                verticalDirection = DIRECTION.down;
            }
        }

		base.DoAction();
    } 

    public override void DoDisable()
    {
        base.DoDisable();

        // Elapsed time is now minus the entry time. Entered at 12.0 and left at 15.5, this adds
        // 3.5 to both counters.
        playerSharedData.PlayerDescription.Profile.Stats.TimeAirborne += NetTime.time - jetpackStartingTime;
        SteamStats.Instance.IncrementStat("time_Airborne", NetTime.time - jetpackStartingTime);
    }

    #endregion
    #region Private Methods
    #endregion
}
