/*
 * Casts rays from a BoxCollider2D outward on one of four sides to find a collider on the given
 * layers, and can move the transform onto a hit point along one axis. Initialize must run before
 * any CheckDirection call. It fetches the collider, makes the one-slot hit buffer and builds one
 * DirectionPacket per side. Each packet holds the ray direction, two edge offsets, the half-extent
 * the ray must cross and the contact labels. CheckDirection tries the center ray, then offset A,
 * then offset B, and returns the first hit; the out overloads also report which ray hit. The
 * Fixed32 overloads only convert to float and forward.
 */
using UnityEngine;
using Ziggurat;

/// <summary>
/// Component used to determine collision and troom boxcollider
/// </summary>
public class Phys2dCollision : MonoBehaviour
{
  //----------   Variables   ----------
  #region Variables

  // ----- public -----
  public DirectionPacket BottomPacket
  {
    get { return bottomPacket; }
  }

  public DirectionPacket RightPacket
  {
    get { return rightPacket; }
  }

  public DirectionPacket TopPacket
  {
    get { return topPacket; }
  }

  public DirectionPacket LeftPacket
  {
    get { return leftPacket; }
  }

  /// <summary>
  /// Read live from world-space bounds on every call, unlike the packets, which keep the extents
  /// from the time of Initialize.
  /// </summary>
  public Vector2 Extents
  {
    get { return collider.bounds.extents; }
  }

  /// <summary>
  /// BoxCollider2D.size is in the collider's local space, so transform scale is not applied here,
  /// unlike Extents.
  /// </summary>
  public Vector2 Size
  {
    get { return collider.size; }
  }

  /// <summary>
  /// Shared placeholder with zero direction, offsets and length and every label set to none;
  /// Phys2dSharedData assigns it before any real side packet is chosen.
  /// </summary>
  public static DirectionPacket NothingPacket
  {
    get { return nothingPacket; }
  }

  // ----- private -----
  [SerializeField]
  private float bottomRayOffset = 0.1f;

  /// <summary>
  /// Moves the upper side-ray start down from the top edge, and bottomRayOffset moves the lower one
  /// up from the bottom edge. Left and right offsets instead push the floor and ceiling ray starts
  /// outward past the sides; they default to 0.
  /// </summary>
  [SerializeField]
  private float topRayOffset = 0.1f;

  [SerializeField]
  private float leftRayOffset;

  [SerializeField]
  private float rightRayOffset;

  /// <summary>
  /// Holds a single hit that every CheckDirection cast overwrites, so a returned hit stays valid
  /// only until the next cast.
  /// </summary>
  private RaycastHit2D[] collisionRaycasts;

  private FixedVector2 extents;

  /// <summary>
  /// Guards Initialize so later calls keep the packets and collider from the first call.
  /// </summary>
  private bool initialized;

  private BoxCollider2D collider;

  private DirectionPacket bottomPacket;
  private DirectionPacket rightPacket;
  private DirectionPacket topPacket;
  private DirectionPacket leftPacket;

  private static readonly DirectionPacket nothingPacket = new DirectionPacket(Vector2.zero, 
                                                                              Vector2.zero, 
                                                                              Vector2.zero, 
                                                                              0f,
                                                                              Phys2dContactPoint.none,
                                                                              Phys2dContactPoint.none,
                                                                              Phys2dContactPoint.none);

  // cached
  private Vector2 centerPosition;

  #endregion Variables

