using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base for stationary attacks: while not turning, waits attackRate seconds, then either starts an
/// attack on a live target or reports "OutOfRange".
/// </summary>
public abstract class StationaryEnemyAttack : State {
	[Tooltip("How often the object enters into their attack pattern")]
	[SerializeField]
	float attackRate = 1;
	public float AttackRate {
		get { return attackRate; }
		set {
			attackRate = value;
		}
	}

	[Tooltip("Whether or not the first attack has to wait to reach its attack rate value before activating")]
    [SerializeField]
    bool delayInitialAttack;

	[SerializeField]
	bool attackInRelicRooms;

	protected Fixed32 currentAttackRate = (Fixed32)0;

	protected StationaryEnemySharedData stationarySharedData;

    protected bool attacking;

    public override List<string> SetupTransitionKeys()
	{
		List<string> messages = new List<string>();
		messages.Add("OutOfRange");
		return messages;
	}

	// Use this for initialization
	public override void Initialize () {
		base.Initialize ();
		stationarySharedData = GetComponent<StationaryEnemySharedData>();
	}

	public override void DoEnable() {
		// With no delay the timer starts full, so the first check fires on the first frame that is
		// not turning.
		currentAttackRate = delayInitialAttack ? (Fixed32)0 : (Fixed32)attackRate;
        attacking = false;
	}

	public override void DoAction () {
		base.DoAction ();

		//Determine if we should do anythings in this level
		HiveManager hm = HiveManager.Instance;
		// In relic rooms this returns before the timer and the turn check, so the enemy neither
		// attacks nor turns.
		if (hm.LevelSharedData != null && hm.LevelSharedData.InRelicRoom && !attackInRelicRooms)
		{
			return;
		}

		if (!stationarySharedData.IsTurning) {
			if (!attacking) {
				currentAttackRate += NetTime.deltaTime32;
				// The timer resets even when no target is found, so a missed search waits a full
				// attackRate before the next one.
				if (currentAttackRate >= (Fixed32)attackRate) {

					NetRandom.Log($"StationaryEnemyAttack[{NetTools.GetCurrentTime(stationarySharedData.Animator)}/{attackRate}]");

					currentAttackRate = (Fixed32)0;
					if (FindTarget()) {
						attacking = true;
						ReadyAttack ();
					} else {
						parentStateMachine.ReceiveMessage ("OutOfRange");
					}
				}
			}

			//Determine if we should turn around
			if(stationarySharedData.CanTurn && ShouldTurn())
				stationarySharedData.BeginTurn(!stationarySharedData.IsFacingLeft);
		}
	}

	public virtual void OnDeath()
    {
    }

	protected virtual bool ShouldTurn() {
		// If we don't have a target or if our cahced target died, then try to find a new one...
		// If we can't find one, then we have gone out of range...
		if (stationarySharedData.Target == null || stationarySharedData.TargetHealth.isDead)
		{
            // FindTarget replaces Target, so it is non-null below unless this returns early.
            if (!FindTarget())
            {
                parentStateMachine.ReceiveMessage("OutOfRange");
                return false;            
            }
		}

		Vector3 targetPosition = stationarySharedData.Target.transform.position;

		// Always assume we're facing right by default, therefore, the x scale
		// of our facing direction should be determined by the placement of the
		// target on the right side 
		bool direction = (targetPosition.x - transform.position.x) > 0;
		bool currentFacing = !stationarySharedData.IsFacingLeft;

		// Only flip if the target is behind the character
		if (direction != currentFacing)
			return true;

		return false;
	}

	protected bool FindTarget() {
		Collider2D collider = NetPhysics.OverlapCircle (transform.position, stationarySharedData.SearchRadius, stationarySharedData.TargetLayers);
		// Assumes every collider on TargetLayers has a Health component; only the first overlap is
		// checked.
		if (collider != null && collider.GetComponent<Health>().health > 0) { // Make sure the target is not dead
			stationarySharedData.Target = collider.gameObject;
			return true;
		}

		return false;
	}

	protected abstract void ReadyAttack();
}
