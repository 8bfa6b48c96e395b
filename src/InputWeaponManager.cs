/*
 * Drives one player's held and thrown weapons each frame from that player's input device, taking a
 * mouse path or a gamepad path depending on whether the device has a mouse. Each path picks an aim
 * sprite object, rotates the weapon pivot, moves the laser sight, fires the held weapon,
 * repositions the weapon and jetpack anchors and fires the thrown weapon. Along the way it sets
 * IsAiming and IsShooting on both animators. FireWeapon sets currentFireTime, which Update counts
 * down before heat may decay, and it also drives controller rumble. Initialize must run before
 * Update.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class InputWeaponManager : WeaponManager
{
    [SerializeField]
    private Animator bodyAnimator;

    [SerializeField]
    private GameObject jetpackAnchorObject;

    public GameObject torsoObject;

    [SerializeField, DontSaveField]
    private LineRenderer laserSight;

    /// <summary>
    /// Device used for aim axes, mouse position, inversion and rumble; copied from the player
    /// description in Initialize.
    /// </summary>
    private NetPlayer inputDevice;

    private PlayerDescription playerDescription;

    private PlayerSharedData playerSharedData;

    private PlayerUIController playerUI;

    /// <summary>
    /// Seconds left before the held weapon's heat may decay. FireWeapon sets it to the weapon's
    /// recovery delay after a shot, or to its overheat recovery delay on overheating, and Update
    /// counts it down.
    /// </summary>
    private float currentFireTime;

    /// <summary>
    /// Kept here as well as on the weapon so SwapWeapons can copy the current bonus onto each newly
    /// equipped weapon.
    /// </summary>
    private float overheatBonusModifier = 1f;

    private float overheatCooldownModifier = 1f;

    public LineRenderer LaserSight
    {
        get
        {
            return this.laserSight;
        }
    }

    public PlayerUIController PlayerUI
    {
        get
        {
            return playerUI;
        }
        set
        {
            playerUI = value;
        }
    }

    public override void Initialize()
    {
        base.Initialize();
        // Requires a PlayerSharedData on the same object; with no PlayerDescription, the device,
        // UI and laser colors stay unset.
        playerSharedData = GetComponent<PlayerSharedData>();
        playerDescription = playerSharedData.PlayerDescription;
        if (playerDescription != null)
        {
            inputDevice = playerDescription.InputDevice;
            // A UI assigned through PlayerUI before Initialize is kept; otherwise one on the same
            // object is used.
            if (null == playerUI)
            {
                playerUI = GetComponent<PlayerUIController>();
            }
            // The laser fades from the palette's primary color at its start to the same color with
            // zero alpha at its end.
            Color color = playerDescription.palette.primaryColor;
            color.a = 0f;
            laserSight.SetColors(playerDescription.palette.primaryColor, color);
        }
    }

    protected override void Update()
    {
        // The slider, the heat decay and the timer countdown all run only when a UI is attached.
        // Heat decays on each frame once the timer is at or below zero; for example, after a shot
        // with a 0.5 second recovery delay the weapon starts cooling about 0.5 seconds later.
        if (null != playerUI)
        {
            playerUI.UpdateOverheatSlider(currentWeapon.CurrentHeat, currentWeapon.overheatCapacity);
            if (currentFireTime <= 0f)
            {
                currentWeapon.DecreaseHeat();
            }
            // The value keeps falling below zero until FireWeapon sets it again.
            currentFireTime -= NetTime.deltaTime;
        }
        // The device picks the control path, and the early return makes only one path run per
        // frame.
        if (playerDescription.InputDevice.hasMouse)
        {
            UpdateMouseWeaponManager();
            return;
        }
        UpdateGamepadWeaponManager();
    }

    private void UpdateMouseWeaponManager()
    {
        if (allowShooting)
        {
            // The placeholder is replaced by FindAimObject's out value before it is used.
            int resultantSpriteIndex = 999;
            // FindAimObject reads shootDirection as the previous aiming left it, so the sprite and
            // aim object follow last frame's direction; AimMouse then updates shootDirection for
            // this frame's shot.
            GameObject currentAimObject = FindAimObject(out resultantSpriteIndex);
            UpdateWeaponSprite(resultantSpriteIndex);
            AimMouse(currentAimObject);
            AimLaser(currentAimObject);
            // With a mouse the weapon stays in its aiming pose whenever shooting is allowed,
            // unlike the gamepad path, which aims only on stick input.
            weaponAnimator.SetBool("IsAiming", true);
            if (FireWeapon(currentAimObject, resultantSpriteIndex))
            {
                weaponAnimator.SetBool("IsShooting", true);
                bodyAnimator.SetBool("IsShooting", true);
            }
            else
            {
                weaponAnimator.SetBool("IsShooting", false);
                bodyAnimator.SetBool("IsShooting", false);
            }
            PositionAnchorsAndAttachements();
            // The thrown weapon fires from the main pivot, not from the aim object, using the same
            // sprite index.
            FireThrown(currentWeapon.mainPivot, resultantSpriteIndex);
        }
        else
        {
            weaponAnimator.SetBool("IsAiming", false);
            // Walk directions below 2 count as flipped, which AimGamepad treats as facing left;
            // PositionAnchorsAndAttachements uses the same split.
            spriteFlipped = weaponAnimator.GetInteger("WalkDirection") < 2;
        }
        // Runs on every frame, including when shooting is not allowed.
        UpdateExtraneousAnchor();
    }

    private void AimMouse(GameObject aPivot)
    {
        // Points from the weapon's main pivot toward the mouse position, or directly away from it
        // when the device is inverted.
        Vector3 aimVector = (!inputDevice.inverted) ? (inputDevice.mousePosition - currentWeapon.mainPivot.transform.position) : (-(inputDevice.mousePosition - currentWeapon.mainPivot.transform.position));
        // Atan2 gives radians measured from the positive x axis and the factor converts them to
        // degrees; for example, a mouse straight above the pivot gives (0, d), which is 90
        // degrees.
        float angle = Mathf.Atan2(aimVector.y, aimVector.x) * 57.29578f;
        aPivot.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
        currentWeapon.mainPivot.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
        // Rotating by the angle about z turns the pivot's right vector into the unit aim
        // direction, for example (0, 1) at 90 degrees; FireWeapon and FindAimObject then read it.
        shootDirection = (FixedVector2)currentWeapon.mainPivot.transform.right;
    }

    private void UpdateGamepadWeaponManager()
    {
        if (allowShooting)
        {
            bool isAiming = false;
            int resultantSpriteIndex = 999;
            GameObject currentAimObject = FindAimObject(out resultantSpriteIndex);
            // Any non-zero aim axis counts as aiming; no dead zone is applied here.
            if (inputDevice.GetAxis("Aim Horizontal") != 0f || inputDevice.GetAxis("Aim Vertical") != 0f)
            {
                weaponAnimator.SetBool("IsAiming", true);
                UpdateWeaponSprite(resultantSpriteIndex);
                isAiming = true;
            }
            else
            {
                spriteFlipped = (weaponAnimator.GetInteger("WalkDirection") < 2);
                // The aiming pose is dropped only while not shooting. The idle trigger for the
                // current walk direction fires only when the animator is not already in an
                // Idle-tagged state, and aimIndex is then cleared to -1.
                if (!weaponAnimator.GetBool("IsShooting") && weaponAnimator.GetBool("IsAiming"))
                {
                    weaponAnimator.SetBool("IsAiming", false);
                    if (!weaponAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Idle"))
                    {
                        // For example, WalkDirection 3 fires the trigger "IdleDirection3".
                        weaponAnimator.SetTrigger("IdleDirection" + weaponAnimator.GetInteger("WalkDirection"));
                        aimIndex = -1;
                    }
                }
            }
            // Unlike the mouse path, the anchors are positioned here before firing.
            AimGamepad(currentAimObject);
            AimLaser(currentAimObject);
            PositionAnchorsAndAttachements();
            if (FireWeapon(currentAimObject, resultantSpriteIndex))
            {
                // A shot fired with the stick at rest still switches to the aiming pose and
                // sprite, so the firing animation shows.
                if (!isAiming)
                {
                    weaponAnimator.SetBool("IsAiming", true);
                    UpdateWeaponSprite(resultantSpriteIndex);
                }
                weaponAnimator.SetBool("IsShooting", true);
                bodyAnimator.SetBool("IsShooting", true);
            }
            else
            {
                weaponAnimator.SetBool("IsShooting", false);
                bodyAnimator.SetBool("IsShooting", false);
            }
            FireThrown(currentWeapon.mainPivot, resultantSpriteIndex);
        }
        else
        {
            spriteFlipped = (weaponAnimator.GetInteger("WalkDirection") < 2);
        }
        UpdateExtraneousAnchor();
    }

    private void AimGamepad(GameObject aPivot)
    {
        // Inversion negates both axes, which turns the aim through 180 degrees.
        float vertical = (!inputDevice.inverted) ? inputDevice.GetAxis("Aim Vertical") : (-inputDevice.GetAxis("Aim Vertical"));
        float horizontal = (!inputDevice.inverted) ? inputDevice.GetAxis("Aim Horizontal") : (-inputDevice.GetAxis("Aim Horizontal"));
        if (vertical != 0f || horizontal != 0f)
        {
            // For example, vertical 1 and horizontal 0 give 90 degrees and a shootDirection of (0,
            // 1).
            float angle = Mathf.Atan2(vertical, horizontal) * 57.29578f;
            aPivot.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
            currentWeapon.mainPivot.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
            shootDirection = (FixedVector2)currentWeapon.mainPivot.transform.right;
        }
        else if (spriteFlipped)
        {
            shootDirection = FixedVector2.left;
            currentWeapon.mainPivot.transform.rotation = Quaternion.AngleAxis(180f, Vector3.forward);
        }
        else
        {
            shootDirection = FixedVector2.right;
            currentWeapon.mainPivot.transform.rotation = Quaternion.AngleAxis(0f, Vector3.forward);
        }
    }

    /// <summary>
    /// This method and the ammo methods below act on the thrown weapon set by SwapThrownWeapons.
    /// </summary>
    public void Reset()
    {
        currentThrownWeapon.ResetAmmo();
    }

    public void FillAmmo()
    {
        currentThrownWeapon.FillAmmo();
    }

    public void IncreaseBombAmmo(int aAmount)
    {
        currentThrownWeapon.IncreaseAmmo(aAmount);
    }

    public void ModifyMaxBombMultiplier(int aAmount)
    {
        currentThrownWeapon.ModifyMaxAmmoMultiplier(aAmount);
    }

    public void UpdateMaxAmmo()
    {
        currentThrownWeapon.UpdateMaxAmmo();
    }

    public int GetBombAmmo()
    {
        return currentThrownWeapon.Ammo;
    }

    public void SetBombAmmo(int newAmmo)
    {
        // Writes the count directly, with no clamp to the maximum and no UI refresh.
        currentThrownWeapon.Ammo = newAmmo;
    }

    public void UseAmmo(bool aUse)
    {
        currentThrownWeapon.UseAmmo = aUse;
    }

    public override void SwapWeapons(GameObject aWeaponPrefab)
    {
        if (null != currentWeapon)
        {
            // The old weapon's object is destroyed, not pooled.
            Destroy(currentWeapon.gameObject);
        }
        // The passed object itself becomes the weapon: it is activated and reparented, not
        // instantiated.
        currentWeapon = aWeaponPrefab.GetComponent<InputWeapon>();
        currentWeapon.Initialize(playerDescription.InputDevice);
        currentWeapon.gameObject.SetActive(true);
        // The world position is set first, then the parent, and weaponOffset is then added in
        // local space, so the offset is measured from the manager's position inside weaponParent.
        currentWeapon.transform.position = transform.position;
        currentWeapon.transform.parent = weaponParent.transform;
        currentWeapon.transform.localPosition += weaponOffset;
        // Reapplies the stored overheat bonuses so they survive a weapon change.
        currentWeapon.overheatBonusModifier = overheatBonusModifier;
        currentWeapon.overheatCooldownModifier = overheatCooldownModifier;
        currentWeapon.SetPlayerUI(playerUI);
        EnableWeapon(false);
    }

    public override void SwapThrownWeapons(GameObject aWeaponPrefab)
    {
        aWeaponPrefab.SetActive(true);
        aWeaponPrefab.transform.position = transform.position;
        aWeaponPrefab.transform.parent = weaponParent.transform;
        aWeaponPrefab.transform.localPosition += weaponOffset;
        currentThrownWeapon = aWeaponPrefab.GetComponent<LaunchThrownWeapon>();
        currentThrownWeapon.Initialize(playerDescription.InputDevice);
    }

    public void SwapThrownWeaponsAmmoType(ObjectPool aAmmoPool, LaunchThrownWeaponProjectile aAmmoType)
    {
        currentThrownWeapon.SetBulletType(aAmmoPool);
        // The bomb type must be set before FillAmmo, because FillAmmo recomputes the maximum from
        // that type's bombCount and then fills up to it.
        currentThrownWeapon.BombType = aAmmoType;
        currentThrownWeapon.FillAmmo();
    }

    protected override GameObject FindAimObject(out int aIntAngle)
    {
        // Vector3.Angle returns 0 to 180 degrees from straight up with no sign, so the side is
        // restored below.
        float angle = Vector3.Angle((Vector3)shootDirection, Vector3.up);
        aIntAngle = Mathf.RoundToInt(angle / shootSpriteAngleLimit);
        if (shootDirection.x <= 0)
        {
            // Directions pointing left, or exactly vertical, are mirrored past the right-hand
            // range. With a limit of 45 and 4 sprites, pointing right (angle 90) gives 2 and
            // pointing left gives 4 + (5 - 2) = 7. Straight up gives 0, but since x is 0 it
            // becomes 9.
            aIntAngle = numOfShootSprites + (numOfShootSprites + 1 - aIntAngle);
        }
        return currentWeapon.GetAimObject(aIntAngle);
    }

    protected void AimLaser(GameObject aPivot)
    {
        laserSight.transform.position = aPivot.transform.position;
        // The laser takes the main pivot's rotation, not aPivot's, so it lines up with the shot
        // direction.
        laserSight.transform.rotation = currentWeapon.mainPivot.transform.rotation;
    }

    protected override bool FireWeapon(GameObject aPivot, int aSpriteIndex)
    {
        // The weapon's out value is what this method returns, and that value drives the IsShooting
        // animator flags.
        bool aFired = false;
        if (null != currentWeapon)
        {
            if (!currentWeapon.Overheated)
            {
                // The weapon's return value starts the Fire trigger and the recovery timer.
                if (currentWeapon.FireWeapon(aPivot, shootDirection, aSpriteIndex, out aFired))
                {
                    weaponAnimator.SetTrigger("Fire");
                    currentFireTime = currentWeapon.recoveryDelay;
                }
                else
                {
                    weaponAnimator.ResetTrigger("Fire");
                }
            }
            else
            {
                // Recovery is set up once, on the first overheated call; later calls only keep the
                // muzzle flashes off.
                if (!currentWeapon.OverheatRecovering)
                {
                    currentFireTime = currentWeapon.overheatRecoveryDelay;
                    currentWeapon.OverheatRecovering = true;
                }
                currentWeapon.DeactivateMuzzleFlashes();
                weaponAnimator.ResetTrigger("Fire");
            }
            if (playerDescription.Profile.Options.Rumble)
            {
                // Gives a steady light rumble at 60% of capacity or more, for example from 60 on a
                // capacity of 100; a StopVibration later in the same call can cancel it.
                if (currentWeapon.CurrentHeat >= currentWeapon.overheatCapacity * 0.6f)
                {
                    inputDevice.VibrateJoystick(0.4f, 0.4f);
                }
                if (aFired)
                {
                    if (currentWeapon.RumbleOnShoot)
                    {
                        if (currentWeapon.RumbleProjectileFired)
                        {
                            StartCoroutine(RumbleShot());
                        }
                        else
                        {
                            inputDevice.StopVibration();
                        }
                    }
                }
                else if (!currentWeapon.OverheatRecovering)
                {
                    if (currentWeapon.RumbleProjectileFired && currentWeapon.ShootsOnRelease)
                    {
                        StartCoroutine(RumbleShot());
                    }
                    else if (!currentWeapon.RumbleOnShoot)
                    {
                        inputDevice.StopVibration();
                    }
                }
                else
                {
                    // While recovering from overheat and not firing, each call starts a new
                    // one-second, full-strength rumble coroutine.
                    StartCoroutine(OverheatedRumble());
                }
            }
        }
        return aFired;
    }

    protected override bool FireThrown(GameObject aPivot, int aSpriteIndex)
    {
        bool aIsFiring = false;
        if (null != currentThrownWeapon)
        {
            // Returns false when no thrown weapon is set.
            currentThrownWeapon.FireWeapon(aPivot, shootDirection, aSpriteIndex, out aIsFiring);
        }
        return aIsFiring;
    }

    private IEnumerator OverheatedRumble()
    {
        inputDevice.VibrateJoystick(1f, 1f);
        yield return NetWaitFor.Seconds(this, 1f);
        inputDevice.StopVibration();
        yield break;
    }

    private IEnumerator RumbleShot()
    {
        // A half-strength pulse lasting 0.3 seconds.
        inputDevice.VibrateJoystick(0.5f, 0.5f);
        yield return NetWaitFor.Seconds(this, 0.300000012f);
        inputDevice.StopVibration();
        yield break;
    }

    public void DoesOverheat(bool aStatus)
    {
        // Not stored on the manager, so a weapon equipped later by SwapWeapons does not receive
        // it.
        currentWeapon.doesOverheat = aStatus;
    }

    public void SetOverheatBonusReduction(float aValue)
    {
        // Stored so SwapWeapons can reapply it, and also pushed to the current weapon at once.
        this.overheatBonusModifier = aValue;
        currentWeapon.overheatBonusModifier = this.overheatBonusModifier;
    }

    public void SetOverheatCooldownBonus(float aValue)
    {
        this.overheatCooldownModifier = aValue;
        currentWeapon.overheatCooldownModifier = this.overheatCooldownModifier;
    }

    public void PositionAnchorsAndAttachements()
    {
        // Each branch sets absolute local positions, so repeated calls do not build up offsets.
        // For walk directions above 1, aiming left moves weaponParent 0.2 left and the weapon 0.2
        // right inside it, which cancels out, and moves the jetpack 0.2 right; aiming right zeroes
        // all three.
        int walkDirection = weaponAnimator.GetInteger("WalkDirection");
        if (walkDirection > 1)
        {
            if (shootDirection.x < 0)
            {
                weaponParent.transform.localPosition = Vector3.left * 0.2f;
                currentWeapon.transform.localPosition = Vector3.right * 0.2f + weaponOffset;
                jetpackAnchorObject.transform.localPosition = Vector3.right * 0.2f;
            }
            else
            {
                weaponParent.transform.localPosition = Vector3.zero;
                currentWeapon.transform.localPosition = Vector3.zero + weaponOffset;
                jetpackAnchorObject.transform.localPosition = Vector3.zero;
            }
        }
        else if (shootDirection.x >= 0)
        {
            weaponParent.transform.localPosition = Vector3.right * 0.2f;
            currentWeapon.transform.localPosition = weaponOffset;
            jetpackAnchorObject.transform.localPosition = Vector3.left * 0.2f;
        }
        else
        {
            weaponParent.transform.localPosition = Vector3.zero;
            currentWeapon.transform.localPosition = Vector3.right * 0.2f + weaponOffset;
            jetpackAnchorObject.transform.localPosition = Vector3.zero;
        }
    }

    public override void OnDeath()
    {
        if (null != currentWeapon)
        {
            // Vibration is stopped only when a held weapon exists.
            inputDevice.StopVibration();
            currentWeapon.OnDeath();
        }
    }

    public void OnTransition()
    {
        UpdateExtraneousAnchor();
        if (null != currentWeapon)
        {
            // Refreshes aimIndex from the current shootDirection and moves the laser to the
            // matching aim object.
            FindAimObject(out aimIndex);
            AimLaser(currentWeapon.GetAimObject(aimIndex));
            // Overrides the rotation AimLaser copied, leaving the laser unrotated.
            laserSight.transform.rotation = Quaternion.identity;
            inputDevice.StopVibration();
        }
    }
}
