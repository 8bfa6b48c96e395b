/*
 * A Bezier curve whose control points ease back each frame toward stored rest positions, and snap
 * to ground hits while the collider's area overlaps collisionLayers. Update reruns a vicinity
 * check every vicinityCheckRate seconds, which is forced true in boss levels, then morphs the
 * points. Callers grow the curve with ScaleCurve and shift tangents and the collider with
 * SetTangentOffset and OffsetCollider. The offset methods push their offsets outward by the
 * accumulated currentScaleX/Y, and ResetScale clears that state. Initialize, run from Start, must
 * come first, since the other methods use the arrays and collider it sets up.
 */
using UnityEngine;

public class MorphingCurve : BezierCurve
{

    [SerializeField]
    private LayerMask collisionLayers;

    [SerializeField]
    private float fluidityScaler;

    [ReadOnly]
    public bool isColliding;

    [SerializeField]
    [UnityEngine.Serialization.FormerlySerializedAs("visibleCheckRate")]
    [Header("Vicinity Fields")]
    public float vicinityCheckRate;

    [SerializeField]
    public float vicinityRadius;

    [SerializeField]
    [Tooltip("Layers that when within the vicinity of this object will activate said object")]
    private LayerMask targetLayers;

    public delegate void VicinityUpdate(bool aWithinRange);

    public event VicinityUpdate onVicinityChange;

    [ReadOnly]
    [SerializeField]
    private bool inActiveVicinity;

    private Vector3 currentTangentOffset;

    private Vector3 newTangentOffset;

    private Vector3[] allPointsLocalCurrent;

    private Vector3[] allPointsLocalOriginal;

    private Vector3 colliderOffset;

    private Vector2 currentColliderSize;

    private Vector2 initialColliderSize;

    private Transform curveTransform;

    private BoxCollider2D collider;

    private LayerMask groundLayerMask;

    private float currentScaleX;

    private float currentScaleY;

    private float currentVicinityCheckTime;

    /// <summary>
    /// One-element buffers reused by the NonAlloc queries; the code only uses whether anything was
    /// hit and the first hit point.
    /// </summary>
    private Collider2D[] groundRaycasts = new Collider2D[1];

    private RaycastHit2D[] groundLinecasts = new RaycastHit2D[1];

    public bool InActiveVicinity => inActiveVicinity;

    private void Start()
    {
        Initialize();
    }

    /// <summary>
    /// Records each point's starting local position as the rest pose that ProcessMorphing eases
    /// back to, and passes fluidityScaler down to every point. It expects a BoxCollider2D on the
    /// same object.
    /// </summary>
    private void Initialize()
    {
        collider = GetComponent<BoxCollider2D>();
        curveTransform = transform;


        allPointsLocalOriginal = new Vector3[allPoints.Length];
        allPointsLocalCurrent = new Vector3[allPoints.Length];
        for (int i = 0; i < allPoints.Length; i++)
        {
            allPointsLocalOriginal[i] = allPoints[i].transform.localPosition;
            allPoints[i].fluidityScaler = fluidityScaler;
            allPointsLocalCurrent[i] = allPointsLocalOriginal[i];
        }

        currentColliderSize = collider.size;
        initialColliderSize = currentColliderSize;

        currentScaleX = 0;
        currentScaleY = 0;
    }

    // Update is called once per frame
    private void Update()
    {
        // Countdown timer: when it reaches zero a check runs and the timer reloads to
        // vicinityCheckRate, so a rate of 0.5 checks about twice a second.
        currentVicinityCheckTime -= NetTime.deltaTime;
        if (currentVicinityCheckTime <= 0)
        {
            var tempVicinityState = false;
            if (HiveManager.Instance.LevelSharedData != null && 
                HiveManager.Instance.LevelSharedData.CurrentLevelHasBoss)
            {
                tempVicinityState = true;

            }
            else
            {
                tempVicinityState = NetPhysics.OverlapCircleAny(transform.position, vicinityRadius, targetLayers);
            }

            // Raised only on a change, and before inActiveVicinity is updated, so handlers reading
            // InActiveVicinity still see the previous value.
            if (onVicinityChange != null && tempVicinityState != inActiveVicinity)
                onVicinityChange(tempVicinityState);

            inActiveVicinity = tempVicinityState;
            currentVicinityCheckTime = vicinityCheckRate;
        }

        ProcessMorphing();
    }

