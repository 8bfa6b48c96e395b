/*
 * Runs a player's knockback state on top of the base fixed-point knockback physics. On entry it
 * triggers the Jump animation and, unless the player is stunned, stops horizontal walking; a
 * stunned player instead gets a collider-edge offset on the side away from the knockback. Each
 * tick, an unstunned player can steer or jump out. While not jumping, the base physics step runs
 * and the stun timer grows. Once the stun time has passed and ground lies within 0.2 below, it
 * reports "Finished". On exit it clears the knockback settings and drops the knocked-back flag one
 * frame later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Knockback : Phys2dKnockback
{
	PlayerDescription playerDescription;
	
	Animator[] animators;
	
	bool jumping;
	
	public override void Initialize()
	{
		base.Initialize();
		
		PlayerSharedData sharedData = GetComponent<PlayerSharedData>();
		animators = sharedData.MasterAnimator.animators;
		playerDescription = sharedData.PlayerDescription;
	}
	
	public override void DoEnable()
	{
		base.DoEnable();
		
		foreach(Animator animator in animators)
		{
			animator.SetTrigger("Jump");
		}
		
		// Unstunned players lose walking speed, so steering in HandleInput starts from rest.
		// Stunned ones get an offset of half the collider width plus 0.01, opposite the knockback
		// x velocity: width 1 with positive x gives -0.51.
		if(!physData.stunned)
		{
			physData.horizontalSpeed = 0;
			physData.horizontalTimer = 0;
			physData.ClearFacing(-1);
		}
		else if(physData.KnockbackVelocity.x > 0)
		{
			physData.horizontalOffset = -((Fixed32)physData.colliderSize.x / 2) - 0.01f;
		}
		else
		{
			physData.horizontalOffset = ((Fixed32)physData.colliderSize.x / 2) + 0.01f;
		}
		
		currentStunnedTime = 0;
		physData.IsKnockedBack = true;
		jumping = false;
	}
	
	public override void DoAction()
	{
		if(physData.IsKnockedBack)
		{
			if(!physData.stunned)
			{
				HandleInput();
			}
            // After a jump press, the base step and the stun timer are skipped while the jump or
            // jetpack message takes over.
            if (!jumping)
            {
                base.DoAction();
                if (NetRandom.LogEnabled)
                {
                    NetRandom.Log(string.Format("Knockback on {0}: {1} -> {2}", this.gameObject.name, NetTools.ToFixed(this.transform.position), NetTools.ToFixed(this.transform.position)));
                }
                currentStunnedTime += NetTime.deltaTime32;
            }
		}
		// Finishing needs both the elapsed stun time and a ground hit, so a player still in the
		// air stays in knockback.
		if(currentStunnedTime >= physData.KnockbackStunTime)
		{
			if(physData.phys2dCollision.CheckDirection(0.2f, physData.layerMask, physData.phys2dCollision.BottomPacket).collider != null)
			{
				parentStateMachine.ReceiveMessage("Finished");
			}
		}
	}
	
	private void HandleInput()
	{
		if(playerDescription.InputDevice.GetButtonDown("Jump"))
		{
			jumping = true;
			if(HiveManager.Instance.LevelSharedData.JetpacksEnabled)
			{
				parentStateMachine.ReceiveMessage("Jetpack");
			}
			else
			{
				parentStateMachine.ReceiveMessage("Jump");
			}
		}
		
		Fixed32 input;
		if(playerDescription.CanInput)
		{
			if(!playerDescription.InputDevice.hasMouse)
			{
				input = playerDescription.InputDevice.GetAxis("Move Horizontal");
			}
			else
			{
				input = playerDescription.GetKeyboardInput(true);
			}
		}
		else
		{
			input = 0;
		}
		
		// Input within 0.1 of zero counts as none and drops any walking and the horizontal probe.
		if(FixedMath.Abs(input) <= 0.1f)
		{
			if(physData.isMovingLeft || physData.isMovingRight)
			{
				physData.horizontalSpeed = 0;
				physData.isMovingLeft = false;
				physData.isMovingRight = false;
				
				foreach(Animator animator in animators)
				{
					animator.SetInteger("WalkDirection", physData.AnimationWalkDirection);
					animator.SetTrigger("Idle");
				}
			}
			physData.crossDirection = Vector3.zero;
			
			physData.horizontalPacket = Phys2dCollision.NothingPacket;
		}
		else if(input < -0.1f && !physData.isMovingLeft)
		{
			physData.horizontalPacket = physData.phys2dCollision.LeftPacket;
			physData.horizontalSpeed = (Fixed32)physData.initialHorizontalSpeed;
			physData.horizontalTimer = (Fixed32)0;
			physData.horizontalOffset = ((Fixed32)physData.colliderSize.x / 2) + 0.01f;
			physData.crossDirection = Vector3.back;
			
			physData.FaceLeft();
			// Steering cancels the knockback x velocity and keeps only the vertical part.
			ClearHorizontalVelocity();
			
			foreach(Animator animator in animators)
			{
				animator.SetInteger("WalkDirection", 0);
			}
		}
		else if(input > 0.1f && !physData.isMovingRight)
		{
			physData.horizontalPacket = physData.phys2dCollision.RightPacket;
			physData.horizontalSpeed = (Fixed32)physData.initialHorizontalSpeed;
			physData.horizontalTimer = (Fixed32)0;
			physData.horizontalOffset = -((Fixed32)physData.colliderSize.x / 2) - 0.01f;
			physData.crossDirection = Vector3.forward;
			
			physData.FaceRight();
			ClearHorizontalVelocity();
			
			foreach(Animator animator in animators)
			{
				animator.SetInteger("WalkDirection", 3);
			}
		}
	}
	
	public void Reset()
	{
		currentStunnedTime = 0;
	}
	
	void ClearHorizontalVelocity()
	{
		FixedVector2 velocity = physData.KnockbackVelocity;
		velocity.x = 0;
		physData.KnockbackVelocity = velocity;
	}
	
	public override void DoDisable()
	{
		base.DoDisable();
		
		// Leaving by a jump keeps the knockback velocity; any other exit zeroes it.
		if(!jumping)
		{
			physData.KnockbackVelocity = FixedVector2.zero;
		}
		physData.KnockbackStunTime = 0;
		physData.KnockbackBounces = false;
		// IsKnockedBack is cleared only after the current frame ends, through the coroutine below.
		StartCoroutine(ResetIsKnockedback());
	}
	
	IEnumerator ResetIsKnockedback()
	{
		yield return new WaitForEndOfFrame();
		
		physData.IsKnockedBack = false;
	}
}
