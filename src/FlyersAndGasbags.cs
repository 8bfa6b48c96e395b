/*
 * Moves flyer bugs around a MorphingCurve and grows or shrinks the group as bugs join or die.
 * Curve time advances by deltaTime / speedScaler, so a speedScaler of 4 means one loop per four
 * seconds. Each absorbed bug raises speedScaler by 0.15 and scales the curve up by 0.01, and each
 * removed bug undoes that after a half-second pause. Same-tag flyer leaders within 0.8 units merge
 * into the one with at least as many bugs.
 */
using System.Collections.Generic;
using UnityEngine;

public class FlyerLeaderData : LeaderSharedData
{
	private float speedScaler = 4f;
	private float speedScaleIncrement = 0.15f;

	private MorphingCurve curve;

	[SerializeField]
	private float offset;
	/// <summary>
	/// Seconds since the last bug removal. Any pending shrink waits until this passes 0.5.
	/// </summary>
	private float scaleDownTime = 0.5f;

	private int tempBugsRemoved = 0;

	public float morphDistance = 0.0f;

	public override float AttackDistance
	{
		get
		{
			return HiveManager.Instance.LevelSharedData != null && HiveManager.Instance.LevelSharedData.CurrentLevelHasQueen ? queenRoomAttackDistance : attackDistance;
		}
	}

	[SerializeField]
	private float queenRoomAttackDistance;

	[SerializeField] private LayerMask mergeMask;

	public override void InitializeLeader(AIManager aManager, InitLevel aInitLevel, int overridingBugCount = -1)
	{
		if (!initialized)
		{
			curve = gameObject.GetComponent<MorphingCurve>();
		}

		curve.onVicinityChange += UpdateVisibility;
		base.InitializeLeader(aManager, aInitLevel);

		currentBugCount = overridingBugCount == -1 ? defaultBugCount : overridingBugCount;

		Bug bug = AddBug(enemyType, enemyRank);
		// Bugs after the first are added only while the manager has room. Each is placed one
		// offset after the previous bug and wrapped into [0,1).
		for (int i = 1; i < currentBugCount; i++)
		{
			if (manager.NotAtMaxCapacity)
			{
				bug = AddBug(enemyType, enemyRank);
				bug.CurveData.Time = bugs[i - 1].CurveData.Time + offset;
				if (bug.CurveData.Time >= 1.0f)
					bug.CurveData.Time -= 1.0f;
			}
		}
	}

	protected virtual void Update()
	{
		if (!initialized)
			return;

		if (curve.InActiveVicinity)
		{
			foreach (Bug bug in bugs)
			{
				bug.CurveData.Time += (NetTime.deltaTime / speedScaler);
				if (bug.CurveData.Time >= 1.0f)
					bug.CurveData.Time -= 1.0f;

				bug.PositionOnCurve(curve.CalculatePositionOnCurve(bug.CurveData.Time));
			}
			// Removals are batched. For example, three bugs lost within half a second shrink the
			// curve by 0.03 and lower speedScaler by 0.45 in one go.
			if (scaleDownTime <= 0.5f)
			{
				scaleDownTime += NetTime.deltaTime;
			}
			else if (tempBugsRemoved > 0)
			{
				curve.ScaleCurve(-0.01f * tempBugsRemoved, -0.01f * tempBugsRemoved);
				speedScaler -= speedScaleIncrement * tempBugsRemoved;
				tempBugsRemoved = 0;
			}
		}

		ProcessLeaderMerging();
	}

