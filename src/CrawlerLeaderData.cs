/*
 * Builds a closed Bezier path that follows the surface the leader sits on, then moves a group of
 * bugs around it. InitializeLeader finds the surface normal with four short raycasts. GrowCurve
 * then walks the surface tile by tile in both directions, adding a point at each corner and a
 * matching up vector in rotations. SpawnBug adds bugs over time at evenly spaced start times.
 * Update advances each bug's curve time, takes its up vector from the segment index the curve
 * reports, and picks a walk animation from its x movement.
 */
using System.Collections.Generic;
using UnityEngine;

public class CrawlerLeaderData : LeaderSharedData
{
	/// <summary>
	/// World length of one tile. Together with extraLength it gives the 0.9 reach of every raycast
	/// here, and it is the step size along axis-aligned surfaces.
	/// </summary>
	private float lengthOfTile = 0.8f;
	/// <summary>
	/// Diagonal of a tile, sqrt(0.8² + 0.8²) ≈ 1.131. It is the step length when the surface normal
	/// is diagonal.
	/// </summary>
	private float lengthOfHypotenuse;
	private float extraLength = 0.1f;
	private float offset = 0.31f;
	private DynamicSizingCurve curve;

	[SerializeField]
	private int radius;

	[SerializeField]
	private int bugsPerTile;

	[SerializeField]
	private float spawnDelay = 2.0f;

	[SerializeField]
	private float speedScaler;

	protected bool isFrenzied;
	private float currentSpawnDelay;

	protected float currentFrenzySpeed = 1.0f;
	/// <summary>
	/// Start time on the curve for each bug slot. InitializeLeader fills it and SpawnBug reads it
	/// by the bug's position in the list.
	/// </summary>
	private float[] runnerTimes;

	private Vector3 localUp;
	/// <summary>
	/// Up vector per curve segment, indexed by the out value of CalculatePositionAlongLine.
	/// GrowCurve builds it in the same order it adds curve points.
	/// </summary>
	private Vector3[] rotations;

	/// <summary>
	/// Animator WalkDirection values. Which of 1 and 2 means left depends on whether the surface is
	/// above the leader.
	/// </summary>
	private int walkLeftAnimation;
	private int walkRightAnimation;

	private int bugRotationIndex;

	public override void InitializeLeader(AIManager aManager, InitLevel aInitLevel, int overridingBugCount = -1)
	{
		// The curve component and the diagonal length are fetched only once, so later calls after
		// RePool reuse them.
		if (!initialized)
		{
			curve = GetComponent<DynamicSizingCurve>();
			curve.InitializeCurve();
			lengthOfHypotenuse = Mathf.Sqrt(lengthOfTile * lengthOfTile + lengthOfTile * lengthOfTile);
		}

		base.InitializeLeader(aManager, aInitLevel, overridingBugCount);

		// GrowCurve rotates localUp as it follows the surface, so the starting normal is saved and
		// restored afterwards for SpawnBug and the animation choice.
		localUp = FindLocalUp(transform.position);
		Vector3 surfaceUp = localUp;
		GrowCurve();
		localUp = surfaceUp;

		if (localUp.y < 0)
		{
			walkLeftAnimation = 1;
			walkRightAnimation = 2;
		}
		else
		{
			walkLeftAnimation = 2;
			walkRightAnimation = 1;
		}

		// An override above 0 wins, then a positive defaultBugCount, else radius tiles on each of
		// two sides times bugsPerTile. For example, radius 3 and bugsPerTile 2 give 12.
		currentBugCount = overridingBugCount > 0 ? overridingBugCount : (defaultBugCount <= 0 ? radius * 2 * bugsPerTile : defaultBugCount);
		runnerTimes = new float[currentBugCount];
		for (int i = 0; i < currentBugCount; i++)
		{
			// Slots are 0.31 apart and wrapped once into [0,1): 0, 0.31, 0.62, 0.93, then 1.24
			// becomes 0.24, and so on.
			runnerTimes[i] = i == 0 ? 0.0f : runnerTimes[i - 1] + offset;

			if (runnerTimes[i] >= 1.0f)
				runnerTimes[i] -= 1.0f;
		}

		// Hides or shows all bugs when the curve leaves or enters the active vicinity. RePool
		// removes this handler so a re-initialisation does not add it twice.
		curve.onVicinityChange += UpdateVisibility;
	}

