using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Logic for to manage the updating and firing of weapons from a pivot.
/// </summary>
public class WeaponManager : MonoBehaviour 
{
    [HideInInspector]
    public bool allowShooting               =       true;

	[FormerlySerializedAs("weaponAnim")]
	public Animator			weaponAnimator;

	public int				numOfShootSprites;

	public int				shootSpritesClamp;

	public float			maxAngle = 180f;

	public GameObject weaponParent;

	public GameObject		extraneousAnchor;

	public float extraneousPositionOffset;

	protected bool			initialized;
	protected float			shootSpriteAngleLimit;
	protected Vector3		extraneousPosition;
	protected Vector3		extraneousPositionFlipped;

    protected FixedVector2  shootDirection;

    protected Weapon        currentWeapon;
    public Weapon CurrentWeapon
    {
        get { return currentWeapon; }
    }

    protected LaunchThrownWeapon  currentThrownWeapon;
    public LaunchThrownWeapon CurrentThrownWeapon
    {
        get { return currentThrownWeapon; }
    }

    [HideInInspector]
    public int              aimIndex                =       999;
	[ReadOnly]
	public bool 			spriteFlipped;
	public Vector3			weaponOffset;
	private Vector3			target;
	
	public Vector3 AimingDirection
	{
        get { return (Vector3)shootDirection; }
	}

    public bool             WeaponEnabled
    {
        get { return currentWeapon.gameObject.activeSelf; }
    }

    public Vector3          Target
    {
        get { return target; }
    }

    //Initializes the various pivot aim vector angle limits and the extraneous object's vector
	public virtual void Initialize()
	{
		if (!initialized)
		{
			// Divides the aiming arc into equal sectors, one per shoot sprite: 180 degrees over 6
			// sprites gives 30 degrees each. numOfShootSprites must not be zero.
			shootSpriteAngleLimit							=		maxAngle / numOfShootSprites;
			if (extraneousAnchor != null)
			{
				extraneousPosition							=		extraneousAnchor.transform.localPosition;
				extraneousPositionFlipped					=		extraneousPosition;
				// The flipped anchor mirrors x about the parent and then shifts it by
				// extraneousPositionOffset.
				extraneousPositionFlipped.x					=		-extraneousPositionFlipped.x + extraneousPositionOffset;
			}
			initialized										=		true;
		}
	}

    /*				Aims the pointer objects towards the shoot direction
     * @param aPivot - the pointer object, which needs the scale flipped to match sprites
    */
    protected void AimTowardsShootDirection(GameObject aPivot)
    {
        // LookAt points the pivot's forward axis at the target; the 270 degree turn about y swings
        // the sprite's right-facing axis onto it.
        aPivot.transform.LookAt(target);
        aPivot.transform.Rotate(Vector3.up * 270);
        currentWeapon.mainPivot.transform.LookAt(target);
        currentWeapon.mainPivot.transform.Rotate(Vector3.up * 270);

        // Negating the pivot-to-target vector gives a unit vector from the pivot towards the
        // target.
        shootDirection = -FixedVector2.Normalize((FixedVector2)(aPivot.transform.position - target));
    }

    protected virtual void Update()
    {
        if (currentWeapon && allowShooting)
        {
            Fire();
        }

        UpdateExtraneousAnchor();
    }

    /*		Activates/deactivates this weapon, weapon gameobject, weapon sprites
    * 
    * @param aStatus - the active state of the weapon
    */
    public void EnableWeapon(bool aStatus)
    {
        // Muzzle flashes and effects are cleared even when enabling, so a weapon never reappears
        // mid-effect.
        CurrentWeapon.DeactivateMuzzleFlashes();
        CurrentWeapon.ClearEffects();
        weaponAnimator.SetBool("IsAiming", false);
        currentWeapon.gameObject.SetActive(aStatus);
        // Resets aim to straight ahead in the facing direction.
        shootDirection = (spriteFlipped) ? FixedVector2.left : FixedVector2.right;
        enabled = aStatus;
    }

	/*			Passes along the target the weapons will aim towards
	 * 
	 * @param aTarget - the target the weapons will aim twoards
	 */
	public void SetTargetPosition(Vector3 aTarget)
	{
		target				=		aTarget;
	}

	/*			Swaps the weapons of this Weapon Manager
	 * If theres a current weapon, destroy its game object
	 * 
	 * @param aWeaponPrefab - the new weapon
	 */
	public virtual void SwapWeapons(GameObject aWeaponPrefab)
	{
		if (currentWeapon != null)
		{
			// The old weapon is destroyed while the new prefab object is used as the weapon
			// directly, so the caller must pass an instance, not an asset.
			Destroy(currentWeapon.gameObject);
		}

		currentWeapon			=		aWeaponPrefab.GetComponent<Weapon>();
		currentWeapon.Initialize();
		currentWeapon.gameObject.SetActive(true);
		currentWeapon.transform.position					=		transform.position;
		currentWeapon.transform.parent						=		weaponParent.transform;
		// Offset is added after parenting, so it is applied in the parent's local space.
		currentWeapon.transform.localPosition				+=		weaponOffset;
	}