  //----------   Public methods   ----------
  #region Public methods
  /// <summary>
  /// Sets up member variables
  /// </summary>
  public void Initialize(GameObject aGameObject = null)
  {
    // Packets are built once from bounds.extents at this moment; later changes to scale or
    // collider size do not reach them.
    if (!initialized)
    {
      // Get box collider component
      if (aGameObject != null)
      {
        // The collider may belong to another object, but CheckDirection still starts its rays from
        // this object's transform plus that collider's offset.
        collider = aGameObject.GetComponent<BoxCollider2D>();
      }
      else
      {
        collider = gameObject.GetComponent<BoxCollider2D>();
      }

      collisionRaycasts = new RaycastHit2D[1];

      // Find packet values
      var verticalOffset = new Vector2(0, -collider.bounds.extents.y + bottomRayOffset);
      // With extents (0.5, 1) and the default offsets: verticalOffset = (0, -0.9),
      // horizontalOffset = (0.5, 0), topRightOffset = (0, 0.9) and topLeftOffset = (-0.5, 0).
      var horizontalOffset = new Vector2(collider.bounds.extents.x + rightRayOffset, 0);
      var topRightOffset = new Vector2(0, collider.bounds.extents.y - topRayOffset);
      var topLeftOffset = new Vector2(-collider.bounds.extents.x - leftRayOffset, 0);

      // Floor rays point down from the center, the left edge (A) and the right edge (B). Each
      // covers extents.y to reach the bottom edge plus the caller's ray length beyond it.
      bottomPacket = new DirectionPacket(Vector2.down, topLeftOffset, horizontalOffset, 
                                          collider.bounds.extents.y,
                                          Phys2dContactPoint.bottomCenter,
                                          Phys2dContactPoint.bottomLeftCorner,
                                          Phys2dContactPoint.bottomRightCorner);
      // Side rays start at the center and at points inset from the top (A) and bottom (B), so they
      // do not reach floor or ceiling at the corners.
      rightPacket = new DirectionPacket(Vector2.right, topRightOffset, verticalOffset, 
                                          collider.bounds.extents.x,
                                          Phys2dContactPoint.rightCenter,
                                          Phys2dContactPoint.topRightCorner,
                                          Phys2dContactPoint.bottomRightCorner);
      // For the ceiling, A is the right edge and B the left, the reverse of the floor packet; the
      // labels follow that order.
      topPacket = new DirectionPacket(Vector2.up, horizontalOffset, topLeftOffset, 
                                          collider.bounds.extents.y,
                                          Phys2dContactPoint.topCenter,
                                          Phys2dContactPoint.topRightCorner,
                                          Phys2dContactPoint.topLeftCorner);
      leftPacket = new DirectionPacket(Vector2.left, topRightOffset, verticalOffset, 
                                          collider.bounds.extents.x,
                                          Phys2dContactPoint.leftCenter,
                                          Phys2dContactPoint.topLeftCorner,
                                          Phys2dContactPoint.bottomLeftCorner);

      initialized = true;
    }
  }

  /// <summary>
  /// Center = transform position plus collider offset. Ray length = ColliderLength + aRayLength, so
  /// extents.y 1 and aRayLength 0.2 cast 1.2 from the center, 0.2 past the bottom edge. The corner
  /// rays also require a hit point away from the ray origin, which rejects hits reported at
  /// distance zero where a ray starts inside a collider.
  /// </summary>
  public RaycastHit2D CheckDirection(float aRayLength, int aLayerMask, DirectionPacket aPacket)
  {
    // cache this transform's world position & offset by collider
    centerPosition = transform.position;
    centerPosition.x += collider.offset.x;
    centerPosition.y += collider.offset.y;

    // cross at the collider's center
    if (Physics2D.RaycastNonAlloc(centerPosition, aPacket.Direction, collisionRaycasts, aPacket.ColliderLength + aRayLength, aLayerMask) > 0)
    {
      return collisionRaycasts[0];
    }
    // cross at corner A
    if (Physics2D.RaycastNonAlloc(centerPosition + aPacket.CornerA, aPacket.Direction, collisionRaycasts, aPacket.ColliderLength + aRayLength, aLayerMask) > 0
         && Vector2.Distance(centerPosition + aPacket.CornerA, collisionRaycasts[0].point) > 0)
    {
      return collisionRaycasts[0];
    }
    // cross at corner B
    else if (Physics2D.RaycastNonAlloc(centerPosition + aPacket.CornerB, aPacket.Direction, collisionRaycasts, aPacket.ColliderLength + aRayLength, aLayerMask) > 0
              && Vector2.Distance(centerPosition + aPacket.CornerB, collisionRaycasts[0].point) > 0)
    {
      return collisionRaycasts[0];
    }

    // A default hit has no collider, so callers tell a miss by checking the collider (or the hit's
    // bool conversion).
    return new RaycastHit2D();
  }

  public RaycastHit2D CheckDirection(Fixed32 aRayLength, int aLayerMask, DirectionPacket aPacket)
  {
    return CheckDirection((float)aRayLength, aLayerMask, aPacket);
  }

