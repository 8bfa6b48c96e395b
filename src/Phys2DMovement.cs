/*
 * Runs grounded movement: each tick it advances the acceleration timer and probes for ground, then
 * either reports a fall or snaps the player onto the ground and moves along its surface. Speed is
 * lerped toward the maximum, stopped by flat walls and adjusted by slope. The speed and surface
 * direction are saved as lastHorizontalSpeed and lastHorizontalDirection, which Phys2dSliding
 * reads to carry momentum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// This class is for the default movement. The player is either moving left or moving right. This class calculates
/// all of this movement.
/// </summary>
public class Phys2dMovement : State
{
    [SerializeField]
    float groundCheckLength = .4f;

    [SerializeField]
    float slopeScaler = 3f;
    
    protected Phys2dSharedData data;
    protected JetpackSharedData jetpackData;

    public override List<string> SetupTransitionKeys()
    {
        List<string> keys = new List<string>();
        keys.Add("TellToFall");
        return keys;
    }

    public override void Initialize()
    {
        base.Initialize();
        data = GetComponent<Phys2dSharedData>();
        jetpackData = GetComponent<JetpackSharedData>();
    }

    public override void DoEnable()
    {
		// Each time the player becomes grounded, the jetpack time and vertical timer start over.
		data.verticalTimer = 0;
		data.potentialJetpackActivation = false;
		jetpackData.ResetJetpackTime();
    }

    public override void DoAction()
    {
        data.horizontalTimer += NetTime.deltaTime32 * (data.horizontalAcceleration + data.horizontalAccelerationModifier);
        data.horizontalSpeed = FixedMath.Lerp(data.minHorizontalSpeed, 
            data.maxHorizontalSpeed + data.horizontalSpeedModifier, data.horizontalTimer);
        
        RaycastHit2D hit = data.phys2dCollision.CheckDirection(groundCheckLength, data.layerMask, data.phys2dCollision.BottomPacket);
        if (hit.collider == null)
        {
            // With no ground within groundCheckLength, the state leaves before the last speed and
            // direction are recorded.
            data.IsInAir = true;
            parentStateMachine.ReceiveMessage("TellToFall");
            return;
        }
        
        data.phys2dCollision.SetVerticalPosition(hit.point, data.colliderSize.y / 2);
        
        // Crossing the ground normal with crossDirection gives a direction along the surface. It
        // is zero when crossDirection is zero or parallel to the normal, and then no move happens
        // this tick.
        FixedVector2 moveDirection = Vector3.Cross(hit.normal, data.crossDirection);
        if (moveDirection != FixedVector2.zero)
        {
            hit = data.phys2dCollision.CheckDirection((data.maxHorizontalSpeed * NetTime.deltaTime32), data.layerMask, data.horizontalPacket);
            if (hit.collider != null)
            {
                // Only faces exactly opposing the move count as walls, so slopes fall through to
                // the slope adjustment below. A wall resets both current and minimum speed to the
                // initial speed.
                if (Vector3.Dot(hit.normal, data.horizontalPacket.Direction) == -1)
                {
                    data.phys2dCollision.SetHorizontalPosition(hit.point, data.horizontalOffset);
                    data.horizontalSpeed = (Fixed32)data.initialHorizontalSpeed;
                    data.minHorizontalSpeed = (Fixed32)data.initialHorizontalSpeed;
					data.horizontalTimer = 0;
                }
            }
            
            Fixed32 horizontalSpeed = data.horizontalSpeed;

            //Slows down horizontal speed when going uphill
            //Speeds up horizontal speed when going downhill
            horizontalSpeed -= FixedVector2.Dot(FixedVector2.Normalize(moveDirection), FixedVector2.up) * slopeScaler;
            // Example: with slopeScaler 3, climbing where the move direction has a dot of 0.5 with
            // up takes 1.5 off the speed, and descending adds 1.5. The result never drops below
            // minHorizontalSpeed.
            horizontalSpeed = FixedMath.Max(horizontalSpeed, data.minHorizontalSpeed);
            
            NetTools.Translate(data.playerTransform, moveDirection * horizontalSpeed * NetTime.deltaTime32);
        }

        data.lastHorizontalSpeed = data.horizontalSpeed;
        data.lastHorizontalDirection = moveDirection;
    }
}
