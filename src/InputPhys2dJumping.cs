/*
 * Drives the rising phase of a jump from input. Horizontal handling matches the falling state,
 * except that the stop branch also clears the last-moving flags. The first release of Jump during
 * this jump ends the rise: it sets isRising, records the vertical speed as initialRisingTime,
 * clears tempIsJumping and flags a possible jetpack start. A press after that release fires
 * JumpAgain and, when jetpacks are enabled, sends DoubleJump. The base jumping physics then runs
 * on the updated data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InputPhys2dJumping : Phys2dJumping 
{
    Fixed32 horizontalInput;
    /// <summary>
    /// Becomes true on the first Jump release of this jump and is reset on every entry. It
    /// separates the initial held press from a second press.
    /// </summary>
    bool doubleCheck = false;

    PlayerDescription playerDescription;
    protected Animator[] animators;

	#region Public Methods

    /// <summary>
    /// Declares DoubleJump so the parent machine accepts the message sent in DoAction.
    /// </summary>
    public override List<string> SetupTransitionKeys()
    {
        List<string> keys = base.SetupTransitionKeys();
        keys.Add("DoubleJump");
        return keys;
    }

    public override void Initialize()
    {
        base.Initialize();
        PlayerSharedData sharedData = GetComponent<PlayerSharedData>();

        animators = sharedData.MasterAnimator.animators;
        playerDescription = sharedData.PlayerDescription;

        if (playerDescription != null) data.device = playerDescription.InputDevice;
    }

    public override void DoEnable()
    {
        base.DoEnable();

        // Timers are zeroed so each jump's timing starts from zero.
        airTime = 0;
        risingTime = 0;
        data.StartTimeInAir = NetTime.time32;

        isRising = false;
        doubleCheck = false;
    }

    public override void DoAction()
    {
        if (playerDescription.CanInput)
            horizontalInput = InputUtilities.GetMovementInput(data.device, true);
        else
            horizontalInput = 0;

        // In the dead zone, all four moving flags are cleared. Because lastMoving is cleared too,
        // the stop block and its Idle trigger run once per stop rather than every idle frame.
        if (FixedMath.Abs(horizontalInput) <= 0.1f)
        {
            if (data.isMovingLeft || data.isMovingRight || data.lastMovingLeft || data.lastMovingRight)
            {
                data.horizontalPacket = Phys2dCollision.NothingPacket;
                data.crossDirection = Vector3.zero;
                data.horizontalSpeed = 0;
                data.isMovingLeft = false;
                data.isMovingRight = false;
                data.lastMovingLeft = false;
                data.lastMovingRight = false;
                foreach (Animator anim in animators)
                {
                    anim.SetInteger("WalkDirection", data.AnimationWalkDirection);
                    anim.SetTrigger("Idle");
                }
            }    
        }
        else
        {
            // Motion starts only when the body is not already moving that way. The offset is half
            // the collider width plus 0.01, for example 0.51 for a width of 1, negated for the
            // right side.
            if (horizontalInput < -0.1f && !data.isMovingLeft)
            {
                data.horizontalPacket = data.phys2dCollision.LeftPacket;
                data.horizontalSpeed = (Fixed32)data.initialHorizontalSpeed;
                data.horizontalTimer = 0;
                data.horizontalOffset = (Fixed32)data.colliderSize.x / 2 + 0.01f;
                data.crossDirection = Vector3.back;
                data.FaceLeft();
                foreach (Animator anim in animators)
                {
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
                foreach (Animator anim in animators)
                {
                    anim.SetInteger("WalkDirection", 3);
                }
            }
        }
            

        // While Jump is held, isRising stays false. It turns true only in the release branch
        // below.
        if (data.device.GetButton("Jump"))
        {
            // The JumpAgain trigger fires on every held frame after a release, regardless of
            // JetpacksEnabled. Only the DoubleJump message depends on that flag.
            if (doubleCheck)
            {
                foreach (Animator anim in animators)
                {
                    anim.SetTrigger("JumpAgain");
                }

                if (HiveManager.Instance.LevelSharedData.JetpacksEnabled)
                {
                    parentStateMachine.ReceiveMessage("DoubleJump");
                }                
            }                            
            isRising = false;
        }
        else if (!data.device.GetButton("Jump") && !doubleCheck)
        {
            // This lets the falling state treat a later Jump press as a jetpack request.
            data.potentialJetpackActivation = true;
            isRising = true; 
            doubleCheck = true;
            // The vertical speed at the moment of release is kept as the rise's starting value.
            initialRisingTime = data.verticalSpeed;   
            data.tempIsJumping = false;
        }

        base.DoAction();
    }

	public override void DoDisable()
	{
        base.DoDisable();
	}

    #endregion
    #region Private Methods
    #endregion
}