    private void ProcessMorphing()
    {
        var currPosition = transform.position;
        // Half the collider size on each side of the transform position, so the probe area matches
        // the collider's size; collider.offset is not included.
        Vector3 probeSize = new Vector3(collider.size.x / 2, collider.size.y / 2, 0);
        if (Physics2D.OverlapAreaNonAlloc(currPosition - probeSize, currPosition + probeSize, groundRaycasts, collisionLayers) > 0)
        {
            for (int i = 0; i < allPoints.Length; i++)
            {
                var distance = allPointsLocalOriginal[i] - allPoints[i].transform.localPosition;
                if (distance.sqrMagnitude > Mathf.Epsilon)
                {
                    // Moves the point by the fraction fluidityScaler*deltaTime of the remaining
                    // gap. With fluidityScaler 5 and deltaTime 0.02 it closes 10% per frame, so
                    // points approach rest exponentially.
                    var newPosition = allPoints[i].transform.localPosition + distance * fluidityScaler * NetTime.deltaTime;
                    allPointsLocalCurrent[i] = newPosition;
                    // The offset is added straight to the curve's world position, so it is used as
                    // an unrotated world-space offset from the curve origin.
                    allPoints[i].transform.position = curveTransform.position + allPointsLocalCurrent[i];
                }

                //Main point collision
                if (Physics2D.LinecastNonAlloc(curveTransform.position, curveTransform.position + allPointsLocalCurrent[i], groundLinecasts, collisionLayers) > 0)
                    allPoints[i].transform.position = groundLinecasts[0].point;

                OffsetBezierTangents(allPoints[i]);
            }
            //Main curve move back to normal
            isColliding = true;
        }
        else //Curve morph no longer needed
        {
            // Without an overlap the points still ease home, but no ground linecast clamps them.
            isColliding = false;
            for (int i = 0; i < allPoints.Length; i++)
            {
                var distance = allPointsLocalOriginal[i] - allPoints[i].transform.localPosition;
                if (distance.sqrMagnitude > Mathf.Epsilon)
                {
                    var newPosition = allPoints[i].transform.localPosition + distance * fluidityScaler * NetTime.deltaTime;
                    allPointsLocalCurrent[i] = newPosition;
                    allPoints[i].transform.position = curveTransform.position + allPointsLocalCurrent[i];
                }

                OffsetBezierTangents(allPoints[i]);
            }
        }
    }

    /// <summary>
    /// Stores the requested tangent offset, pushed outward by the accumulated scale along its
    /// direction; it is applied by the next OffsetBezierTangents call. For example, (2,0) with
    /// currentScaleX 1 becomes (3,0). A zero offset stays zero.
    /// </summary>
    public void SetTangentOffset(Vector3 aOffset)
    {
        newTangentOffset = aOffset;

        if (aOffset != Vector3.zero)
        {
            var offsetDir = Vector3.Normalize(aOffset);
            newTangentOffset.x += offsetDir.x * currentScaleX;
            newTangentOffset.y += offsetDir.y * currentScaleY;
        }

    }

    /// <summary>
    /// Compares against a single currentTangentOffset shared by all points, and calls
    /// OffsetTangents only when the requested offset differs from the last applied one.
    /// </summary>
    private void OffsetBezierTangents(BezierPoint aPoint)
    {
        //Only update if we are comming from different offset
        if (newTangentOffset != currentTangentOffset)
        {
            currentTangentOffset = newTangentOffset;
            aPoint.OffsetTangents(currentTangentOffset);
        }
    }