	protected virtual void ProcessLeaderMerging()
	{
		// The leader moves to the Ignore layer during the overlap test so it does not find itself,
		// and every exit path restores Leader.
		gameObject.layer = LayerMask.NameToLayer("Ignore");
		Vector3 position = LeaderTransform.position;
		Collider2D checkMerge = NetPhysics.OverlapArea(position - colliderBounds.size/2, position + colliderBounds.size/2, mergeMask);
		if (checkMerge != null)
		{
			if (!checkMerge.CompareTag(tag))
			{
				gameObject.layer = LayerMask.NameToLayer("Leader");
				return;
			}

			float distance = Vector3.Distance(LeaderTransform.position, checkMerge.transform.position);
			if (distance > 0.8f)
			{
				gameObject.layer = LayerMask.NameToLayer("Leader");
				return;
			}

			FlyerLeaderData mergeFlyerData = checkMerge.GetComponent<FlyerLeaderData>();
			// The other group is absorbed when it is no larger than this one. Its bug count, taken
			// before the loop, drives the growth.
			if (mergeFlyerData.currentBugCount <= this.currentBugCount)
			{
				int bugsToolExtra = mergeFlyerData.bugs.Count;
				while (mergeFlyerData.bugs.Count != 0)
				{
					Bug tempBug = AddBug(mergeFlyerData.bugs[0]);
					if (attacking && !mergeFlyerData.attacking)
					{
						EnableAttack(tempBug);
					}
					int index = this.currentBugCount - 1;
					if (index >= 0 && index < this.bugs.Count)
					{
						tempBug.CurveData.Time = this.bugs[index].CurveData.Time + offset;

						if (tempBug.CurveData.Time >= 1.0f)
							tempBug.CurveData.Time -= 1.0f;
					}
					++currentBugCount;
					mergeFlyerData.bugs.Remove(mergeFlyerData.bugs[0]);
				}
				mergeFlyerData.currentBugCount = 0;
				manager.RemovePathLeader(mergeFlyerData);
				curve.ScaleCurve(bugsToolExtra * 0.01f, bugsToolExtra * 0.01f);
				speedScaler += speedScaleIncrement * bugsToolExtra;
			}
		}
		gameObject.layer = LayerMask.NameToLayer("Leader");
	}

	public void MorphCurve(Vector3 aOffset)
	{
		this.curve.OffsetCollider(aOffset);
		this.curve.SetTangentOffset(aOffset);
	}

	public override bool InActiveVicinity
	{
		get
		{
			return curve.InActiveVicinity;
		}
	}

	private void UpdateVisibility(bool aVisible)
	{
		for (int i = 0; i < bugs.Count; i++)
		{
			bugs[i].gameObject.SetActive(aVisible);
		}
	}

	public override void RePool()
	{
		curve.ResetScale();
		speedScaler = 4f;
		scaleDownTime = 0.5f;
		tempBugsRemoved = 0;
		// Tells the manager that the remaining bugs are gone, since only RemoveBug decrements it
		// one at a time.
		manager.DecrementBugCount(bugs.Count);

		curve.onVicinityChange -= UpdateVisibility;
		base.RePool();
	}

	public override void RemoveBug(Bug aBug)
	{
		base.RemoveBug(aBug);
		manager.DecrementBugCount(1);
		// Restarts the half-second wait and queues one step of shrink and speed-up.
		scaleDownTime = 0;
		tempBugsRemoved++;
	}
}

/// <summary>
/// Stops curve movement and merging while attacking.
/// </summary>
public class GasbagLeaderData : FlyerLeaderData
{
	protected override void Update()
	{
		if (!attacking)
		{
			base.Update();
		}
	}

	protected override void ProcessLeaderMerging()
	{
		if (!attacking)
		{
			base.ProcessLeaderMerging();
		}
	}
}

/// <summary>
/// Uses the same Update gate as GasbagLeaderData. Its attack overrides only forward to the base.
/// </summary>
public class GasbagLeaderSharedData : FlyerLeaderData
{
	protected override void Update()
	{
		if (!attacking)
		{
			base.Update();
		}
	}
	public override void EnableAttack()
	{
		base.EnableAttack();
	}

	public override void EnableAttack(Bug aBug)
	{
		base.EnableAttack(aBug);
	}

	public override void DisableAttack()
	{
		base.DisableAttack();
	}
}

/// <summary>
/// Curve movement stops while attacking. The three attack calls do nothing, so none of the base
/// attack handling runs through them.
/// </summary>
public class HealerLeaderData : FlyerLeaderData
{
	protected override void Update()
	{
		if (!attacking)
		{
			base.Update();
		}
	}

	public override void EnableAttack()
	{

	}

    public override void EnableAttack(Bug aBug)
	{

	}

	public override void DisableAttack()
	{
	
	}
}
