/*
 * Ambush attack for a stationary enemy. Once the base class finds a target, ReadyAttack starts a
 * per-frame stance loop that waits for something to enter the trigger collider, then plays the
 * Attack animation and sound. CheckForCollision and EndAttack run from animation events. The first
 * damages each object found entering the damage collider, and the second stops the loop, clears
 * tracked contacts and lets the base class count toward the next attack.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TrapdoorAttack : StationaryEnemyAttack {
	[Tooltip("Collider that detects when a target is close enough to attack.")]
	[SerializeField]
	Collider2D triggerCollider;
	[SerializeField, Tooltip("Collider that deals damage after the triggering collider has been entered.")]
	Collider2D damageCollider;
	[SerializeField]
	LayerMask damageLayers;
	[SerializeField]
	int damage;
	public int Damage {
		get { return damage; }
		set { damage = value; }
	}

	[Tooltip("How long the lurker will stay in a ready stance before checking to see if targets are out of range.")]
	[SerializeField]
	float readyStanceTime = 5;

	NetTriggerHelper triggerHelper;

	[Header("FMOD Events")]
	[FMODUnity.EventRef]
	[SerializeField]
	protected string attackSoundPath;

	Coroutine attackCoroutine;

	float currentStanceTime;

	public override void Initialize () {
		base.Initialize ();
		triggerHelper = new NetTriggerHelper(damageLayers);
	}

	protected override void ReadyAttack () {
		attackCoroutine = StartCoroutine (ProcessReadyStance ());
		// StartCoroutine runs the loop's first pass before this line, so that pass uses the value
		// left over from the previous stance.
		currentStanceTime = readyStanceTime;
	}

	IEnumerator ProcessReadyStance () {
		while (true) {			
			// Check for entering target
			if (triggerHelper.UpdateFor (triggerCollider) > 0) {
				BeginAttack();
				triggerHelper.Clear();
				break;
			}

			// Check for out of range target
			if (currentStanceTime <= 0) {
				if(!FindTarget())
					parentStateMachine.ReceiveMessage("OutOfRange");
			}

			currentStanceTime -= NetTime.deltaTime;

		    yield return null;
		}

		attackCoroutine = null;
	}

	void BeginAttack () {
		stationarySharedData.Animator.SetTrigger("Attack");
		AudioController.PlayOneShot (attackSoundPath,transform.position);
	}

	// In animation event
	public void CheckForCollision () {
		triggerHelper.UpdateFor (damageCollider);
		for (int i = 0, count = triggerHelper.FindEntering (); i < count; i++) {
			Health health = triggerHelper.entering[i].GetComponent<Health>();
			if (health != null)
				health.DoDamage(damage, gameObject);
		}
	}

	// In animation event
	public void EndAttack () {
		if (attackCoroutine != null)
			StopCoroutine(attackCoroutine);

		triggerHelper.Clear();
		attacking = false;
		attackCoroutine = null;
	}

	public override void DoDisable()
	{
		base.DoDisable();
		EndAttack();
	}
}
