/*
 * Drives a bug toward its target at a speed that grows the longer it attacks. It sends "Died" once
 * within radiusToExplode of the target, or after timeTillDeath seconds of attacking. The attack
 * starts when the health flash sequence calls back, or at once when startSpeed is positive.
 */
using UnityEngine;
using System.Collections.Generic;

public class SuicideAttack : State
{
	[SerializeField] private float startSpeed;
	[SerializeField, Tooltip("Scale the speed based on the time within this state")]
	private float speedTimeScaler;
	[SerializeField, Tooltip("Number of visual flashes the object processes before starting its attack")]
	private int startFlashesCount = 4;
	[SerializeField] private float radiusToExplode = 2f;
	[SerializeField, Tooltip("The time it takes for the object to forcefully die if it hasn't yet")]
	private float timeTillDeath = 3f;

	private Bug bug;	
	private Health health;
	private FixedVector2 targetPosition;
	private Fixed32 currentSpeed;
	private Fixed32 currentTime;
	private bool canAttack;

	public override List<string> SetupTransitionKeys()
	{
		List<string> transitions = new List<string>();
		transitions.Add("IdleLevel");
		return transitions;
	}

	public override void Initialize()
	{
		base.Initialize();
		bug = GetComponent<Bug>();
		health = GetComponent<Health>();
	}

	public override void DoEnable()
	{
		base.DoEnable();
		currentSpeed = startSpeed;
		currentTime = 0f;
	
		health.BeginRepeatFlash(startFlashesCount, BeginAttack);

		// With a positive startSpeed the bug moves right away while the flashes are still playing.
		// Otherwise canAttack stays false until the flash callback runs.
		if (startSpeed > 0f)
			BeginAttack();
		else
			canAttack = false;
	}

	private void BeginAttack()
	{
		canAttack = true;
	}
	
	public override void DoAction()
	{
		if (canAttack)
		{
			base.DoAction();

			// When the target is missing or has no health left, the bug keeps heading for the last
			// position it recorded.
			if (bug.Target != null && bug.TargetHealth.health > 0)
			{
				targetPosition = bug.TargetTransform.position;
			}

			// Speed rises linearly with time. With startSpeed 2 and speedTimeScaler 4, the speed
			// is 4 after half a second of attacking.
			currentSpeed += speedTimeScaler * NetTime.deltaTime32;

			FixedVector2 dist = transform.position;
			dist = FixedVector2.MoveTowards(dist, targetPosition, currentSpeed * NetTime.deltaTime32);
			transform.position = (Vector2)dist;

			if (FixedVector2.Distance(dist, targetPosition) <= radiusToExplode)
			{
				parentStateMachine.ReceiveMessage("Died");
			}
			else
			{
				// The timeout counts only frames spent attacking while still outside the radius,
				// not the flash delay.
				currentTime += NetTime.deltaTime32;
				if (currentTime >= timeTillDeath)
				{
					parentStateMachine.ReceiveMessage("Died");
				}
			}
		}
	}

	public override void DoDisable()
	{
		base.DoDisable();
		canAttack = false;
	}
}
