/*
 * Drives jetpack flight from one player's input device on top of JetpackMovement. Initialize binds
 * the device from the player's description, and DoEnable stamps the start time in the air. Each
 * DoAction turns horizontal input into direction, speed and offset values in the shared movement
 * data and updates the body animators. It then descends or runs the base action, depending on
 * whether Jump is held. DoDisable fires OutOfFuel on every body animator.
 */
using System;
using UnityEngine;

public class InputJetpackMovement : JetpackMovement
{
	PlayerDescription playerDescription;
	private float horizontalInput = 0;

	// ---
	//  Initialization / Enabling
	// ---

	public override void Initialize()
	{
		base.Initialize();

		playerDescription = GetComponent<PlayerSharedData>().PlayerDescription;

		if(playerDescription != null)
		{
			data.device = playerDescription.InputDevice;
		}
	}

	public override void DoEnable()
	{
		base.DoEnable();

		// Set StartTime when enabled for our accurate position estimation using Rigidbody2D
		data.StartTimeInAir = NetTime.time32;
	}

	// ---
	//  Action / Updates
	// ---

	public override void DoAction()
	{
		// When input is blocked, the value is forced to zero, so the deadzone branch below stops
		// any sideways motion already under way.
		if (playerDescription.CanInput)
		{
			horizontalInput = InputUtilities.GetMovementInput(data.device);
		}
		else
		{
			horizontalInput = 0.0f;
		}

		// Deadzone for analog stick
		if(horizontalInput >= -0.1f && horizontalInput <= 0.1f)
		{
			// The reset runs only while a moving flag is set; once both flags are cleared, later
			// frames inside the deadzone skip it, so Idle is not retriggered every frame.
			if(data.isMovingLeft || data.isMovingRight)
			{
				data.horizontalPacket = Phys2dCollision.NothingPacket;
				data.crossDirection = Vector3.zero;
				data.horizontalSpeed = 0f;
				data.isMovingLeft = false;
				data.isMovingRight = false;
				foreach (Animator anim in bodyAnimators)
				{
					anim.SetInteger("WalkDirection", data.AnimationWalkDirection);
					anim.SetTrigger("Idle");
				}
			}
		}
		else
		{
			if(playerDescription.CanInput)
			{
				// The moving flag check limits this setup to a change of direction. The offset is
				// half the collider width plus 0.01, for example 0.51 for a width of 1, and it is
				// mirrored to -0.51 for rightward movement.
				if(horizontalInput < -0.1f && !data.isMovingLeft)
				{
					// Move left
					data.horizontalPacket = data.phys2dCollision.LeftPacket;
					data.horizontalSpeed = data.initialHorizontalSpeed;
					data.horizontalTimer = 0;
					data.horizontalOffset = (data.colliderSize.x / 2) + 0.01f;
					data.crossDirection = Vector3.back;
					data.FaceLeft();
					foreach (Animator anim in bodyAnimators)
					{
						anim.SetInteger("WalkDirection", 0);
					}
				}
				else if(horizontalInput > 0.1f && !data.isMovingRight)
				{
					// Move right
					data.horizontalPacket = data.phys2dCollision.RightPacket;
					data.horizontalSpeed = data.initialHorizontalSpeed;
					data.horizontalTimer = 0;
					data.horizontalOffset = -(data.colliderSize.x / 2) - 0.01f;
					data.crossDirection = Vector3.forward;
					data.FaceRight();
					foreach (Animator anim in bodyAnimators)
					{
						anim.SetInteger("WalkDirection", 3);
					}
				}
			}
		}

		// check if player released jump 
		if (!(data.device.GetButton("Jump")))
		{
			// Releasing Jump ends powered flight through Descend instead of the base action.
			Descend();
		}
		else
		{
			base.DoAction();
		}
	}

	// ---
	//  Disabling
	// ---

	public override void DoDisable()
	{
		base.DoDisable();

		foreach(Animator anim in bodyAnimators)
		{
			anim.SetTrigger("OutOfFuel");
		}
	}
}
