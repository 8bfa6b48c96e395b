/*
 * Handles the grounded state. On entry it clears the in-air flag, drops jump-related animator
 * triggers, forces a landing animation on animators still tagged InAir, and books the airborne
 * time recorded by the air states. On each frame with input allowed it first checks for a jump,
 * which needs a fresh press and no ceiling within 0.2. It then reads the horizontal axis: the dead
 * zone stops walking and sends Slide on slick ground, while input past it starts walking. On slick
 * ground the minimum speed is seeded from the previous speed, and the packet and offset are chosen
 * from the moving flag and the sign of the speed. On exit it re-aims the packet when the last
 * speed was negative and clears FinishJump.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InputPhys2dMovement : Phys2dMovement 
{
    PlayerDescription playerDescription;
    protected Animator[] anims;
    #region Public Methods

    /// <summary>
    /// Declares PressedJumpKey for the jump handoff sent in DoAction.
    /// </summary>
    public override List<string> SetupTransitionKeys ()
    {
        List<string> keys = base.SetupTransitionKeys ();
        keys.Add ("PressedJumpKey");
        return keys;
    }

    public override void Initialize()
    {
        base.Initialize();

        PlayerSharedData sharedData = GetComponent<PlayerSharedData>();

        anims = sharedData.MasterAnimator.animators;
        playerDescription = sharedData.PlayerDescription;

        if (playerDescription != null) data.device = playerDescription.InputDevice;
    }

	public override void DoEnable () 
    {
        base.DoEnable();

        data.IsInAir = false;
		// Triggers queued while airborne are cleared so they do not fire on the ground.
		foreach (Animator anim in anims)
		{
			anim.ResetTrigger("Jump");
			anim.ResetTrigger("TopOfJump");
			anim.ResetTrigger("JumpAgain");
			anim.ResetTrigger("OutOfFuel");
            AnimatorStateInfo currentState = anim.GetCurrentAnimatorStateInfo(0);
            if (currentState.IsTag("InAir"))
			{
                //Dirty but needed: Shooting weapons resets the landing animation trigger, so the animator is stuck in InAir forever
                if (!anim.GetCurrentAnimatorStateInfo(0).IsTag("IsShooting"))
				    anim.SetTrigger("FinishJump");
			}
		}

		// A value of 0 means no air time is pending. Stamped at 10.0 and landing at 11.25, this
		// adds 1.25 to both counters. The value is then zeroed so a later entry does not count it
		// again.
		if (data.StartTimeInAir != 0)
		{
			playerDescription.Profile.Stats.TimeAirborne += NetTime.time - (float)data.StartTimeInAir;
            SteamStats.Instance.IncrementStat("time_Airborne", NetTime.time - (float)data.StartTimeInAir);
			data.StartTimeInAir = 0;
		}
	}

	public override void DoAction ()
    {
        // Without input allowed, no jump or walk handling runs and tempIsJumping is left
        // unchanged, but the base physics still runs.
        if (!playerDescription.CanInput)
        {
            base.DoAction();
            return;
        }

		// tempIsJumping is true while Jump is still held from the air. It is cleared only once
		// Jump is released (below), so each jump needs a new press.
		if (data.device.GetButton("Jump") && !data.tempIsJumping)
		{
			// Probes 0.2 upward with the top packet for a ceiling.
			RaycastHit2D hit = data.phys2dCollision.CheckDirection(0.2f, (int)data.layerMask, data.phys2dCollision.TopPacket);

			if (hit.collider == null)
			{
				foreach (Animator anim in anims)
				{
					anim.SetTrigger ("Jump");
				}
				data.IsInAir = true;

                // A negative horizontal speed is dropped to 0 and both moving flags are cleared
                // before the jump.
                if (data.horizontalSpeed < 0)
                {
					data.horizontalSpeed = 0;
                    data.isMovingLeft = false;
                    data.isMovingRight = false;
				}

				data.lastHorizontalSpeed = 0;

				parentStateMachine.ReceiveMessage ("PressedJumpKey");
				// Returning skips the base movement this frame, since the state is being handed
				// over.
				return;
			}
			else
			{
				// With a ceiling overhead, Jump must be released and pressed again before another
				// attempt.
				data.tempIsJumping = true;
			}
		}
		else if (!data.device.GetButton("Jump"))
		{
			data.tempIsJumping = false;
		}

        Fixed32 horizontalInput = (Fixed32)InputUtilities.GetMovementInput(data.device, true);

        // In the dead zone, walking stops once. On slick ground Slide is sent and the packet stays
        // set. Otherwise the packet and cross direction are cleared.
        if (FixedMath.Abs(horizontalInput) <= (Fixed32)0.1f)
        {
            if (data.isMovingLeft || data.isMovingRight)
            {
                data.horizontalSpeed = (Fixed32)0;
                data.isMovingLeft = false;
                data.isMovingRight = false;
                foreach (Animator anim in anims)
                {
                    anim.SetInteger("WalkDirection", data.AnimationWalkDirection);
                    anim.SetTrigger("Idle");
                }
            }

            if (data.onSlickSurface)
            {
                parentStateMachine.ReceiveMessage("Slide");
            }
            else
            {
                data.crossDirection = Vector3.zero;
                data.horizontalPacket = Phys2dCollision.NothingPacket;
            }
        }
        else
        {
            if (horizontalInput < (Fixed32)(-0.1f) && !data.isMovingLeft)
            {
                // On slick ground horizontalSpeed is kept, and only minHorizontalSpeed is seeded.
                // A lastHorizontalSpeed of 0 or less gives the initial speed; the same previous
                // direction keeps it (3 stays 3); the opposite direction negates it (3 becomes
                // -3).
                if (data.onSlickSurface)
                {
                    if (data.lastMovingLeft)
                    {
                        data.minHorizontalSpeed = data.lastHorizontalSpeed <= 0 ? (Fixed32)data.initialHorizontalSpeed : data.lastHorizontalSpeed;
                    } 
                    else
                    {
                        data.minHorizontalSpeed = data.lastHorizontalSpeed <= 0 ? (Fixed32)data.initialHorizontalSpeed : -FixedMath.Abs(data.lastHorizontalSpeed);
                    }
                }
                else
                {
                    data.horizontalSpeed = (Fixed32)data.initialHorizontalSpeed;
                    data.minHorizontalSpeed = (Fixed32)data.initialHorizontalSpeed;
                }
                
                // The timer restarts at each direction change, on slick ground or not.
                data.horizontalTimer = (Fixed32)0;
                data.crossDirection = Vector3.back;
                data.FaceLeft();
                foreach (Animator anim in anims)
                {
                    anim.SetInteger("WalkDirection", 0);
                }

            }
            else if (horizontalInput > (Fixed32)0.1f && !data.isMovingRight)
            {
                if (data.onSlickSurface)
                {
                    if (data.lastMovingRight)
                    {
                        data.minHorizontalSpeed = data.lastHorizontalSpeed <= 0 ? (Fixed32)data.initialHorizontalSpeed : data.lastHorizontalSpeed;
                    } 
                    else
                    {
                        data.minHorizontalSpeed = data.lastHorizontalSpeed <= 0 ? (Fixed32)data.initialHorizontalSpeed : -FixedMath.Abs(data.lastHorizontalSpeed);
                    }
                }
                else
                {
                    data.horizontalSpeed = (Fixed32)data.initialHorizontalSpeed;
                    data.minHorizontalSpeed = (Fixed32)data.initialHorizontalSpeed;
                }

                data.horizontalTimer = (Fixed32)0;
                data.crossDirection = Vector3.forward;
                data.FaceRight();
                // WalkDirection 3 means right and 0 means left. Other states read these values.
                foreach (Animator anim in anims)
                {
                    anim.SetInteger("WalkDirection", 3);
                }
            }

            // A negative speed means the body is moving against the flag's direction, so the
            // opposite packet is used. For example, isMovingRight with speed -2 picks LeftPacket.
            // The left offset here is width/2 - 0.01, which is 0.49 for a width of 1. The right
            // offset is -0.51.
            if (data.isMovingRight)
            {
                if (data.horizontalSpeed >= 0)
                {
                    data.horizontalOffset = -((Fixed32)data.colliderSize.x / 2) - 0.01f;
                    data.horizontalPacket = data.phys2dCollision.RightPacket;
                }
                else
                {
                    data.horizontalOffset = (Fixed32)data.colliderSize.x / 2 - 0.01f;
                    data.horizontalPacket = data.phys2dCollision.LeftPacket;
                }
            }
            else if (data.isMovingLeft)
            {
                if (data.horizontalSpeed >= 0)
                {
                    data.horizontalOffset = (Fixed32)data.colliderSize.x / 2 - 0.01f;
                    data.horizontalPacket = data.phys2dCollision.LeftPacket;
                }
                else
                {
                    data.horizontalOffset = -((Fixed32)data.colliderSize.x / 2) - 0.01f;
                    data.horizontalPacket = data.phys2dCollision.RightPacket;
                }
            }
        }

		base.DoAction();
    }
        
    public override void DoDisable ()
	{
		base.DoDisable();

        // When the last speed was negative, the packet is pointed back along the moving flag and
        // lastHorizontalSpeed is zeroed.
        if (data.lastHorizontalSpeed < 0)
        {
            if (data.isMovingRight)
            {
                data.horizontalPacket = data.phys2dCollision.RightPacket;
            }
            else if (data.isMovingLeft)
            {
                data.horizontalPacket = data.phys2dCollision.LeftPacket;
            }
            data.lastHorizontalSpeed = 0;
        }

		// Clears a FinishJump that may have been set in DoEnable but not consumed, so it cannot
		// fire later.
		foreach (Animator anim in anims)
		{
			anim.ResetTrigger("FinishJump");
		}
	}

    #endregion
    #region Private Methods
    #endregion
}
