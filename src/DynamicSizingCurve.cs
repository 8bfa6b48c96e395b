using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class DynamicSizingCurve : BezierCurve
{
  /// <summary>
  /// Raised with the new state only when the vicinity result changes.
  /// </summary>
  public delegate void VicinityUpdate(bool aWithinRange);

  [SerializeField, FormerlySerializedAs("visibleCheckRate")]
  public float vicinityCheckRate;
  [SerializeField]
  public float vicinityRadius;
  [SerializeField, Tooltip("Layers that when within the vicinity of this object will activate said object")]
  private LayerMask targetLayers;

  [ReadOnly]
  public bool inActiveVicinity;

  private List<BezierPoint>     pointsToAdd;
  private BoxCollider2D         col;
  private float                 currentVicinityCheckTime;

  public event VicinityUpdate onVicinityChange;

  /// <summary>
  /// Must run before AddPoint, ConfirmPoints or AdjustCollider, which use the list and collider set
  /// here.
  /// </summary>
  public void InitializeCurve()
  {
    pointsToAdd = new List<BezierPoint>();
    col         = GetComponent<BoxCollider2D>();
  }

    private void Update()
    {
        // Overlap checks run once per vicinityCheckRate seconds rather than every frame.
        currentVicinityCheckTime -= NetTime.deltaTime;
        if (currentVicinityCheckTime <= 0)
        {
            bool withinVicinity = NetPhysics.OverlapCircleAny(transform.position, vicinityRadius, targetLayers);
            // With no subscribers the state is still tracked, so a later subscriber gets no event
            // for the current state.
            if (onVicinityChange != null)
            {
                if (withinVicinity != inActiveVicinity)
                {
                    onVicinityChange(withinVicinity);
                }
            }

            inActiveVicinity = withinVicinity;
            currentVicinityCheckTime = vicinityCheckRate;
        }
    }

  /// <summary>
  /// Adds a bezier point to the curve as a gameobject and BezierPoint component attached to the DynamicSizingCurve gameobject.
  /// </summary>
  public BezierPoint AddPoint()
  {
    GameObject newPiont = new GameObject();
    newPiont.transform.parent = this.transform;
    newPiont.transform.localPosition = Vector3.zero;
    BezierPoint point = newPiont.AddComponent<BezierPoint>();
    point.AddTangents();
    // New points stay pending and are not part of the curve until ConfirmPoints appends them.
    pointsToAdd.Add(point);
    return point;
  }

  /// <summary>
  /// Adds points to the curve.
  /// </summary>
  public void ConfirmPoints()
  {
    BezierPoint[] newPoints = null;

    if (allPoints == null)
    {
      newPoints = new BezierPoint[pointsToAdd.Count];
    }
    else
    {
      newPoints = new BezierPoint[allPoints.Length + pointsToAdd.Count];

      for (int i = 0; i < allPoints.Length; ++i)
      {
        newPoints[i] = allPoints[i];
      }
    }

    // Pending points go after the existing ones in the order they were added.
    int startIndex = allPoints == null ? 0 : allPoints.Length;
    for (int i = 0; i < pointsToAdd.Count; ++i)
    {
      newPoints[startIndex + i] = pointsToAdd[i];
    }

    pointsToAdd.Clear();
    allPoints = newPoints;
  }

  public BezierPoint GetPoint(int aIndex)
  {
    return allPoints[aIndex];
  }

  public BezierPoint GetPointToAdd(int aIndex)
  {
    return pointsToAdd[aIndex];
  }

  public void RemovePointToAdd(BezierPoint aPoint)
  {
    pointsToAdd.Remove(aPoint);
    Destroy(aPoint.gameObject);
  }

  public int GetNumberOfPoints()
  {
    return allPoints.Length;
  }

  public int GetNumberOfPointsToAdd()
  {
    return pointsToAdd.Count;
  }

  /// <summary>
  /// Used to resize the collider. It cycles through the points to find the minimum and maximum values of x and y, whose difference
  /// gives the span, which is then offset by the given margin.
  /// </summary>
  public void AdjustCollider(float aDefaultLength)
  {
    // Despite the names, maxX and maxY collect the smallest coordinates and minX and minY the
    // largest.
    float maxX = float.MaxValue;
    float minX = float.MinValue;
    float maxY = float.MaxValue;
    float minY = float.MinValue;

    for (int i = 0; i < allPoints.Length; ++i)
    {
      if (allPoints[i].transform.localPosition.x < maxX)
      {
        maxX = allPoints[i].transform.localPosition.x;
      }
      if (allPoints[i].transform.localPosition.x > minX)
      {
        minX = allPoints[i].transform.localPosition.x;
      }

      if (allPoints[i].transform.localPosition.y < maxY)
      {
        maxY = allPoints[i].transform.localPosition.y;
      }
      if (allPoints[i].transform.localPosition.y > minY)
      {
        minY = allPoints[i].transform.localPosition.y;
      }
    }
    
    Vector2 newSize = col.size;
    // Size is the span of the points plus aDefaultLength, e.g. x from -2 to 3 with margin 1 gives
    // 6.
    newSize.x       = minX - maxX;
    newSize.y       = minY - maxY;

    newSize.x += aDefaultLength;
    newSize.y += aDefaultLength;

    col.size        = newSize;

    Vector2 newOfsets = col.offset;
    // Offset centres the box on the span, e.g. -2 to 3 gives 0.5.
    newOfsets.x     =  (minX + maxX) / 2;
    newOfsets.y     = (minY + maxY) / 2;
    col.offset      = newOfsets;
  }

  public void ResetCurve()
  {
    pointsToAdd.Clear();

    int iterations = allPoints.Length;
    for (int i = 0; i < iterations; ++i)
    {
      // Destroys the point GameObjects along with their BezierPoint components.
      Destroy(allPoints[i].gameObject);
    }

    allPoints = null;
  }
}
