/*
 * Rising part of a jump for the 2D physics body. DoEnable sets the launch speed, and each DoAction
 * applies horizontal air control, moves the body up, handles ceiling and ground contacts, and
 * sends TellToFall once upward speed runs out. The ascent has two phases: a linear slowdown down
 * to risingThreshold, then a lerp from that speed to zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class Phys2dJumping : State {

    [SerializeField]
    private float initialVerticalSpeed = 20f;
    [SerializeField]
    private float verticalDeceleration = 1f;
    [SerializeField]
    private float risingTimeModifier = 3f;
    [SerializeField]
    private float risingThreshold = 1;
    /**
     * Shared Data
     */
    protected Phys2dSharedData data;

    protected bool isRising = false;
    [Header("FMOD Events")]
    [SerializeField]
    [FMODUnity.EventRef]
    private string jumpSoundName;

    protected Fixed32 initialRisingTime = 0;
    protected Fixed32 risingTime = 0;
    protected Fixed32 airTime = 0;

    public override List<string> SetupTransitionKeys() {
        List<string> keys = new List<string>();
        keys.Add("TellToFall");
        return keys;
    }

    public override void Initialize() {
        base.Initialize();
        data = gameObject.GetComponent<Phys2dSharedData>();

    }

    public override void DoEnable() {
        // A pending knockback replaces the normal launch speed with its y component and is
        // consumed here, so it affects one jump only.
        data.verticalSpeed = (data.KnockbackVelocity == FixedVector2.zero) ? initialVerticalSpeed : data.KnockbackVelocity.y;
        data.KnockbackVelocity = FixedVector2.zero;
        isRising = false;
        risingTime = 0;
        airTime = 0;

        AudioController.PlayOneShot(jumpSoundName, data.playerTransform.position);
    }

    public override void DoAction() {
        data.horizontalTimer += NetTime.deltaTime32 * data.horizontalAcceleration;
        data.horizontalSpeed = FixedMath.Lerp(data.initialHorizontalSpeed, data.maxHorizontalSpeed + data.horizontalSpeedModifier, 
            data.horizontalTimer);

        if (data.horizontalPacket.Direction != Vector2.zero) {
            // Unlike the fall state, the wall probe uses a full maxHorizontalSpeed step and runs
            // before the move, so a wall stops the body before it translates.
            RaycastHit2D rch = data.phys2dCollision.CheckDirection(data.maxHorizontalSpeed * NetTime.deltaTime32, 
                (int)data.layerMask, data.horizontalPacket);

            if (rch.collider != null && Vector3.Dot(rch.normal, data.horizontalPacket.Direction) == -1) {
                data.phys2dCollision.SetHorizontalPosition(rch.point, data.horizontalOffset);
                data.horizontalSpeed = 0;
                data.horizontalTimer = 0;
            }

            NetTools.Translate(data.playerTransform, data.horizontalPacket.Direction * data.horizontalSpeed * NetTime.deltaTime32);
        }

        //Handle vertical movement
        if (!isRising) {
            data.verticalSpeed -= verticalDeceleration * NetTime.deltaTime32;
        } else {
            // Speed is set before risingTime advances, so the first rising frame keeps the
            // captured speed. With risingTimeModifier 3 and a captured speed of 1, the lerp
            // reaches 0 after one third of a second.
            data.verticalSpeed = FixedMath.Lerp(initialRisingTime, 0, risingTime * risingTimeModifier);
            risingTime += NetTime.deltaTime32;
        }

        airTime += NetTime.deltaTime32;

        NetTools.Translate(data.playerTransform, FixedVector2.up * (data.verticalSpeed + data.verticalSpeedModifier) * NetTime.deltaTime32);


        Phys2dCollision.Phys2dContactPoint verticalContactPoint;

        RaycastHit2D rch2 = data.phys2dCollision.CheckDirection(data.verticalSpeed * NetTime.deltaTime32, (int)data.layerMask,
             data.phys2dCollision.TopPacket, out verticalContactPoint);

        if (rch2.collider != null) {
            // A ceiling hit only snaps the body below it, by the collider height divided by 1.65,
            // and only at the top centre; the upward speed is kept.
            if (verticalContactPoint == Phys2dCollision.Phys2dContactPoint.topCenter) {
                data.phys2dCollision.SetVerticalPosition(rch2.point, -(data.colliderSize.y / 1.65f));
            }
        } else if (airTime >= 0.125f) {
            rch2 = data.phys2dCollision.CheckDirection(data.verticalSpeed * NetTime.deltaTime32, (int)data.layerMask,
               data.phys2dCollision.BottomPacket, out verticalContactPoint);

            if (rch2.collider != null && verticalContactPoint == Phys2dCollision.Phys2dContactPoint.bottomCenter) {
                data.verticalSpeed = 0;
            }
        }

        // Any speed at or below zero ends the jump. isRising is reset in DoEnable, so each
        // jump starts in the linear phase.
        if (data.verticalSpeed <= 0) {
            parentStateMachine.ReceiveMessage("TellToFall");
        } else if (data.verticalSpeed <= risingThreshold && !isRising) {
            isRising = true;
            initialRisingTime = data.verticalSpeed;
        }
    }
}
