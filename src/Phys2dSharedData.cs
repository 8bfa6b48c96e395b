/*
 * Holds per-character movement state that other components read and write: facing and movement
 * flags, Fixed32 speeds and timers, air and jump flags, and knockback settings. Awake fetches the
 * sibling Phys2dCollision and initializes it, so its packets exist before anything reads
 * phys2dCollision from here. Awake also seeds the speeds from initialHorizontalSpeed and sets
 * horizontalPacket to the empty NothingPacket. FaceLeft, FaceRight and ClearFacing set the facing
 * flag, the current and last movement flags and the animation walk direction together, so the
 * flags stay consistent.
 */
using UnityEngine;
using Ziggurat;

public class Phys2dSharedData : MonoBehaviour
{
  //------------   Inspector Variables   ------------
  /// <summary>
  /// World interaction layer - what objects can this object run into
  /// </summary>
  public LayerMask layerMask;

  //------------   Variables   ------------

  // packets for 2d physics
  [HideInInspector]
  public Phys2dCollision phys2dCollision;

  [HideInInspector]
  public Vector3 colliderSize;

  [HideInInspector]
  public Vector3 crossDirection;

  /// <summary>
  /// Starts as NothingPacket from Awake until other code assigns one of Phys2dCollision's side
  /// packets.
  /// </summary>
  public Phys2dCollision.DirectionPacket horizontalPacket;

  [HideInInspector]
  public bool isMovingLeft;
  [HideInInspector]
  public bool isMovingRight;

  [HideInInspector]
  public bool lastMovingLeft;
  [HideInInspector]
  public bool lastMovingRight;

  [HideInInspector]
  public Transform playerTransform;

  [HideInInspector]
  public Fixed32 horizontalSpeedModifier = (Fixed32)0;
  [HideInInspector]
  public bool tempIsJumping;
  [HideInInspector]
  public bool IsFalling;
  [HideInInspector]
  public bool IsFacingLeft = false;
  [HideInInspector]
  public bool IsInAir = false;

  [ReadOnly]
  public bool hasTelefrag;

  public float maxHorizontalSpeed = 10;
  public float initialHorizontalSpeed = 1;

  [Tooltip("Horizontal force when throwing/dropping the backpack")]
  [SerializeField]
  private float backpackHorizontalForce;
  public float BackpackHorizontalForce { get { return backpackHorizontalForce; } }

  [Tooltip("Vertical force when throwing/dropping the backpack")]
  [SerializeField]
  private float backpackVerticalForce;
  public float BackpackVerticalForce { get { return backpackVerticalForce; } }

  [HideInInspector]
  public Fixed32 horizontalSpeed;
  [HideInInspector]
  public Fixed32 horizontalTimer;
  [HideInInspector]
  public Fixed32 minHorizontalSpeed = (Fixed32)0;
  public float horizontalAcceleration = 0.2f;
  public float horizontalAccelerationModifier = 0.2f;
  [HideInInspector]
  public Fixed32 horizontalOffset = (Fixed32)0.1f;

  [HideInInspector]
  public Fixed32 verticalSpeedModifier = (Fixed32)0;
  [HideInInspector]
  public Fixed32 verticalSpeed;
  [HideInInspector]
  public Fixed32 verticalTimer;
  [HideInInspector]
  public bool potentialJetpackActivation;
  [HideInInspector]
  public bool stunned;

  // Hack to allow sticking to moving platforms.  Requires a series of checks in the vertical to make sure
  // we don't stick onto surfaces we're not supposed to
  [ReadOnly]
  public bool onSlickSurface;
  [HideInInspector]
  public FixedVector2 lastHorizontalDirection;
  [HideInInspector]
  public Fixed32 lastHorizontalSpeed;

  [HideInInspector]
  public bool isKneeling;

  #region Knockback
  [HideInInspector]
  public NetPlayer device;
  /// <summary>
  /// Fetched in Awake; ResetKnockback requires a Knockback component on the same object.
  /// </summary>
  private Knockback knockback;
  private FixedVector2 knockbackVelocity = FixedVector2.zero;
  private bool canBeKnockedBack = true;

  private Fixed32 knockbackStunTime = (Fixed32)0;
  private bool knockbackBounces = false;

  private bool isKnockedBack = false;
  private bool immuneToKnockback = false;

