/*
 * Jetpack hover movement state. While enabled it accelerates or decelerates separate horizontal
 * and vertical speeds, and moves the body along each axis only when a collision probe finds the
 * path clear. It reads horizontalInput, verticalInput and the two direction fields, which this
 * class never assigns; they are protected so a derived state can fill them before calling
 * base.DoAction. Booster visuals use JetpackSharedData and the master animator's optional
 * animators. DoEnable sets HoverActive, and DoDisable clears it and hides both boosters.
 */
using UnityEngine;
using System.Collections.Generic;

public class Phys2dHover : State {

    [SerializeField]
    protected float accelerationRate = 1.0f;

    [SerializeField]
    protected float decelerationRate = 1.0f;

    [SerializeField]
    protected float maxSpeed = 6.0f;

    protected PlayerSharedData playerSharedData;
    protected Phys2dSharedData physData;

    /// <summary>
    /// Input magnitudes: only their absolute value is compared with the 0.1 dead zone, while the
    /// direction fields give the sign of motion.
    /// </summary>
    protected Fixed32 horizontalInput;
    protected Fixed32 verticalInput;
    /// <summary>
    /// Speeds are non-negative magnitudes, kept within 0..maxSpeed by the clamps in DoAction.
    /// </summary>
    protected Fixed32 currentHorizontalSpeed;
    protected Fixed32 currentVerticalSpeed;

    protected DIRECTION horizontalDirection;
    protected DIRECTION verticalDirection;

    private JetpackSharedData jetpackData;

    private Animator[] jetpackAnimators;

    private bool boosterActivated;

    public override List<string> SetupTransitionKeys() {
        List<string> keys = new List<string>();
        keys.Add("TellToFall");
        return keys;
    }

    public override void Initialize() {
        base.Initialize();
        
        playerSharedData = GetComponent<PlayerSharedData>();
        // Physics data comes through PlayerSharedData, and the input device is copied only when a
        // player description is attached.
        physData = playerSharedData.PhysSharedData;
        jetpackAnimators = playerSharedData.MasterAnimator.optionalAnimators;
        //Cache JetpackShardedData
        jetpackData = GetComponent<JetpackSharedData>();

        var playerDescription = playerSharedData.PlayerDescription;
        if(playerDescription != null) {
            physData.device = playerDescription.InputDevice;
        }
    }

    public override void DoEnable() {
        base.DoEnable();

        // Each hover starts with the booster not activated, so SwitchBooster sends no idle trigger
        // until ActivateBooster runs again.
        boosterActivated = false;
        jetpackData.HoverActive = true;
    }

    public override void DoAction() {
        base.DoAction();

        //Handle Horizontal Movement
        if (FixedMath.Abs(horizontalInput) > 0.1f) {
            currentHorizontalSpeed = FixedMath.Clamp(currentHorizontalSpeed + accelerationRate * NetTime.deltaTime32, 0, maxSpeed);
            Translate(horizontalDirection);
        } else if (currentHorizontalSpeed != 0) {
            currentHorizontalSpeed = FixedMath.Clamp(currentHorizontalSpeed - decelerationRate * NetTime.deltaTime32, 0, maxSpeed);
            Translate(horizontalDirection);
        }

        //Handle Vertical Movement
        if (FixedMath.Abs(verticalInput) > 0.1f) {
            currentVerticalSpeed = FixedMath.Clamp(currentVerticalSpeed + accelerationRate * NetTime.deltaTime32, 0, maxSpeed);
            Translate(verticalDirection);
        } else if (currentVerticalSpeed != 0) {
            currentVerticalSpeed = FixedMath.Clamp(currentVerticalSpeed - decelerationRate * NetTime.deltaTime32, 0, maxSpeed);
            Translate(verticalDirection);
        }
    }

    /// <summary>
    /// Each direction probes its own collision packet for this frame's step. A clear path moves the
    /// body, and a hit zeroes that axis's speed without moving. A direction outside the four cases
    /// moves nothing.
    /// </summary>
    private void Translate(DIRECTION aDirection) {
        RaycastHit2D hit;

        switch (aDirection) {
            case DIRECTION.up:
                hit = physData.phys2dCollision.CheckDirection(currentVerticalSpeed * NetTime.deltaTime32, (int)physData.layerMask, 
                    physData.phys2dCollision.TopPacket);
                if (hit.collider == null) {
                    NetTools.Translate(transform, FixedVector2.up * (currentVerticalSpeed * NetTime.deltaTime32));
                } else {
                    currentVerticalSpeed = 0;
                }
                break;
            case DIRECTION.down:
                hit = physData.phys2dCollision.CheckDirection(currentVerticalSpeed * NetTime.deltaTime32, (int)physData.layerMask, 
                    physData.phys2dCollision.BottomPacket);
                if (hit.collider == null) {
                    NetTools.Translate(transform, FixedVector2.down * (currentVerticalSpeed * NetTime.deltaTime32));
                } else {
                    currentVerticalSpeed = 0;
                }
                break;
            case DIRECTION.left:
                hit = physData.phys2dCollision.CheckDirection(currentHorizontalSpeed * NetTime.deltaTime32, (int)physData.layerMask, 
                    physData.phys2dCollision.LeftPacket);
                if (hit.collider == null) {
                    NetTools.Translate(transform, FixedVector2.left * (currentHorizontalSpeed * NetTime.deltaTime32));
                } else {
                    currentHorizontalSpeed = 0;
                }
                break;
            case DIRECTION.right:
                hit = physData.phys2dCollision.CheckDirection(currentHorizontalSpeed * NetTime.deltaTime32, (int)physData.layerMask, 
                    physData.phys2dCollision.RightPacket);
                if (hit.collider == null) {
                    NetTools.Translate(transform, FixedVector2.right * (currentHorizontalSpeed * NetTime.deltaTime32));
                } else {
                    currentHorizontalSpeed = 0;
                }
                break;
        }
    }

    protected void ActivateBooster() {
        // Fires Activate_Standard only on animators that are active and enabled, then records for
        // SwitchBooster that the booster is on.
        foreach (var jetpackAnimator in jetpackAnimators) {
            if (jetpackAnimator.isActiveAndEnabled) {
                jetpackAnimator.SetTrigger("Activate_Standard");
            }
        }
        boosterActivated = true;
    }

    protected void SwitchBooster(DIRECTION aDirection) {
        // Right shows the right booster; every other direction, including up and down, shows the
        // left one.
        if (aDirection == DIRECTION.right) {
            jetpackData.BoosterLeft.SetActive(false);
            jetpackData.BoosterRight.SetActive(true);
        } else {
            jetpackData.BoosterLeft.SetActive(true);
            jetpackData.BoosterRight.SetActive(false);
        }

        // Once activated, each side switch sends Idle_Standard to the active animators; before
        // that, only the visible booster changes.
        if (boosterActivated) {
            foreach (var jetpackAnimator in jetpackAnimators) {
                if (jetpackAnimator.isActiveAndEnabled) {
                    jetpackAnimator.SetTrigger("Idle_Standard");
                }
            }
        }
    }

    protected void DisableBoosters() {
        jetpackData.BoosterLeft.SetActive(false);
        jetpackData.BoosterRight.SetActive(false);
    }

    public override void DoDisable() {
        base.DoDisable();

        DisableBoosters();
        jetpackData.HoverActive = false;
    }
}