	protected virtual void Update()
	{
		if (!initialized)
			return;

		// Bugs only move while the curve is in the active vicinity. Outside it they keep their
		// time and stay hidden by UpdateVisibility.
		if (curve.inActiveVicinity)
		{
			foreach (Bug bug in bugs)
			{
				// Time is a fraction of the whole loop. One subtraction keeps it in [0,1) as long
				// as a single frame's step stays below 1.
				bug.CurveData.Time += NetTime.deltaTime * speedScaler * currentFrenzySpeed;
				if (bug.CurveData.Time >= 1.0f)
					bug.CurveData.Time -= 1.0f;

				Vector3 oldPosition = bug.Transform.position;
				bug.PositionOnCurve(curve.CalculatePositionAlongLine(bug.CurveData.Time, out bugRotationIndex));
				bug.Transform.up = rotations[bugRotationIndex];

				// With the bug's up equal to world up, moving toward +x plays walkLeftAnimation;
				// with any other up it plays walkRightAnimation.
				int dir = 0;
				if (bug.Transform.up == Vector3.up)
				{
					Vector3 bugPos = bug.Transform.position;
					dir = bugPos.x >= oldPosition.x ? walkLeftAnimation : walkRightAnimation;
				}
				else
				{
					dir = bug.Transform.position.x >= oldPosition.x ? walkRightAnimation : walkLeftAnimation;
				}
				// The Animator parameter is only written when the direction actually changes.
				if (dir != bug.CurveData.Direction)
				{
					bug.CurveData.Direction = dir;
					bug.Animator.SetInteger("WalkDirection", dir);
				} 
			}
		}
	}

	/// <summary>
	/// Adds frame time to the delay only while bugs are below currentBugCount, and adds one bug
	/// each time the delay reaches spawnDelay. For example, spawnDelay 2 adds a bug every two
	/// seconds until the group is full.
	/// </summary>
	public void SpawnBug()
	{
		if (bugs.Count < currentBugCount)
		{
			currentSpawnDelay += NetTime.deltaTime;
		}
		if (currentSpawnDelay >= spawnDelay)
		{
			currentSpawnDelay = 0;
			Bug bug = AddBug(enemyType, enemyRank);
			bug.Transform.up = localUp;
			// A bug spawned outside the active vicinity is hidden at once, matching the others. A
			// visible one joins an ongoing frenzy.
			if (!curve.inActiveVicinity)
			{
				bug.gameObject.SetActive(false);
			}
			else if (isFrenzied)
			{
				EnableAttack(bug);
			}
			// The new bug is last in bugs, so Count - 1 is its slot in runnerTimes.
			bug.CurveData.Time = runnerTimes[bugs.Count - 1];
			var ps = bug.GetComponentInChildren<ParticleSystem>();
			ParticlesController.Play(ps);
		}
	}

	/// <summary>
	/// Casts 0.9 units along each axis and adds the opposite of every hit, giving a normal pointing
	/// away from nearby solid tiles. For example, a floor below plus a wall to the right gives
	/// (-1,1), normalised to about (-0.707,0.707).
	/// </summary>
	private Vector3 FindLocalUp(Vector3 aPosition)
	{
		Vector3 newUp = Vector3.zero;

		if (Physics2D.Raycast(aPosition, Vector3.down, (lengthOfTile + extraLength), (int)checkAgainst).collider != null)
			newUp += Vector3.up;

		if (Physics2D.Raycast(aPosition, Vector3.up, (lengthOfTile + extraLength), (int)checkAgainst).collider != null)
			newUp += Vector3.down;

		if (Physics2D.Raycast(aPosition, Vector3.right, (lengthOfTile + extraLength), (int)checkAgainst).collider != null)
			newUp += Vector3.left;

		if (Physics2D.Raycast(aPosition, Vector3.left, (lengthOfTile + extraLength), (int)checkAgainst).collider != null)
			newUp += Vector3.right;

		return Vector3.Normalize(newUp);
	}

