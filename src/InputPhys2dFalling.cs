/*
 * Drives the falling phase from player input. On each frame it reads the horizontal axis, writes
 * the resulting direction, speed, facing and collision packet into the shared physics data, and
 * then lets the base falling state move the body. Pressing Jump after it has been released, or
 * after the jumping state has flagged a possible jetpack start, sends PressedJumpKey when jetpacks
 * are enabled. Enable and disable fire the animator triggers for the top of the jump, a renewed
 * jump or the landing. Initialize must run first, because the animators and the player description
 * come from PlayerSharedData.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InputPhys2dFalling : Phys2dFalling 
{
	/// <summary>
	/// Horizontal axis value for this frame, or 0 while the player may not give input.
	/// </summary>
	protected float horizontalInput;

	/// <summary>
	/// Becomes true on the first frame Jump is not held. A press after that counts as a new press
	/// rather than the one carried over from the jump.
	/// </summary>
	bool falling = false;
	/// <summary>
	/// Set when this state hands over to the jetpack, so DoDisable fires JumpAgain instead of
	/// FinishJump and then clears the flag.
	/// </summary>
	bool animateJumpAgain = false;

	Animator[] anims;

    PlayerDescription playerDescription;

	#region Public Methods

    /// <summary>
    /// Declares PressedJumpKey so the parent state machine accepts the message DoAction sends.
    /// </summary>
    public override List<string> SetupTransitionKeys()
    {
        List<string> keys = base.SetupTransitionKeys();
        keys.Add("PressedJumpKey");
        return keys;
    }

	public override void Initialize () 
	{
		base.Initialize();
        PlayerSharedData sharedData = GetComponent<PlayerSharedData>();

        anims = sharedData.MasterAnimator.animators;
        playerDescription = sharedData.PlayerDescription;

        // The device is copied only when a description exists. Otherwise data.device keeps
        // whatever it already held.
        if (playerDescription != null) data.device = playerDescription.InputDevice;
	}

	public override void DoEnable () 
	{
        base.DoEnable();

		// Cleared on every entry so a Jump still held from the jumping state does not trigger a
		// jetpack at once.
		falling = false;
		if (data.IsInAir)
		{
			foreach (Animator anim in anims)
			{
				anim.SetTrigger("TopOfJump");
			}
		}
		// Airborne start time. The grounded movement state later subtracts it from the current
		// time to add airborne time to the stats.
		data.StartTimeInAir = NetTime.time32;
	}

	public override void DoAction()
    {
        data.IsFalling = true;

        if (playerDescription.CanInput)
		    horizontalInput = InputUtilities.GetMovementInput(data.device, true);
		else
			horizontalInput = 0f;

        // The dead zone is ±0.1. With input 0.05 and isMovingRight set, the packet, cross
        // direction and speed are cleared and Idle fires.
        if (horizontalInput >= -0.1f && horizontalInput <= 0.1f)
        {
            if (data.isMovingLeft || data.isMovingRight || data.lastMovingLeft || data.lastMovingRight)
            {
                data.horizontalPacket = Phys2dCollision.NothingPacket;
                data.crossDirection = Vector3.zero;
                data.horizontalSpeed = 0;
                data.isMovingLeft = false;
                data.isMovingRight = false;
                StopAllCoroutines();
				foreach (Animator anim in anims)
				{
                    anim.SetInteger("WalkDirection", data.AnimationWalkDirection);
					anim.SetTrigger("Idle");
				}
            }
        }
        else if (playerDescription.CanInput)
        {
            // Motion only starts when the body is not already moving that way, so holding left
            // does not reset speed and timer every frame. The offset is half the collider width
            // plus 0.01: a width of 1 gives 0.51, and the right branch uses -0.51.
            if (horizontalInput < -0.1f && !data.isMovingLeft)
            {
                data.horizontalPacket = data.phys2dCollision.LeftPacket;
                data.horizontalSpeed = (Fixed32)data.initialHorizontalSpeed;
                data.horizontalTimer = 0;
                data.horizontalOffset = (Fixed32)data.colliderSize.x / 2 + 0.01f;
                data.crossDirection = Vector3.back;
                data.FaceLeft();
                foreach (Animator anim in anims)
                {
                    // WalkDirection 0 means left and 3 means right. The hover state treats any
                    // value above 1 as right.
                    anim.SetInteger("WalkDirection", 0);
                }
            }
            else if (horizontalInput > 0.1f && !data.isMovingRight)
            {
                data.horizontalPacket = data.phys2dCollision.RightPacket;
                data.horizontalSpeed = (Fixed32)data.initialHorizontalSpeed;
                data.horizontalTimer = 0;
                data.horizontalOffset = -((Fixed32)data.colliderSize.x / 2) - 0.01f;
                data.crossDirection = Vector3.forward;
                data.FaceRight();
                foreach (Animator anim in anims)
                {
                    anim.SetInteger("WalkDirection", 3);
                }
            }
        }

        if (data.device.GetButton("Jump"))
        {
            // potentialJetpackActivation is set by the jumping state when Jump is released during
            // the rise.
            if (data.potentialJetpackActivation || falling)
            {
                if (HiveManager.Instance.LevelSharedData.JetpacksEnabled)
                {
                    animateJumpAgain = true;
                    // Vertical speed and timer are zeroed before the handoff, so the jetpack
                    // starts from rest vertically.
                    data.verticalSpeed = 0;
                    data.verticalTimer = 0;
                    parentStateMachine.ReceiveMessage("PressedJumpKey");
                }
            }
            // The grounded states refuse a new jump while tempIsJumping is true, so holding Jump
            // through a landing does not jump again.
            data.tempIsJumping = true;
        }
        else
        {
            data.tempIsJumping = false;
            falling = true;
        }

        // The base falling physics runs after the input has updated the shared data.
        base.DoAction();
	}

    public override void DoDisable () 
	{
		base.DoDisable();

        data.IsFalling = false;
		StopAllCoroutines();

		// JumpAgain fires when leaving for the jetpack. Otherwise FinishJump fires only while
		// IsInAir is still set.
		if (animateJumpAgain)
		{
			foreach (Animator anim in anims)
			{
                anim.SetTrigger("JumpAgain");
			}
            animateJumpAgain = false;
		}
        else if (data.IsInAir)
		{
			foreach (Animator anim in anims)
			{
				anim.SetTrigger("FinishJump");
			}
		}
	}

	#endregion
	#region Private Methods

    #endregion
}
