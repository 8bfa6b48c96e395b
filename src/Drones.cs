/*
 * Adds a frenzy to the crawler: while objects on frenzyTargets overlap the leader's collider, bugs
 * attack and move at frenzySpeed. Update polls NetTriggerHelper after the base movement and passes
 * its entering and leaving lists to the two handlers. Those handlers keep collidingTargetsList as
 * the current set of targets.
 */
using System.Collections.Generic;
using UnityEngine;

public class DroneLeaderData : CrawlerLeaderData
{
	private List<GameObject> collidingTargetsList = new List<GameObject>();

	[Header("Frenzy Values")]
	[SerializeField]
	private LayerMask frenzyTargets;
	[SerializeField]
	private float frenzySpeed;

	private NetTriggerHelper triggerHelper;
	private Collider2D objectCollider;

	public override void InitializeLeader(AIManager aManager, InitLevel aInitLevel, int overridingBugCount = -1)
	{
		base.InitializeLeader(aManager, aInitLevel, overridingBugCount);
		triggerHelper = new NetTriggerHelper(frenzyTargets, 4);
		objectCollider = GetComponent<Collider2D>();
	}

	protected override void Update()
	{
		base.Update();
		triggerHelper.UpdateFor(objectCollider);

		int enteringCount = triggerHelper.FindEntering();
		for (int i = 0; i < enteringCount; i++)
		{
			SyncTriggerEnter2D(triggerHelper.entering[i]);
		}

		int leavingCount = triggerHelper.FindLeaving();
		for (int i = 0; i < leavingCount; i++)
		{
			SyncTriggerExit2D(triggerHelper.leaving[i]);
		}
	}

	private void SyncTriggerEnter2D(Collider2D aOther)
	{
		collidingTargetsList.Add(aOther.gameObject);
		SetTarget(aOther.gameObject, true);
		currentFrenzySpeed = frenzySpeed;
		if (!isFrenzied)
		{
			// EnableAttack runs only for the first target. Later targets just retarget.
			EnableAttack();
		}
		isFrenzied = true;
	}

	private void SyncTriggerExit2D(Collider2D aOther)
	{
		collidingTargetsList.Remove(aOther.gameObject);
		if (collidingTargetsList.Count > 0)
		{
			// Another target is still inside, so the first remaining one takes over.
			SetTarget(collidingTargetsList[0], true);
			SwitchTarget();
		}
		else
		{
			target = null;
			currentFrenzySpeed = 1.0f;
			DisableAttack();
			isFrenzied = false;
		}
	}

}

/// <summary>
/// Adds nothing to CrawlerLeaderData.
/// </summary>
public class DroneEliteLeaderData : CrawlerLeaderData
{

}
