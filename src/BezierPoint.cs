using UnityEngine;

/// <summary>
/// Contains all the required references to hold one Bezier point.
/// </summary>
[System.Serializable]
public class BezierPoint : MonoBehaviour
{
  [HideInInspector]
  public float fluidityScaler; // A multiplier for smoothing the tangent movement in proportion to time

  [SerializeField]
  private GameObject upTangent;
  [SerializeField]
  private GameObject downTangent;

  private Vector3 upTangentLocal;
  private Vector3 downTangentLocal;
  private Vector3 permanentUpTangentLocal;
  private Vector3 permanentDownTangentLocal;
  private Vector3 initialUpTangentLocal;
  private Vector3 initialDownTangentLocal;

  private Transform mainPointTransform;
  private Transform upTangentTransform;
  private Transform downTangentTransform;

  public Transform MainPoint
  {
    get { return mainPointTransform; }
  }

  public Transform UpTangent
  {
    get { return upTangentTransform; }
  }

  public Vector3 UpTangentVector
  {
    // Tangent end relative to the parent's position rather than to this point.
    get { return mainPointTransform.position + upTangentLocal - mainPointTransform.parent.position; }
  }

  public Transform DownTangent
  {
    get { return downTangentTransform; }
  }

  public Vector3 DownTangentVector
  {
    get { return mainPointTransform.position + downTangentLocal - mainPointTransform.parent.position; }
  }

  private void Start()
  {
    mainPointTransform = transform;
    AddTangents();

    // Tangent offsets are captured in world space at Start, after AddTangents has made any
    // missing tangent as a zero-length handle.
    permanentUpTangentLocal = upTangent.transform.position - mainPointTransform.position;
    permanentDownTangentLocal = downTangent.transform.position - mainPointTransform.position;

    upTangentLocal = permanentUpTangentLocal;
    downTangentLocal = permanentDownTangentLocal;

    initialUpTangentLocal = permanentUpTangentLocal;
    initialDownTangentLocal = permanentDownTangentLocal;
  }

  /// <summary>
  /// Add the given offset to the point's up and down tangents relative to the initial positions.
  /// </summary>
  public void OffsetTangents(Vector3 aOffset)
  {
    // Eases the tangent toward base plus offset by fluidityScaler * deltaTime of the remaining gap
    // each call, e.g. scaler 5 at 0.02 s closes 10% per call.
    Vector3 upTan = permanentUpTangentLocal + aOffset - upTangentTransform.localPosition;
    Vector3 upTanOffset = upTan * fluidityScaler * NetTime.deltaTime;
    Vector3 upTanPos = upTangentTransform.localPosition + upTanOffset;
    // The stored local offset is later applied in world space, which matches only while the
    // tangent's parent is unscaled and unrotated.
    upTangentLocal = upTanPos;
    upTangentTransform.position = mainPointTransform.position + upTangentLocal;

    Vector3 downTan = permanentDownTangentLocal + aOffset - downTangentTransform.localPosition;
    Vector3 downTanOffset = downTan * fluidityScaler * NetTime.deltaTime;
    Vector3 downTanPos = downTangentTransform.localPosition + downTanOffset;
    downTangentLocal = downTanPos;
    downTangentTransform.position = mainPointTransform.position + downTangentLocal;
  }

  /// <summary>
  /// Returns the tangents to their initial local  positions.
  /// </summary>
  public void ResetTangents()
  {
    // Also restores the permanent base, undoing every ScalePoints call.
    upTangentTransform.localPosition = initialUpTangentLocal;
    upTangentLocal = initialUpTangentLocal;
    permanentUpTangentLocal = initialUpTangentLocal;

    downTangentTransform.localPosition = initialDownTangentLocal;
    downTangentLocal = initialDownTangentLocal;
    permanentDownTangentLocal = initialDownTangentLocal;
  }

  /// <summary>
  /// Checks that the tangents references are not set to null and if so instantiate them.
  /// </summary>
  public void AddTangents()
  {
    if (upTangent == null)
    {
      // Creates a missing tangent on top of the main point, giving a zero-length handle.
      upTangent = new GameObject();
      upTangentTransform = upTangent.transform;
      upTangentTransform.parent = this.transform;
      upTangentTransform.localPosition = Vector3.zero;
    }
    else
    {
      upTangentTransform = upTangent.transform;
    }

    if (downTangent == null)
    {
      downTangent = new GameObject();
      downTangentTransform = downTangent.transform;
      downTangentTransform.parent = this.transform;
      downTangentTransform.localPosition = Vector3.zero;
    }
    else
    {
      downTangentTransform = downTangent.transform;
    }

    // Lets points built by AddPoint be used before their own Start has run.
    if (mainPointTransform == null)
    {
      mainPointTransform = this.transform;
    }
  }

  /// <summary>
  /// Moves the up and down tangent position on the vectors according to the scaling parameters
  /// </summary>
  /// <param name="aX">The value by which positions will be moved on the x axis.</param>
   /// <param name="aY">The value by which positions will be moved on the y axis.</param>

  public void ScalePoints (float aX, float aY)
  {
    // Lengthens the base tangents along their own direction, x and y separately; a zero-length
    // tangent normalises to zero and stays put.
    permanentUpTangentLocal.x += Vector3.Normalize(permanentUpTangentLocal).x * aX;
    permanentUpTangentLocal.y += Vector3.Normalize(permanentUpTangentLocal).y * aY;
    permanentDownTangentLocal.x += Vector3.Normalize(permanentDownTangentLocal).x * aX;
    permanentDownTangentLocal.y += Vector3.Normalize(permanentDownTangentLocal).y * aY;
  }

  /// <summary>
  /// Draws the up and down tangents of the point as wire spheres.
  /// </summary>
  private void OnDrawGizmos()
  {
    Gizmos.color = Color.red;
    Gizmos.DrawWireSphere(transform.position, 0.5f);

    if (upTangent != null)
    {
      Gizmos.DrawWireSphere(upTangent.transform.position, 0.5f);
      Gizmos.color = Color.green;
      Gizmos.DrawLine(transform.position, upTangent.transform.position);
    }

    Gizmos.color = Color.red;
    if (downTangent != null)
    {
      Gizmos.DrawWireSphere(downTangent.transform.position, 0.5f);
      Gizmos.color = Color.green;
      Gizmos.DrawLine(transform.position, downTangent.transform.position);
    }
  }
}