	/*			Swaps the thrown weapons of this Weapon Manager
	 * 
	 * @param aWeaponPrefab - the new weapon
	 */
	public virtual void SwapThrownWeapons(GameObject aWeaponPrefab)
	{
		aWeaponPrefab.SetActive(true);
		// Unlike SwapWeapons this offset is added in world space and the previous thrown weapon is
		// kept.
		aWeaponPrefab.transform.position					=		transform.position + weaponOffset;
		aWeaponPrefab.transform.parent						=		weaponParent.transform;
		currentThrownWeapon = aWeaponPrefab.GetComponent<LaunchThrownWeapon>();
		currentThrownWeapon.Initialize();
	}

	/*			Fires the weapons, actually sets up the firing state and then chooses what to fire
	 * 
	 */
	public void Fire()
	{
		int shootSpriteIndex;

		/*			Determine the aim here for all factors	 */
		GameObject aimObject			=		FindAimObject(out shootSpriteIndex);
		// Aiming has to run before the sprite update and firing, since both use the shootDirection
		// it sets.
		AimTowardsShootDirection(aimObject);

		UpdateWeaponSprite(shootSpriteIndex);
		FireWeapon(aimObject, shootSpriteIndex);
        FireThrown(aimObject, shootSpriteIndex);
	}

    /*				Fires the manager's weapons
     * Weapon firing controlled by trigger, this needs to be generic enough to detect for other control methods
     */
    protected virtual bool FireWeapon(GameObject aPivot, int aSpriteIndex)
    {
        bool triggerCheck = false;
        if (currentWeapon && currentWeapon.FireWeapon(aPivot, shootDirection, aSpriteIndex, out triggerCheck))
        {
            weaponAnimator.SetTrigger("Fire");
        }

        return triggerCheck;
    }

    protected virtual bool FireThrown(GameObject aPivot, int aSpriteIndex)
    {
        bool triggerCheck = false;

        if (currentThrownWeapon)
        {
            currentThrownWeapon.FireWeapon(aPivot, shootDirection, aSpriteIndex, out triggerCheck);
        }

        return triggerCheck;
    }

	/*		Finds out what angle the player is aiming, and flips the sprite appropriately
	 * 
	 * @param aIntAngle - output of the angle of aiming
	 */
	protected virtual GameObject FindAimObject(out int aIntAngle)
	{
		float angle = Vector3.Angle((Vector3)shootDirection, Vector3.up);

		// Angle from straight up is turned into a sector index: with 30-degree sectors, 90 degrees
		// gives 3 - 1 = 2.
		aIntAngle = Mathf.RoundToInt(angle / shootSpriteAngleLimit) - 1;
        
		if(transform.position.x - target.x > 0)
		{
			// When the target is to the left the index is mirrored into a second set of sprites:
			// with 6 sprites, index 2 becomes 6 + (6 - 3) = 9.
			aIntAngle = numOfShootSprites + (numOfShootSprites - ++aIntAngle);
			spriteFlipped = true;
		} else
		{
			spriteFlipped = false;
		}

		// The index is clamped to shootSpritesClamp, so aimObjects needs at least
		// shootSpritesClamp + 1 entries.
		aIntAngle = Mathf.Clamp(aIntAngle, 0, shootSpritesClamp);

		return currentWeapon.GetAimObject(aIntAngle);
	}

	/*			Updates the weapon sprite (forward, up, down)
	 * Uses the angle derived from FindAimObject to determine weapon sprite usage
	 * 
	 * @param aIndex - the weapon angle to determine the weapon sprite used
	 */
	public void UpdateWeaponSprite(int aIndex)
	{
        // The flip is set again from the direction, which may differ from FindAimObject's
        // target-based value when aim was set through UpdateAimingDirection.
        spriteFlipped = (shootDirection.x < 0);

        if (aIndex != aimIndex)
        {
            // An animator trigger fires only when the angle sector changes, not every frame.
            weaponAnimator.SetTrigger("ShootAngle" + aIndex);
            aimIndex = aIndex;
        }
	}

    public void UpdateAimingDirection(Vector3 aDirection)
    {
        shootDirection = (FixedVector2)aDirection;
    }

	protected void UpdateExtraneousAnchor()
	{
		if (extraneousAnchor != null)
		{
			extraneousAnchor.transform.localPosition			=		(spriteFlipped)	? extraneousPositionFlipped : extraneousPosition;
		}
	}

	public virtual void OnDeath()
	{
		if(currentWeapon != null)
		{
			currentWeapon.OnDeath();
		}
	}
}
