using UnityEngine;

/// <summary>
/// Handles a set of bezier points which make a bezier spline.
/// </summary>
[System.Serializable]
public class BezierCurve : MonoBehaviour
{
  [SerializeField]
  [HideInInspector]
  protected BezierPoint[] allPoints;

  /// <summary>
  /// Calculates the position of a point on the curve at a given interpolation value.
  /// </summary>
  public Vector3 CalculatePositionOnCurve(float aInterpolation)
  {
    // Maps 0..1 across all segments, e.g. 5 points and 0.6 gives segment 2 at local 0.4. An input
    // of exactly 1 maps to the end of the last segment.
    int pointIndex = Mathf.Min(Mathf.FloorToInt((allPoints.Length - 1) * aInterpolation), allPoints.Length - 2);
    float curveInterpolation = aInterpolation * (allPoints.Length - 1) - pointIndex;
    // Lerp(0, 1, t) clamps t to 0..1 and otherwise leaves it unchanged.
    return CalculatePositionOnSegment(Mathf.Lerp(0, 1, curveInterpolation), allPoints[pointIndex], allPoints[pointIndex + 1]);
  }

  /// <summary>
  /// Calculates the position of a point on the straight line connecting the curve's points at a given interpolation value.
  /// </summary>
  public Vector3 CalculatePositionAlongLine(float aInterpolation, out int aIndex)
  {
    // Same segment mapping as CalculatePositionOnCurve, and aIndex reports the segment used; at 1
    // it reports the last segment.
    aIndex = Mathf.Min(Mathf.FloorToInt((allPoints.Length - 1) * aInterpolation), allPoints.Length - 2);
    float curveInterpolation = aInterpolation * (allPoints.Length - 1) - aIndex;
    return Vector3.Lerp(allPoints[aIndex].MainPoint.position, allPoints[aIndex + 1].MainPoint.position, curveInterpolation);
  }

  /// <summary>
  /// Calculates the position of a point on a segment of the curve given the points dictating the bounds of the curve and the interpolation value of the segment. 
  /// </summary>
  private Vector3 CalculatePositionOnSegment(float aInterpolation, BezierPoint aPointA, BezierPoint aPointB)
  {
    // De Casteljau evaluation of the cubic formed by A, A's up tangent, B's down tangent and B.
    Vector3 originUpper = Vector3.Lerp(aPointA.MainPoint.position, aPointA.UpTangent.position, aInterpolation);
    Vector3 endUpper = Vector3.Lerp(aPointB.DownTangent.position, aPointB.MainPoint.position, aInterpolation);
    Vector3 connect = Vector3.Lerp(aPointA.UpTangent.position, aPointB.DownTangent.position, aInterpolation);
    Vector3 a = Vector3.Lerp(originUpper, connect, aInterpolation);
    Vector3 b = Vector3.Lerp(connect, endUpper, aInterpolation);
    return Vector3.Lerp(a, b, aInterpolation);
  }

  /// <summary>
  /// Draws the bezier curve as spheres if curve is not null and there are points.
  /// </summary>
  private void OnDrawGizmos()
  {
    if (Application.isPlaying)
    {
      Gizmos.color = Color.white;

      if (allPoints != null && allPoints.Length > 0)
      {
        // Stops drawing at the first missing point instead of skipping it.
        for (int i = 0; i < allPoints.Length - 1; i++)
        {
          if (allPoints[i] == null || allPoints[i + 1] == null)
          {
            break;
          }
          for (int j = 0; j < 20; j++)
          {
            // Twenty samples per segment, so t runs 0 to 0.95 and segment ends come from the next
            // segment's start.
            float time = (float)j / 20;
            Vector3 position = CalculatePositionOnSegment(time, allPoints[i], allPoints[i + 1]);

            Gizmos.DrawSphere(position, 0.1f);
          }
        }
      }
    }
  }

  public override string ToString()
  {
    var str = new System.Text.StringBuilder("BezierCurve(");
    for (int i = 0; i < allPoints.Length; ++i)
    {
      if (i > 0)
        str.Append(", ");
      str.Append(allPoints[i].transform.position.ToString("G5"));
    }
    str.Append(")");
    return str.ToString();
  }
}