    /// <summary>
    /// Eases colliderOffset toward the scale-extended target by fluidityScaler*deltaTime per call,
    /// so it needs repeated calls to converge; a zero offset snaps back at once. The collider moves
    /// by half the offset and grows by 1.75 times that half: an offset of (2,0) gives collider
    /// offset (1,0) and 1.75 more width.
    /// </summary>
    public void OffsetCollider(Vector3 aOffset)
    {
        if (aOffset != Vector3.zero)
        {
            var offsetDir = Vector3.Normalize(aOffset);
            aOffset.x += offsetDir.x * currentScaleX;
            aOffset.y += offsetDir.y * currentScaleY;
            var newOffset = (aOffset - colliderOffset) * fluidityScaler * NetTime.deltaTime;
            colliderOffset += newOffset;
        }
        else
        {
            colliderOffset = aOffset;
        }

        collider.offset = colliderOffset / 2;

        var tempToIncrease = (Vector2)colliderOffset / 2;
        tempToIncrease.x = Mathf.Abs(tempToIncrease.x) * 1.75f;
        tempToIncrease.y = Mathf.Abs(tempToIncrease.y) * 1.75f;
        collider.size = currentColliderSize + tempToIncrease;
    }

    /// <summary>
    /// Adds aX/aY to the collider size (times 1.75), to the accumulated scale, and to each rest
    /// position along its direction from the curve origin, so repeated calls add up. Points are
    /// re-placed here only while inActiveVicinity.
    /// </summary>
    public void ScaleCurve(float aX, float aY)
    {
        for (int i = 0; i < allPoints.Length; i++)
        {
            allPoints[i].transform.position = curveTransform.position + allPointsLocalCurrent[i];
        }

        var tempColSize = (Vector3)currentColliderSize;
        tempColSize.x += aX * 1.75f;
        tempColSize.y += aY * 1.75f;
        currentColliderSize = tempColSize;

        currentScaleX += aX;
        currentScaleY += aY;

        for (int i = 0; i < allPoints.Length; i++)
        {
            // For a rest position at the origin, Normalize returns zero, so that point does not
            // move outward.
            var scaleDir = Vector3.Normalize(allPointsLocalOriginal[i]);
            allPointsLocalOriginal[i].x += scaleDir.x * aX;
            allPointsLocalOriginal[i].y += scaleDir.y * aY;

            allPoints[i].ScalePoints(aX, aY);

            if (inActiveVicinity)
            {
                if (isColliding)
                {
                    if (Physics2D.LinecastNonAlloc(curveTransform.position, curveTransform.position + allPointsLocalCurrent[i], groundLinecasts, collisionLayers) > 0)
                    {
                        allPoints[i].transform.position = groundLinecasts[0].point;
                    }
                    else
                    {
                        allPoints[i].transform.position = curveTransform.position + allPointsLocalCurrent[i];
                    }

                    //Needed to update the length calc internally
                    OffsetBezierTangents(allPoints[i]);

                    //Check longest length the curve can get

                    var tempEndPoint = allPoints[i];
                    // Moves each tangent handle to the first ground hit on the line from the
                    // point's parent to that tangent, so handles do not reach past the ground.
                    if (Physics2D.LinecastNonAlloc(tempEndPoint.MainPoint.parent.position, tempEndPoint.UpTangentVector, groundLinecasts, collisionLayers) > 0)
                        tempEndPoint.UpTangent.position = groundLinecasts[0].point;
                    if (Physics2D.LinecastNonAlloc(tempEndPoint.MainPoint.parent.position, tempEndPoint.DownTangentVector, groundLinecasts, collisionLayers) > 0)
                        tempEndPoint.DownTangent.position = groundLinecasts[0].point;
                }
                else
                {
                    OffsetBezierTangents(allPoints[i]);
                    allPoints[i].transform.position = curveTransform.position + allPointsLocalCurrent[i];
                }
            }
        }
    }

    /// <summary>
    /// Clears the scale, tangent offset and collider changes, but not the rest positions that
    /// ScaleCurve moved. Returns early if Initialize has not run yet.
    /// </summary>
    public void ResetScale()
    {
        if (allPointsLocalCurrent == null)
            return;

        currentScaleX = 0;
        currentScaleY = 0;

        // The zero offset takes effect on the next morph pass through OffsetBezierTangents.
        newTangentOffset = Vector3.zero;

        colliderOffset = Vector3.zero;
        currentColliderSize = initialColliderSize;
        collider.size = currentColliderSize;
        collider.offset = Vector2.zero;
    }
}
