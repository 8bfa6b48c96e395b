/*
 * Toggles a laser sight line renderer owned by the weapon manager. On each Enable it applies
 * accuracy, fire-rate and beam-length modifiers to the current weapon, and Disable sets them back
 * to 1. While activated, PerformPassiveUpdate rewrites the line's second point every update, at
 * maxLaserLength or shortened to the first impassable hit along the aim direction. The reactivate
 * flag remembers that the laser was switched off by dialogue or death. It is turned back on when
 * dialogue ends or on the next Enable.
 */
using System.Collections;
using UnityEngine;
using FMODUnity;

public class LaserSight : Utility
{
    [Tooltip("Increases beam length the higher the value")]
    [SerializeField]
    private float beamLengthModifier = 1.5f;

    [Tooltip("Increases accuracy the lower this value")]
    [SerializeField]
    private float accuracyModifier;

    [Tooltip("Increases fire rate the higher the value")]
    [SerializeField]
    private float fireRateModifier;

    [SerializeField]
    private float maxLaserLength;

    [Tooltip("Order within the sorting layer of the laser sight line renderer")]
    [SerializeField]
    private int sortingOrder = 0;

    [Tooltip("Sorting layer of the laser sight line renderer")]
    [SerializeField]
    private string sortingLayer = "Actors";

    [SerializeField]
    private LayerMask impassableLayers;

    private StateMachine playerStateMachine;

    private Vector3[] laserPositions;

    private RaycastHit2D[] impassableHits = new RaycastHit2D[1];

    private bool reactivate;

    [Header("FMOD Events")]
    [SerializeField]
    [EventRef]
    private string activateSoundName;
    [EventRef]
    [SerializeField]
    private string deactivateSoundName;
    private bool skipFirstEnableSound;

    public override void Enable(bool aInitialEnable)
    {
        base.Enable(aInitialEnable);

        if (aInitialEnable)
        {
            laserPositions = new Vector3[2];
            // Both points start equal, so the line has zero length until the first passive update.
            laserPositions[0] = new Vector3(-.1f, 0f, 5f);
            laserPositions[1] = new Vector3(-.1f, 0f, 5f);
        }

        playerSharedData.WeaponManager.CurrentWeapon.AccuracyModifier = (Fixed32)accuracyModifier;
        playerSharedData.WeaponManager.CurrentWeapon.FireRateModifier = (Fixed32)fireRateModifier;
        playerSharedData.WeaponManager.CurrentWeapon.BeamLengthModifier = (Fixed32)beamLengthModifier;
        playerSharedData.WeaponManager.LaserSight.sortingLayerName = sortingLayer;
        playerSharedData.WeaponManager.LaserSight.sortingOrder = sortingOrder;

        // The delay is only used by FinishEnable for re-enables; an initial enable turns the laser
        // on immediately below.
        float delay = aInitialEnable ? 0 : 0.1f;

        if (aInitialEnable)
        {
            // The first activation is silent: ActivateAbility consumes this flag instead of
            // playing the sound.
            skipFirstEnableSound = aInitialEnable;
            ActivateAbility();
        }

        // Set by a death while active, so the laser comes back 0.1 seconds after the player is
        // re-enabled.
        if (reactivate)
        {
            reactivate = false;
            StartCoroutine(FinishEnable(delay));
        }
    }

    private IEnumerator FinishEnable(float aDelay)
    {
        yield return NetWaitFor.Seconds(this, aDelay);

        ActivateAbility();
    }

    public override void PerformPassiveUpdate()
    {
        if (activated)
        {
            // The endpoint is a distance along x; the ray toward AimingDirection shortens it, e.g.
            // maxLaserLength 20 with a wall 7 units away gives (7, 0, 5).
            laserPositions[1] = maxLaserLength * Vector3.right;

            if (Physics2D.RaycastNonAlloc(transform.position, playerSharedData.WeaponManager.AimingDirection, impassableHits, maxLaserLength, impassableLayers) > 0)
            {
                laserPositions[1] = Vector3.right * impassableHits[0].distance;
            }

            // Assigning the endpoints above set their z to 0, so z is restored before they reach
            // the renderer.
            laserPositions[0].z = 5f;
            laserPositions[1].z = 5f;

            playerSharedData.WeaponManager.LaserSight.SetPositions(laserPositions);
        }
    }

    public override void ActivateAbility()
    {
        // The renderer's active state and the flag are flipped together; the activate sound plays
        // for both on and off.
        playerSharedData.WeaponManager.LaserSight.gameObject.SetActive(!activated);
        activated = !activated;

        if (!skipFirstEnableSound)
        {
            AudioController.PlayOneShot(activateSoundName, gameObject.transform.position);
        }
        else
        {
            skipFirstEnableSound = false;
        }
    }

    public override void OnDialogueStart()
    {
        if (activated)
        {
            // Dialogue hides the laser and records that it was on, so OnDialogueEnd restores it.
            reactivate = true;
            ActivateAbility();
        }
    }

    public override void OnDialogueEnd()
    {
        if (reactivate)
        {
            reactivate = false;
            ActivateAbility();
        }
    }

    public override void Disable(bool aIsDeath)
    {
        base.Disable(aIsDeath);

        // Disabling always returns the weapon modifiers to 1, whether or not the laser was on.
        playerSharedData.WeaponManager.CurrentWeapon.AccuracyModifier = (Fixed32)1f;
        playerSharedData.WeaponManager.CurrentWeapon.FireRateModifier = (Fixed32)1f;
        playerSharedData.WeaponManager.CurrentWeapon.BeamLengthModifier = (Fixed32)1f;

        // On death the laser is hidden, and reactivate makes the next Enable bring it back.
        if (aIsDeath && activated)
        {
            reactivate = true;
            ActivateAbility();
        }
    }

    public override void Reset()
    {
        base.Reset();

        // Restores a full-length line, ignoring any obstacle until the next passive update.
        laserPositions[1] = maxLaserLength * Vector3.right;
        laserPositions[0].z = 5f;
        laserPositions[1].z = 5f;

        playerSharedData.WeaponManager.LaserSight.SetPositions(laserPositions);
    }

    void OnDestroy()
    {
        // The line renderer belongs to the weapon manager and is not destroyed with this
        // component, so it is hidden here.
        playerSharedData.WeaponManager.LaserSight.gameObject.SetActive(false);
    }
}
