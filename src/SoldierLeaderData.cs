using UnityEngine;

/// <summary>
/// Soldier leader data. Holds all the internal information for the soldier leader.
/// </summary>
public class SoldierLeaderData : LeaderSharedData
{

	/// <summary>
	/// Layers that when within the vicinity of this object will activate said object
	/// </summary>
	[Tooltip("Layers that when within the vicinity of this object will activate said object")]
	[SerializeField]
	private LayerMask targetLayers;

	/// <summary>
	/// Raycasts to check whether or not there's a ground.
	/// </summary>
	private RaycastHit2D[] groundRaycasts = new RaycastHit2D[1];

	[Header("Vicinity Fields")]
	[SerializeField]
	private float vicinityRadius = 8f;

	/// <summary>
	/// Initializes this soldier with a new bug.
	/// </summary>
	/// <param name="aManager">A manager.</param>
	/// <param name="aInitLevel">A init level.</param>
	/// <param name="overridingBugCount">The overriding bug count which we ignore for soldiers.</param>
	public override void InitializeLeader (AIManager aManager, InitLevel aInitLevel, int overridingBugCount = -1)
	{
		// The overriding bug count is not passed on because the soldier always spawns exactly one
		// bug.
		base.InitializeLeader (aManager, aInitLevel);
		currentBugCount = defaultBugCount;
		AddBug (enemyType, enemyRank);
	}

	/// <summary>
	/// Forces the bug to always be with the node.
	/// </summary>
	private void Update ()
	{
		if (initialized)
		{
			foreach (Bug b in bugs)
			{
				// Pins every bug to the leader each frame, so bugs follow the leader and never
				// move on their own.
				b.Transform.position = LeaderTransform.position;
			}
		}
	}

	/// <summary>
	/// Gets a target position by figuring out if there's a ground underneath us and adjusting our Y pos to accomodate the ground.
	/// </summary>
	/// <returns>The target position.</returns>
	/// <param name="aTransform">A transform.</param>
	public override Vector3 GetTargetPosition(Transform aTransform)
	{
		Vector3 targetPosition = aTransform.position;
		// Casts 125 units downward to find the floor below the target; with no hit the target's
		// own position is used.
		if (Physics2D.RaycastNonAlloc(aTransform.position, Vector2.down, groundRaycasts, 125f, checkAgainst) > 0)
		{
			targetPosition = groundRaycasts[0].point;
			// Places the point 0.4 units above the floor so it is not inside the ground collider.
			targetPosition += Vector3.up * 0.4f;
			if (Physics2D.RaycastNonAlloc(aTransform.position + Vector3.left, Vector2.down, groundRaycasts, 125f, checkAgainst) > 0)
			{
				Vector2 groundPos = groundRaycasts[0].point;
				// Probes one unit to each side and takes that floor only if it is more than 3
				// units higher, e.g. floor at y 2 below and y 6 to the left gives y 6.4.
				if (groundPos.y > (targetPosition.y + 3f))
				{
					targetPosition = groundRaycasts[0].point;
					targetPosition += Vector3.up * 0.4f;
				}
			}
			if (Physics2D.RaycastNonAlloc(aTransform.position + Vector3.right, Vector2.down, groundRaycasts, 125f, checkAgainst) > 0)
			{
				if (groundRaycasts[0].point.y > (targetPosition.y + 3f))
				{
					targetPosition = groundRaycasts[0].point;
					targetPosition += Vector3.up * 0.4f;
				}
			}
		}
		return targetPosition;
	}

	/// <summary>
	/// Calculates whether the soldier should attack based on being in range.
	/// </summary>
	/// <returns>Whether or not we attack.</returns>
	/// <param name="aRange">The range to attack the player.</param>
	public override bool TargetDistanceCheck(float aRange)
	{
		// Uses the floor position under the target rather than the target itself, so a jumping
		// target is judged by where it will land.
		Vector3 targetPosition = GetTargetPosition(targetTransform);

		return VectorUtilities.WithinRange(targetPosition, leaderTransform.position, aRange) && Physics2D.LinecastNonAlloc(LeaderTransform.position, targetPosition, groundRaycasts, checkAgainst) == 0;
	}

	/// <summary>
	/// Determines whether not this object should be pooled upon the player not being in the vicinity. (AKA down a tunnel or not on screen).
	/// </summary>
	/// <value><c>true</c> if in active vicinity; otherwise, <c>false</c>.</value>
	public override bool InActiveVicinity
	{
		get
		{
			// On boss levels the soldier is always considered in range and is never pooled for
			// being out of view.
			if (HiveManager.Instance.LevelSharedData != null && HiveManager.Instance.LevelSharedData.CurrentLevelHasBoss)
			{
				return true;
			}
			return (NetPhysics.OverlapCircleAny(transform.position, vicinityRadius, targetLayers));
		}
	}

	/// <summary>
	/// Removes the bug from the soldier node. Call manager to decrement bug count.
	/// </summary>
	/// <param name="aBug">A bug that is going to be removed, usually because it's dead.</param>
	public override void RemoveBug(Bug aBug)
	{
		base.RemoveBug(aBug);
		manager.DecrementBugCount(1);
	}

	/// <summary>
	/// Put objects back into the pool and updates the garrisons bug count.
	/// </summary>
	public override void RePool()
	{
		// The manager count is lowered by the remaining bugs before the base class clears the
		// list, where the count would read zero.
		manager.DecrementBugCount(bugs.Count);
		base.RePool();
	}
}
