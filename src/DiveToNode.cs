/*
 * Drives a dive from the current node straight down to the bottom-row node in the same column. On
 * enable it records the start node, picks the target and fires the Dive animation trigger. A call
 * to BeginDive then starts a coroutine that interpolates position each frame and launches
 * fireballs where the path first crosses a hazard layer. On arrival it activates the shield state
 * and sends Idle. Disabling stops the coroutine and hides the dive collider.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DiveToNode : State
{
	[SerializeField]
	private GameObject diveCollider;
	[SerializeField]
	private float diveSpeed = 1;
	private ScorcherSharedData sharedData;

	private ScorcherNode previousNode;
	private Health scorcherHealth;
	private float currentSpeed = 0;
	private float currentTime = 0;

	// For dealing with lava firing.
	private bool enteringLava = false;

	private Coroutine diveCoroutine = null;

	[FMODUnity.EventRef][SerializeField]
	[Header("FMOD Events")]
	string lavaEnterSound;
	
	public override List<string> SetupTransitionKeys()
	{
		List<string> keys = new List<string>();
		keys.Add("Idle");
		return keys;
	}

	public override void Initialize()
	{
		base.Initialize();

		sharedData = GetComponent<ScorcherSharedData>();
		scorcherHealth = GetComponent<Health>();

		diveCollider.SetActive(false);
	}

	public override void DoEnable()
	{
		base.DoEnable();

		previousNode = sharedData.CurrentNode;
		sharedData.CurrentNode = GetNextNode();

		currentTime = 0;
		// Speed starts at diveSpeed and is divided by 2 when the current row value differs from
		// the shared PreviousNode row by more than 1. For example, rows two values apart give
		// diveSpeed / 2.
		AdjustCurrentSpeed(2);

		foreach (Animator animator in sharedData.MasterAnimators)
			animator.SetTrigger("Dive");
	}

	private ScorcherNode GetNextNode()
	{
		return Array.Find(sharedData.Nodes, n => n.Column == sharedData.CurrentNode.Column && n.Row == ScorcherNode.ROW.bottom);
	}

	public void BeginDive()
	{
		diveCollider.SetActive(true);
		enteringLava = true;
		diveCoroutine = StartCoroutine(Dive());
	}

	private IEnumerator Dive()
	{
		do
		{
			yield return null;
			// currentTime is the lerp fraction, so at speed 1 the dive takes about one second.
			// Lerp clamps past 1, so the position lands exactly on the target and the loop ends.
			currentTime += currentSpeed * NetTime.deltaTime;

			Vector3 newPosition = Vector3.Lerp(previousNode.transform.position, sharedData.CurrentNode.transform.position, currentTime);

			if (enteringLava)
				HandleLavaEntering(newPosition);

			transform.position = newPosition;
		} while(transform.position != sharedData.CurrentNode.transform.position);

		diveCoroutine = null;

		sharedData.ActivateShieldState();
		parentStateMachine.ReceiveMessage("Idle");
	}

	private void HandleLavaEntering(Vector3 aNewPosition)
	{
		RaycastHit2D hit = Physics2D.Linecast(transform.position, aNewPosition, sharedData.HazardCollisionLayers);

		if (hit.collider != null)
		{
			// Cleared on the first hazard hit, so fireballs and the sound play only once per dive.
			enteringLava = false;
			sharedData.LaunchFireballs(hit.point);
			AudioController.PlayOneShot(lavaEnterSound, transform.position);
		}
		
		// Invincibility is set on every step while entering lava, including the steps before the
		// hazard is reached.
		scorcherHealth.isInvincible = true;
	}

	private void AdjustCurrentSpeed(int aRange)
	{
		currentSpeed = diveSpeed;
		if (Mathf.Abs((int)sharedData.CurrentNode.Row - (int)sharedData.PreviousNode.Row) > 1)
			currentSpeed /= aRange;
	}

	public override void DoDisable()
	{
		base.DoDisable();

		foreach (Animator animator in sharedData.MasterAnimators)
			animator.SetTrigger("Idle");

		if (diveCoroutine != null)
		{
			StopCoroutine(diveCoroutine);
			diveCoroutine = null;
		}

		diveCollider.SetActive(false);
	}
}
