/*
 * Airborne falling state for the 2D physics body. Each DoAction advances horizontal air control,
 * accelerates the fall up to a terminal speed and probes below for ground. The Phys2dSharedData
 * fields it reads and writes are shared with the other movement states, and landing sends
 * HitFloor, its only transition key, to the parent state machine.
 */
using UnityEngine;
using System.Collections.Generic;

public class Phys2dFalling : State {

    [SerializeField]
    private float fallSpeed = 0f;
    [SerializeField]
    private float terminalVelocity = 10f;
    /**
     * Shared Data
     */
    protected Phys2dSharedData data;

    [Header("FMOD Events")]
    [FMODUnity.EventRef]
    [SerializeField]
    private string landSoundName;

    public override List<string> SetupTransitionKeys() {
        List<string> keys = new List<string>();
        keys.Add("HitFloor");
        return keys;
    }


    public override void Initialize() {
        base.Initialize();
        data = gameObject.GetComponent<Phys2dSharedData>();
    }

    public override void DoEnable() {
        // Each fall starts from zero vertical speed, whatever speed the previous state left.
        data.verticalSpeed = 0;
        data.verticalTimer = 1E-09f;
    }

    public override void DoAction() {
        //Horizontal Air Movement
        data.horizontalTimer += NetTime.deltaTime32 * data.horizontalAcceleration;
        data.horizontalSpeed = FixedMath.Lerp(data.initialHorizontalSpeed, data.maxHorizontalSpeed, data.horizontalTimer);

        if (data.horizontalPacket.Direction != Vector2.zero) {
            NetTools.Translate(data.playerTransform, data.horizontalPacket.Direction * data.horizontalSpeed * NetTime.deltaTime32);

            RaycastHit2D rch = data.phys2dCollision.CheckDirection((float)(data.horizontalSpeed * NetTime.deltaTime32),
                (int)data.layerMask, data.horizontalPacket);

            // Only a wall whose normal points exactly against the movement (dot product -1) stops
            // the body. The move was already applied above, so a hit snaps the body back to the
            // wall at horizontalOffset and restarts acceleration from zero.
            if (rch.collider != null && Vector3.Dot(rch.normal, data.horizontalPacket.Direction) == -1) {
                data.horizontalSpeed = 0;
                data.horizontalTimer = 0;

                data.phys2dCollision.SetHorizontalPosition(rch.point, data.horizontalOffset);
            }
        }

        data.verticalTimer += NetTime.deltaTime32;

        data.verticalSpeed += fallSpeed * NetTime.deltaTime32;
        // With the default fallSpeed of 0 the speed never grows. Otherwise it rises by fallSpeed
        // per second up to terminalVelocity; at 10 with 0.02 s frames, the step is at most 0.2.
        data.verticalSpeed = FixedMath.Clamp(data.verticalSpeed, 0, terminalVelocity);

        RaycastHit2D rch2 =
            data.phys2dCollision.CheckDirection((float)(data.verticalSpeed * (NetTime.deltaTime32 * 1.5f)), (int)data.layerMask, data.phys2dCollision.BottomPacket);

        if (rch2.collider != null) {
            data.phys2dCollision.SetVerticalPosition(rch2.point, data.colliderSize.y / 2);
            data.verticalSpeed = 0;
            AudioController.PlayOneShot(landSoundName, data.playerTransform.position);
            parentStateMachine.ReceiveMessage("HitFloor");
        } else {
            NetTools.Translate(data.playerTransform, FixedVector2.down * (data.verticalSpeed + data.verticalSpeedModifier) * NetTime.deltaTime32);
        }

    }

}
