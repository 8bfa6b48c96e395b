/*
 * Evaluates quadratic and cubic Bezier curves at a parameter, with 2D and 3D overloads that use
 * identical formulas. The methods are stateless, and aTime is not clamped.
 */
using UnityEngine;

/// <summary>
/// Contains static methods to calculate positions on bezier splines.
/// </summary>
public static class Bezier
{
  public static Vector2 QuadraticCurve(Vector2 aStart, Vector2 aControlPoint, Vector2 aEnd, float aTime)
  {
    // The weights (1-t)^2, 2t(1-t) and t^2 always sum to 1, e.g. t = 0.5 gives 0.25 start + 0.5
    // control + 0.25 end.
    return ((1 - aTime) * (1 - aTime) * aStart) + (2 * aTime * (1 - aTime) * aControlPoint) + ((aTime * aTime) * aEnd);
  }

  public static Vector3 QuadraticCurve(Vector3 aStart, Vector3 aControlPoint, Vector3 aEnd, float aTime)
  {
    return ((1 - aTime) * (1 - aTime) * aStart) + (2 * aTime * (1 - aTime) * aControlPoint) + ((aTime * aTime) * aEnd);
  }

  public static Vector2 CubicCurve(Vector2 aStart, Vector2 aStartPoint, Vector2 aEndPoint, Vector2 aEnd, float aTime)
  {
    // Nested (Horner) form of the cubic: t = 0 yields aStart, and at t = 1 the coefficients cancel
    // to leave aEnd.
    return (((-aStart + 3 * (aStartPoint - aEndPoint) + aEnd) * aTime + (3 * (aStart + aEndPoint) - 6 * aStartPoint)) * aTime + 3 * (aStartPoint - aStart)) * aTime + aStart;
  }

  public static Vector3 CubicCurve(Vector3 aStart, Vector3 aStartPoint, Vector3 aEndPoint, Vector3 aEnd, float aTime)
  {
    return (((-aStart + 3 * (aStartPoint - aEndPoint) + aEnd) * aTime + (3 * (aStart + aEndPoint) - 6 * aStartPoint)) * aTime + 3 * (aStartPoint - aStart)) * aTime + aStart;
  }
}