  public RaycastHit2D CheckDirection(float aRayLength, int aLayerMask, DirectionPacket aPacket, out Phys2dContactPoint aContactPoint)
  {
    // cache this transform's world position & offset by collider
    centerPosition = transform.position;
    centerPosition.x += collider.offset.x;
    centerPosition.y += collider.offset.y;

    // Set before any cast, so a miss still reports the center label, e.g. bottomCenter for the
    // floor packet.
    aContactPoint = aPacket.ContactPointCenter;

    // cross at the collider's center
    if (Physics2D.RaycastNonAlloc(centerPosition, aPacket.Direction, collisionRaycasts, aPacket.ColliderLength + aRayLength, aLayerMask) > 0)
    {
      return collisionRaycasts[0];
    }
    // cross at corner A
    else if (Physics2D.RaycastNonAlloc(centerPosition + aPacket.CornerA, aPacket.Direction, collisionRaycasts, aPacket.ColliderLength + aRayLength, aLayerMask) > 0
              && Vector2.Distance(centerPosition + aPacket.CornerA, collisionRaycasts[0].point) > 0)
    {
      // Only the ray that produced the returned hit sets the label, so the caller can tell center
      // from corner contact.
      aContactPoint = aPacket.ContactPointA;

      return collisionRaycasts[0];
    }
    // cross at corner B
    else if (Physics2D.RaycastNonAlloc(centerPosition + aPacket.CornerB, aPacket.Direction, collisionRaycasts, aPacket.ColliderLength + aRayLength, aLayerMask) > 0
              && Vector2.Distance(centerPosition + aPacket.CornerB, collisionRaycasts[0].point) > 0)
    {
      aContactPoint = aPacket.ContactPointB;

      return collisionRaycasts[0];
    }

    return new RaycastHit2D();
  }

  public RaycastHit2D CheckDirection(Fixed32 aRayLength, int aLayerMask, DirectionPacket aPacket, out Phys2dContactPoint aContactPoint)
  {
    return CheckDirection((float)aRayLength, aLayerMask, aPacket, out aContactPoint);
  }

  /// <summary>
  /// Keeps x and z. A hit point y of 3 with offset 1 puts the transform at y 4; the caller supplies
  /// the offset, such as the collider's half-height.
  /// </summary>
  public void SetVerticalPosition(Vector2 aPoint, float aOffset)
  {
    transform.position = new Vector3(transform.position.x, aPoint.y + aOffset, transform.position.z);
  }

  /// <summary>
  /// Keeps y and z; x becomes the hit point x plus the offset.
  /// </summary>
  public void SetHorizontalPosition(Vector2 aPoint, float aOffset)
  {
    transform.position = new Vector3(aPoint.x + aOffset, transform.position.y, transform.position.z);
  }

  public void SetHorizontalPosition(Vector2 aPoint, Fixed32 aOffset)
  {
    SetHorizontalPosition(aPoint, (float)aOffset);
  }

  #endregion Public methods

  //----------   Nested classes   ----------
  #region Nested Classes
  
  public class DirectionPacket
  {
    /// <summary>
    /// Only getters follow, so a packet cannot change after construction and one instance can be
    /// shared, as NothingPacket is.
    /// </summary>
    public DirectionPacket(Vector2 aDirection, Vector2 aCornerA, Vector2 aCornerB, float aColliderLength, 
                            Phys2dContactPoint aContactPointCenter, Phys2dContactPoint aContactPointA, Phys2dContactPoint aContactPointB)
    {
      this.direction = aDirection;
      this.cornerA = aCornerA;
      this.cornerB = aCornerB;
      this.colliderLength = aColliderLength;
      this.contactPointCenter = aContactPointCenter;
      this.contactPointA = aContactPointA;
      this.contactPointB = aContactPointB;
    }
    
    public Vector2 Direction
    {
      get { return direction; }
    }

    public Vector2 CornerA
    {
      get { return cornerA; }
    }

    public Vector2 CornerB
    {
      get { return cornerB; }
    }

    public float ColliderLength
    {
      get { return colliderLength; }
    }

    public Phys2dContactPoint ContactPointCenter
    {
      get { return contactPointCenter; }
    }
    
    public Phys2dContactPoint ContactPointA
    {
      get { return contactPointA; }
    }

    public Phys2dContactPoint ContactPointB
    {
      get { return contactPointB; }
    }

    private Vector2 direction;
    private Vector2 cornerA;
    private Vector2 cornerB;
    private float colliderLength;

    private Phys2dContactPoint contactPointCenter;
    private Phys2dContactPoint contactPointA;
    private Phys2dContactPoint contactPointB;
  }  

  /// <summary>
  /// none appears only in NothingPacket; the other eight name a side center or a corner.
  /// </summary>
  public enum Phys2dContactPoint
  {
    bottomCenter,
    bottomLeftCorner,
    bottomRightCorner,
    leftCenter,
    topLeftCorner,
    topCenter,
    topRightCorner,
    rightCenter,
    none
  }

  #endregion Nested Classes
}
