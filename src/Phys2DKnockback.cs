/*
 * Moves the player through a knockback arc each tick from the velocity in the shared physics data,
 * and ends the state when the probe finds ground below. The velocity is copied into a local and
 * changed by wall, ceiling and ground checks and by gravity. It is written back at the end, so the
 * next tick resumes from it. While not stunned, horizontal input still steers the player on top of
 * the knockback motion.
 */
using UnityEngine;
using System.Collections.Generic;

public class Phys2dKnockback : State
{
    [SerializeField] float gravity;
    [SerializeField] Vector2 terminalVelocity;

    protected Phys2dSharedData physData;

    protected BoxCollider2D playerCollider;

    protected Fixed32 currentStunnedTime = 0;

    /// <summary>
    /// Only "Finished" is sent from this class, when the player lands.
    /// </summary>
    public override List<string> SetupTransitionKeys()
    {
        List<string> transitionKeys = new List<string>();

        transitionKeys.Add("Finished");
        
        return transitionKeys;
    }

    public override void Initialize()
    {
        base.Initialize();
	
        physData = GetComponent<Phys2dSharedData>();
        playerCollider = GetComponent<BoxCollider2D>();

        // Vertical speed from the previous state is zeroed because knockback motion here comes
        // only from KnockbackVelocity.
        physData.verticalSpeed = 0;
    }

    public override void DoAction()
    {
        FixedVector2 velocity = physData.KnockbackVelocity;
        RaycastHit2D hit;
        
        // Steering example: with initialHorizontalSpeed 2, max 8, no modifier and horizontalTimer
        // 0.5, the speed becomes 5. The timer grows by deltaTime times horizontalAcceleration.
        if (!physData.stunned && physData.horizontalPacket.Direction != Vector2.zero)
        {
            physData.horizontalTimer += NetTime.deltaTime32 * physData.horizontalAcceleration;
            physData.horizontalSpeed = FixedMath.Lerp(physData.initialHorizontalSpeed, physData.maxHorizontalSpeed + physData.horizontalSpeedModifier, physData.horizontalTimer);

            hit = physData.phys2dCollision.CheckDirection((physData.maxHorizontalSpeed * NetTime.deltaTime32), physData.layerMask, physData.horizontalPacket);
            if (hit.collider != null)
            {
                // Only a face exactly opposing the move direction counts as a wall. The player is
                // snapped against it, and both the steering and the knockback x are stopped.
                if (Vector3.Dot(hit.normal, physData.horizontalPacket.Direction) == -1)
                {
                    physData.phys2dCollision.SetHorizontalPosition(hit.point, physData.horizontalOffset);
                    physData.horizontalSpeed = 0;
                    physData.horizontalTimer = 0;
                    velocity.x = 0.0f;
                }
            }
            
            NetTools.Translate(physData.playerTransform, physData.horizontalPacket.Direction * physData.horizontalSpeed * NetTime.deltaTime32);
        }
        
        // Probes down while falling and up otherwise, so a velocity.y of exactly 0 uses the top
        // probe, and any hit there also ends the knockback in the else branch.
        Phys2dCollision.DirectionPacket directionPacket =
            (velocity.y < 0)? physData.phys2dCollision.BottomPacket : physData.phys2dCollision.TopPacket;
        Phys2dCollision.Phys2dContactPoint cp;
        hit = physData.phys2dCollision.CheckDirection(.2f, physData.layerMask, directionPacket, out cp);
        if (hit.collider != null)
        {
            if (velocity.y > 0)
            {
                // Only a contact at the top centre stops upward motion, and the player is placed
                // half a collider height below the ceiling point.
                if (cp == Phys2dCollision.Phys2dContactPoint.topCenter)
                {
                    physData.phys2dCollision.SetVerticalPosition(hit.point, -(physData.colliderSize.y / 2));
                    velocity.y = 0;
                }
            }
            else
            {
                // Returning here skips writing velocity back, so the stored KnockbackVelocity
                // keeps its last value.
                parentStateMachine.ReceiveMessage("Finished");
                return;
            }
        }
        
        if (velocity.x != 0)
        {
            // Knockback x is checked separately from steering, in the direction of velocity.x's
            // sign, and is zeroed on any hit.
            directionPacket = (velocity.x > 0)? physData.phys2dCollision.RightPacket : physData.phys2dCollision.LeftPacket;
            hit = physData.phys2dCollision.CheckDirection(physData.maxHorizontalSpeed * NetTime.deltaTime32,
                physData.layerMask, directionPacket);
            if (hit.collider != null)
            {
                physData.phys2dCollision.SetHorizontalPosition(hit.point, physData.horizontalOffset);
                velocity.x = 0;
            }
        }

        // This moves transform, while the steering above moves physData.playerTransform.
        NetTools.Translate(transform, velocity * NetTime.deltaTime32);
        
        // Gravity is applied from the local copy, so a ceiling hit that zeroed velocity.y above
        // is kept. For example, with gravity 20 at 0.05 s per
        // tick, y drops by 1 per tick, clamped to ±terminalVelocity.y.
        velocity.y = FixedMath.Clamp(velocity.y - gravity * NetTime.deltaTime32, -terminalVelocity.y, terminalVelocity.y);

        physData.KnockbackVelocity = velocity;
    }

    public override void DoDisable()
    {
        base.DoDisable();
        physData.verticalTimer = 0;
        physData.verticalSpeed = 0;
    }
}
