/*
 * Carries the momentum that Phys2dMovement leaves in lastHorizontalSpeed and
 * lastHorizontalDirection, decaying it each tick until the player stops. It still probes for
 * ground and flat walls, and sends "Fall" when ground is lost. Leaving the state clears the saved
 * direction, horizontal packet, timer and movement flags.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// For what's inside the functions that don't have "light" comments, they were taken from the Physics2DMovement class.
/// It has just been modified to hold the character's velocity lighter instead of stopping instantly.
/// </summary>
public class Phys2dSliding : State
{
    protected Phys2dSharedData data;
    protected PlayerSharedData playerSharedData;
    /// <summary>
    /// Speed cap captured on enable, so modifier changes during the slide are not picked up.
    /// </summary>
    private Fixed32 maxSpeed;

    [SerializeField]
    float groundCheckLength = .4f;
    
    /// <summary>
    /// Only "Fall" is sent from this class.
    /// </summary>
    public override List<string> SetupTransitionKeys()
    {
        List<string> keys = new List<string>();
        keys.Add("Fall");
        keys.Add("Jump");
        keys.Add("Grounded");
        keys.Add("Knockback");
        keys.Add("Died");
		keys.Add("Slide");
		keys.Add("EndDialogue");
        return keys;
    }

    public override void Initialize()
    {
        base.Initialize();

        playerSharedData = GetComponent<PlayerSharedData>();
        data = playerSharedData.PhysSharedData;
    }
    
    public override void DoEnable()
    {
        data.tempIsJumping = false;
        maxSpeed = data.maxHorizontalSpeed + data.horizontalSpeedModifier;
    }

    public override void DoAction()
    {
        RaycastHit2D hit = data.phys2dCollision.CheckDirection(groundCheckLength, data.layerMask, data.phys2dCollision.BottomPacket);
        if (hit.collider == null)
        {
            data.IsInAir = true;
            parentStateMachine.ReceiveMessage("Fall");

            // The horizontal packet and timer are cleared on the way out, as DoDisable also does.
            data.horizontalPacket = Phys2dCollision.NothingPacket;
            data.horizontalTimer = 0;

            return;
        }

        if (data.lastHorizontalSpeed > 0 && data.lastHorizontalDirection != FixedVector2.zero)
        {
            hit = data.phys2dCollision.CheckDirection((data.maxHorizontalSpeed * NetTime.deltaTime32), data.layerMask, data.horizontalPacket);
            if (hit.collider != null)
            {
                if (Vector3.Dot(hit.normal, data.horizontalPacket.Direction) == -1)
                {
                    data.phys2dCollision.SetHorizontalPosition(hit.point, data.horizontalOffset);
                    // Hitting a flat wall kills the momentum and skips movement this tick. With
                    // speed now 0, the next tick takes the else branch.
                    data.lastHorizontalSpeed = 0;
                    data.horizontalTimer = 0;
                    return;
                }
            }
            
            //This is the new stuff
            data.lastHorizontalSpeed =
                FixedMath.Clamp(data.lastHorizontalSpeed - data.horizontalAcceleration * 2 * NetTime.deltaTime32, 0, maxSpeed);
            // Decay example: with horizontalAcceleration 5 and 0.05 s per tick, speed drops by 0.5
            // per tick, so 8 reaches 0 after 16 ticks. It never exceeds maxSpeed.
            Fixed32 horizontalSpeed = data.lastHorizontalSpeed;
            
            horizontalSpeed -= FixedVector2.Dot(FixedVector2.Normalize(data.lastHorizontalDirection), FixedVector2.up);
            // The slope term has no scaler here. A remaining speed of 0.2 on a rise with up-dot
            // 0.5 gives -0.3, which moves the player back down the slope, bounded by -maxSpeed.
            horizontalSpeed = FixedMath.Clamp(horizontalSpeed, -maxSpeed, maxSpeed);
            
            NetTools.Translate(transform, data.lastHorizontalDirection * horizontalSpeed * NetTime.deltaTime32);
        }
        else
        {
            data.lastHorizontalSpeed = 0;
        }
    }

    public override void DoDisable()
    {
        data.lastHorizontalDirection = FixedVector2.zero;
        data.horizontalPacket = Phys2dCollision.NothingPacket;
        data.horizontalTimer = 0;
        data.isMovingLeft = false;
        data.isMovingRight = false;
    }
}