  public FixedVector2 KnockbackVelocity
  {
    set { knockbackVelocity = value; }
    get { return knockbackVelocity; }
  }

  public bool CanBeKnockedBack
  {
    set { canBeKnockedBack = value; }
    get { return canBeKnockedBack; }
  }

  public bool ImmuneToKnockback
  {
    set { immuneToKnockback = value; }
    get { return immuneToKnockback; }
  }

  public bool KnockbackBounces
  {
    get { return knockbackBounces; }
    set { knockbackBounces = value; }
  }

  public bool IsKnockedBack
  {
    get { return isKnockedBack; }
    set { isKnockedBack = value; }
  }

  public Fixed32 KnockbackStunTime
  {
    get { return knockbackStunTime; }
    set { knockbackStunTime = value; }
  }
  #endregion Knockback

  private Fixed32 startTimeInAir;

  public Fixed32 StartTimeInAir
  {
    get { return startTimeInAir; }
    set { startTimeInAir = value; }
  }

  /// <summary>
  /// 2 matches what FaceRight sets and 1 what FaceLeft sets, so the default means facing right.
  /// </summary>
  private int animationWalkDirection = 2;

  public int AnimationWalkDirection
  {
    get { return animationWalkDirection; }
    set { animationWalkDirection = value; }
  }

  private bool isHovering;

  public bool IsHovering
  {
    set { isHovering = value; }
    get { return isHovering; }
  }

  /// <summary>
  /// Set up member variables
  /// </summary>
  void Awake()
  {
    phys2dCollision = GetComponent<Phys2dCollision>();
    phys2dCollision.Initialize();
    knockback = GetComponent<Knockback>();
    playerTransform = transform;
    // Both the current and minimum horizontal speed start at initialHorizontalSpeed, so editing
    // that value later does not change them until Awake runs again.
    horizontalSpeed = (Fixed32)initialHorizontalSpeed;
    horizontalTimer = (Fixed32)0;
    horizontalPacket = Phys2dCollision.NothingPacket;
    minHorizontalSpeed = (Fixed32)initialHorizontalSpeed;
    verticalTimer = (Fixed32)0;
    // Stores the local size from Phys2dCollision.Size, with z left at 0.
    colliderSize = phys2dCollision.Size;
    potentialJetpackActivation = false;
  }

  /// <summary>
  /// Returns the ground angle that the player is on
  /// </summary>
  /// <param name="aNormal"></param>
  /// <returns></returns>
  public float GetGroundAngle(Vector2 aNormal)
  {
    // Vector3.Angle gives an unsigned angle of 0 to 180 degrees from +x. A flat normal (0, 1)
    // gives 90; a slope normal (0.5, 0.866) gives 60.
    return Vector3.Angle(aNormal, Vector3.right);
  }

  public void ResetKnockback()
  {
    knockback.Reset();
  }

  /// <summary>
  /// Velocity is direction times force, e.g. (1, 0, 0) with force 5 gives (5, 0). The method stores
  /// the stun time, bounce and stun flags but does not set isKnockedBack.
  /// </summary>
  public void SetupKnockback(float aForce, float aStunTime, Vector3 aDirection, bool aBounces = false, bool aStuns = true)
  {
    knockbackVelocity = (FixedVector2) (aDirection * aForce);
    knockbackStunTime = (Fixed32) aStunTime;
    knockbackBounces = aBounces;
    stunned = aStuns;
  }

  public void FaceLeft()
  {
    animationWalkDirection = 1;
    IsFacingLeft = true;

    isMovingLeft = true;
    isMovingRight = false;

    lastMovingLeft = true;
    lastMovingRight = false;
  }

  public void FaceRight()
  {
    animationWalkDirection = 2;
    IsFacingLeft = false;

    isMovingLeft = false;
    isMovingRight = true;

    lastMovingLeft = false;
    lastMovingRight = true;
  }

  /// <summary>
  /// The default -1 leaves the walk direction unchanged; 0 or more replaces it. All facing and
  /// movement flags are cleared either way.
  /// </summary>
  public void ClearFacing(int aWalkDirection = -1)
  {
    if (aWalkDirection >= 0)
    {
      animationWalkDirection = aWalkDirection;
    }

    IsFacingLeft = false;

    isMovingLeft = false;
    isMovingRight = false;

    lastMovingLeft = false;
    lastMovingRight = false;
  }
}