	/// <summary>
	/// Walks the surface in one tangent direction for up to radius tiles, retraces those points
	/// back, does the same in the other direction and closes the loop, so bugs patrol out and back
	/// on both sides. The moving point is always the last one added, and GetPointToAdd(count - 2)
	/// is the corner placed before it. Each committed corner appends an up vector to tempRotations
	/// and counts in steps for the retrace.
	/// </summary>
	private void GrowCurve()
	{
		List<Vector3> tempRotations = new List<Vector3>();

		// left, right and down are localUp rotated by +90, -90 and 180 degrees. For up (0,1) they
		// are (-1,0), (1,0) and (0,-1), and they are recomputed every time localUp changes.
		Vector3 startUp = localUp;
		Vector3 left = Vector3.zero;
		left.x = -localUp.y;
		left.y = localUp.x;
		Vector3 right = Vector3.zero;
		right.x = localUp.y;
		right.y = -localUp.x;
		Vector3 down = Vector3.zero;
		down.x = -localUp.x;
		down.y = -localUp.y;
		int steps = 0;

		BezierPoint startPoint = curve.AddPoint();
		tempRotations.Add(localUp);

		BezierPoint newPoint = curve.AddPoint();

		// Steps are 0.8 when one component of the normal is within 0.1 of zero, and about 1.131
		// when both components exceed 0.1 in size.
		float length = lengthOfTile;

		if (localUp.x > 0.1f || localUp.x < -0.1f)
		{
			if (localUp.y > 0.1f || localUp.y < -0.1f)
			{
				length = lengthOfHypotenuse;
			}
		}

		// Right Side First
		for (int i = 0; i < radius; i++)
		{
			// A hit ahead is a wall, an inside corner where the path turns to climb it.
			RaycastHit2D col = Physics2D.Raycast(newPoint.transform.position, left, (lengthOfTile + extraLength), (int)checkAgainst);
			if (col.collider != null)
			{
				//THIS IS THE INWARD TANGENT CALCULATION
				if (newPoint.transform.position != startPoint.transform.position)
				{
					// A corner is committed only once the moving point has left the start. At the
					// start, only the normal is replaced below.
					BezierPoint fromPoint = curve.GetPointToAdd(curve.GetNumberOfPointsToAdd() - 2);

					BezierPoint toPoint = newPoint;

					// A fresh point at the same spot becomes the moving point, which leaves
					// toPoint fixed as the corner.
					BezierPoint interPoint = curve.AddPoint();
					interPoint.transform.position = newPoint.transform.position;
					newPoint = interPoint;

					steps++;

					float dist = Vector3.Distance(fromPoint.transform.position, toPoint.transform.position);

					// Handles are pulled a quarter of the segment toward each other. For example,
					// a segment 1.6 long gets handles of 0.4.
					Vector3 dir = Vector3.Normalize(fromPoint.transform.position - toPoint.transform.position);
					fromPoint.UpTangent.position += -dir * (dist / 4.0f);
					toPoint.DownTangent.position += dir * (dist / 4.0f);
				}

				localUp = col.normal;
				left.x = -localUp.y;
				left.y = localUp.x;
				right.x = localUp.y;
				right.y = -localUp.x;
				down.x = -localUp.x;
				down.y = -localUp.y;

				if (newPoint.transform.position != startPoint.transform.position)
				{
					tempRotations.Add(localUp);
				}
				else
				{
					// Still at the start, so the first rotation and startUp take the wall's normal
					// instead of adding a segment.
					tempRotations.RemoveAt(0);
					tempRotations.Insert(0, localUp);
					startUp = localUp;
				}

				if (localUp.x > 0.1f || localUp.x < -0.1f)
				{
					if (localUp.y > 0.1f || localUp.y < -0.1f)
					{
						length = lengthOfHypotenuse;
					}
					else
					{
						length = lengthOfTile;
					}
				}
				else
				{
					length = lengthOfTile;
				}
			}
			else
			{
				// No wall, so the point advances one step and the ground is probed 0.05 past the
				// new spot.
				newPoint.transform.position += left * length;

				//ray cast down
				RaycastHit2D downNextTile = Physics2D.Raycast(newPoint.transform.position + left * (extraLength / 2f), down, (lengthOfTile + extraLength), (int)checkAgainst);

				// No ground means an outside edge. The path wraps around it, and the old walking
				// direction becomes the new up.
				if (downNextTile.collider == null)
				{
					BezierPoint fromPoint = curve.GetPointToAdd(curve.GetNumberOfPointsToAdd() - 2);

					BezierPoint toPoint = newPoint;

					BezierPoint interPoint = curve.AddPoint();
					interPoint.transform.position = newPoint.transform.position;
					newPoint = interPoint;

					steps++;

					float dist = Vector3.Distance(fromPoint.transform.position, toPoint.transform.position);

					Vector3 dir = Vector3.Normalize(fromPoint.transform.position - toPoint.transform.position);
					fromPoint.UpTangent.position += -dir * (dist / 4.0f);
					toPoint.DownTangent.position += dir * (dist / 4.0f);

					localUp = left;
					left.x = -localUp.y;
					left.y = localUp.x;
					right.x = localUp.y;
					right.y = -localUp.x;
					down.x = -localUp.x;
					down.y = -localUp.y;

					tempRotations.Add(localUp);
				}
				else
				{
					// The surface counts as unchanged if either component of the ground normal is
					// within 0.1 of localUp. In that case the point just keeps sliding and no
					// corner is added.
					if ((downNextTile.normal.x <= localUp.x + 0.1f &&
						downNextTile.normal.x >= localUp.x - 0.1f) ||
						(downNextTile.normal.y <= localUp.y + 0.1f &&
						downNextTile.normal.y >= localUp.y - 0.1f))
					{
						continue;
					}

					// Otherwise the slope has changed, so a corner is committed and the ground
					// normal becomes the new up.
					BezierPoint fromPoint = curve.GetPointToAdd(curve.GetNumberOfPointsToAdd() - 2);

					BezierPoint toPoint = newPoint;

					BezierPoint interPoint = curve.AddPoint();
					interPoint.transform.position = newPoint.transform.position;
					newPoint = interPoint;

					steps++;

					float dist = Vector3.Distance(fromPoint.transform.position, toPoint.transform.position);

					Vector3 dir = Vector3.Normalize(fromPoint.transform.position - toPoint.transform.position);
					fromPoint.UpTangent.position += -dir * (dist / 4.0f);
					toPoint.DownTangent.position += dir * (dist / 4.0f);

					localUp = downNextTile.normal;
					left.x = -localUp.y;
					left.y = localUp.x;
					right.x = localUp.y;
					right.y = -localUp.x;
					down.x = -localUp.x;
					down.y = -localUp.y;

					tempRotations.Add(localUp);

					if (localUp.x > 0.1f || localUp.x < -0.1f)
					{
						if (localUp.y > 0.1f || localUp.y < -0.1f)
						{
							length = lengthOfHypotenuse;
						}
						else
						{
							length = lengthOfTile;
						}
					}

					else
					{
						length = lengthOfTile;
					}
				}
			}
		}

		// Turn-back: the last segment gets its handles, and the end point's UpTangent is placed on
		// its DownTangent so the curve reverses along the same tangent.
		BezierPoint turnBackPoint = curve.GetPointToAdd(curve.GetNumberOfPointsToAdd() - 2);

		BezierPoint lastPoint = newPoint;

		float turnBackdist = Vector3.Distance(turnBackPoint.transform.position, lastPoint.transform.position);

		Vector3 turnBackdir = Vector3.Normalize(turnBackPoint.transform.position - lastPoint.transform.position);
		turnBackPoint.UpTangent.position += -turnBackdir * (turnBackdist / 4.0f);
		lastPoint.DownTangent.position += turnBackdir * (turnBackdist / 4.0f);

		lastPoint.UpTangent.position = lastPoint.DownTangent.position;

		localUp = startUp;
		left.x = -localUp.y;
		left.y = localUp.x;
		right.x = localUp.y;
		right.y = -localUp.x;
		down.x = -localUp.x;
		down.y = -localUp.y;

		// If the end point never moved off the last corner, it duplicates that corner and is
		// removed together with its rotation and step.
		if (curve.GetPointToAdd(curve.GetNumberOfPointsToAdd() - 2).transform.position == newPoint.transform.position)
		{
			curve.RemovePointToAdd(newPoint);
			tempRotations.RemoveAt(tempRotations.Count - 1);
			--steps;
		}

		// Each pass copies one earlier point with its tangents swapped, so travel runs backwards.
		// The count grows by one per pass, so with N points the index reads N-2, N-3, N-4.
		// Rotations are copied in the same reverse order.
		for (int i = 0; i < steps; i++)
		{
			BezierPoint nextPoint = curve.GetPointToAdd(curve.GetNumberOfPointsToAdd() - i - 2 - i);
			BezierPoint interPoint = curve.AddPoint();
			interPoint.transform.position = nextPoint.transform.position;
			interPoint.UpTangent.position = nextPoint.DownTangent.position;
			interPoint.DownTangent.position = nextPoint.UpTangent.position;

			tempRotations.Add(tempRotations[tempRotations.Count - 1 - i - i]);
		}

		// Closing point for the first side. Its incoming handle copies the start point's outgoing
		// one.
		BezierPoint finalPoint = curve.AddPoint();
		finalPoint.DownTangent.position = startPoint.UpTangent.position;

		// lastUpIndex marks the two up vectors added next, so a wall hit at the start of the
		// second side can replace them.
		int lastUpIndex = tempRotations.Count;
		tempRotations.Add(localUp);
		tempRotations.Add(startUp);

		steps = 0;

		// Second side: the same walk, but along right and compared against finalPoint.
		BezierPoint leftPoint = curve.AddPoint();
		length = lengthOfTile;

		if (localUp.x > 0.1f || localUp.x < -0.1f)
		{
			if (localUp.y > 0.1f || localUp.y < -0.1f)
			{
				length = lengthOfHypotenuse;
			}
		}

		// Left Side
		for (int i = 0; i < radius; i++)
		{
			RaycastHit2D col = Physics2D.Raycast(leftPoint.transform.position, right, (lengthOfTile + extraLength), (int)checkAgainst);
			if (col.collider != null)
			{
				//THIS IS THE INWARD TANGENT CALCULATION
				if (leftPoint.transform.position != finalPoint.transform.position)
				{
					BezierPoint fromPoint = curve.GetPointToAdd(curve.GetNumberOfPointsToAdd() - 2);

					BezierPoint toPoint = leftPoint;

					BezierPoint interPoint = curve.AddPoint();
					interPoint.transform.position = leftPoint.transform.position;
					leftPoint = interPoint;

					steps++;

					float dist = Vector3.Distance(fromPoint.transform.position, toPoint.transform.position);

					Vector3 dir = Vector3.Normalize(fromPoint.transform.position - toPoint.transform.position);
					fromPoint.UpTangent.position += -dir * (dist / 4.0f);
					toPoint.DownTangent.position += dir * (dist / 4.0f);
				}

				localUp = col.normal;
				left.x = -localUp.y;
				left.y = localUp.x;
				right.x = localUp.y;
				right.y = -localUp.x;
				down.x = -localUp.x;
				down.y = -localUp.y;

				if (leftPoint.transform.position != finalPoint.transform.position)
				{
					tempRotations.Add(localUp);
				}
				else
				{
					// Drops the entry at lastUpIndex and puts the wall normal after the remaining
					// startUp entry.
					tempRotations.RemoveAt(lastUpIndex);
					tempRotations.Insert(lastUpIndex + 1, localUp);
					startUp = localUp;
				}

				if (localUp.x > 0.1f || localUp.x < -0.1f)
				{
					if (localUp.y > 0.1f || localUp.y < -0.1f)
					{
						length = lengthOfHypotenuse;
					}
					else
					{
						length = lengthOfTile;
					}
				}
				else
				{
					length = lengthOfTile;
				}
			}
			else
			{
				leftPoint.transform.position += right * length;

				//ray cast down
				RaycastHit2D downNextTile = Physics2D.Raycast(leftPoint.transform.position + right * (extraLength / 2f), down, (lengthOfTile + extraLength), (int)checkAgainst);

				if (downNextTile.collider == null)
				{
					BezierPoint fromPoint = curve.GetPointToAdd(curve.GetNumberOfPointsToAdd() - 2);

					BezierPoint toPoint = leftPoint;

					BezierPoint interPoint = curve.AddPoint();
					interPoint.transform.position = leftPoint.transform.position;
					leftPoint = interPoint;

					steps++;

					float dist = Vector3.Distance(fromPoint.transform.position, toPoint.transform.position);

					Vector3 dir = Vector3.Normalize(fromPoint.transform.position - toPoint.transform.position);
					fromPoint.UpTangent.position += -dir * (dist / 4.0f);
					toPoint.DownTangent.position += dir * (dist / 4.0f);

					localUp = right;
					left.x = -localUp.y;
					left.y = localUp.x;
					right.x = localUp.y;
					right.y = -localUp.x;
					down.x = -localUp.x;
					down.y = -localUp.y;

					tempRotations.Add(localUp);
				}
				else
				{
					if ((downNextTile.normal.x <= localUp.x + 0.1f &&
						downNextTile.normal.x >= localUp.x - 0.1f) ||
						(downNextTile.normal.y <= localUp.y + 0.1f &&
						downNextTile.normal.y >= localUp.y - 0.1f))
					{
						continue;
					}

					BezierPoint fromPoint = curve.GetPointToAdd(curve.GetNumberOfPointsToAdd() - 2);

					BezierPoint toPoint = leftPoint;

					BezierPoint interPoint = curve.AddPoint();
					interPoint.transform.position = leftPoint.transform.position;
					leftPoint = interPoint;

					steps++;

					float dist = Vector3.Distance(fromPoint.transform.position, toPoint.transform.position);

					Vector3 dir = Vector3.Normalize(fromPoint.transform.position - toPoint.transform.position);
					fromPoint.UpTangent.position += -dir * (dist / 4.0f);
					toPoint.DownTangent.position += dir * (dist / 4.0f);

					localUp = downNextTile.normal;
					left.x = -localUp.y;
					left.y = localUp.x;
					right.x = localUp.y;
					right.y = -localUp.x;
					down.x = -localUp.x;
					down.y = -localUp.y;

					tempRotations.Add(localUp);

					if (localUp.x > 0.1f || localUp.x < -0.1f)
					{
						if (localUp.y > 0.1f || localUp.y < -0.1f)
						{
							length = lengthOfHypotenuse;
						}
						else
						{
							length = lengthOfTile;
						}
					}
					else
					{
						length = lengthOfTile;
					}
				}
			}
		}

		// The turn-back, the duplicate check and the retrace repeat for this side.
		turnBackPoint = curve.GetPointToAdd(curve.GetNumberOfPointsToAdd() - 2);

		lastPoint = leftPoint;

		turnBackdist = Vector3.Distance(turnBackPoint.transform.position, lastPoint.transform.position);

		turnBackdir = Vector3.Normalize(turnBackPoint.transform.position - lastPoint.transform.position);
		turnBackPoint.UpTangent.position += -turnBackdir * (turnBackdist / 4.0f);
		lastPoint.DownTangent.position += turnBackdir * (turnBackdist / 4.0f);

		lastPoint.UpTangent.position = lastPoint.DownTangent.position;

		if (curve.GetPointToAdd(curve.GetNumberOfPointsToAdd() - 2).transform.position == leftPoint.transform.position)
		{
			curve.RemovePointToAdd(leftPoint);
			tempRotations.RemoveAt(tempRotations.Count - 1);
			--steps;
		}

		for (int i = 0; i < steps; i++)
		{
			BezierPoint nextPoint = curve.GetPointToAdd(curve.GetNumberOfPointsToAdd() - i - 2 - i);
			BezierPoint interPoint = curve.AddPoint();
			interPoint.transform.position = nextPoint.transform.position;
			interPoint.UpTangent.position = nextPoint.DownTangent.position;
			interPoint.DownTangent.position = nextPoint.UpTangent.position;

			tempRotations.Add(tempRotations[tempRotations.Count - 1 - i - i]);
		}

		// Closes the loop, entering along finalPoint's outgoing handle. The trailing startUp gives
		// it the starting orientation.
		BezierPoint finalCloserPoint = curve.AddPoint();
		finalCloserPoint.DownTangent.position = finalPoint.UpTangent.position;

		tempRotations.Add(startUp);

		curve.ConfirmPoints();
		curve.AdjustCollider(lengthOfTile);

		rotations = new Vector3[tempRotations.Count];
		for (int i = 0; i < tempRotations.Count; i++)
		{
			rotations[i] = tempRotations[i];
		}
	}

	private void UpdateVisibility(bool aVisible)
	{
		for (int i = 0; i < bugs.Count; i++)
		{
			bugs[i].gameObject.SetActive(aVisible);
		}
	}

	/// <summary>
	/// Resets the curve and unsubscribes, so the next InitializeLeader can subscribe again without
	/// doubling the handler.
	/// </summary>
	public override void RePool()
	{
		curve.ResetCurve();
		curve.onVicinityChange -= UpdateVisibility;
		base.RePool();
	}
}
