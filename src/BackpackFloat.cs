/*
 * Lifts the backpack each frame at ascendSpeed for as long as a box around its next position
 * overlaps any of the modification layers, and then turns modification listening back on. The rise
 * also stops early, with no bobbing, when the box touches a collision-layer object whose position
 * is above the backpack. After a normal stop it may bob on a sine wave around the height where it
 * stopped. Disabling the state stops both loops.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BackpackFloat : State
{
	[SerializeField]
	private float ascendSpeed = 2.0f;
	[SerializeField]
	private Vector3 raycastOffset;
	[SerializeField]
	private bool bobsOnSurface = true;
	[SerializeField]
	private float bobbingAmplitude = 2.0f;
	[SerializeField]
	private float bobbingSpeed = 1.0f;

	/// <summary>
	/// A one-slot buffer reused by the non-allocating overlap queries, so only one hit collider is
	/// ever kept.
	/// </summary>
	private Collider2D[] overlapCollision;

	private BackpackController backpackController;

	#region Setup

	public override List<string> SetupTransitionKeys()
	{
		List<string> keys = new List<string>();
		keys.Add("Idle");
		keys.Add("Hover");

		return keys;
	}

	public override void Initialize()
	{
		base.Initialize();
		backpackController = GetComponent<BackpackController>();
		overlapCollision = new Collider2D[1];
	}

	public override void DoEnable()
	{
		base.DoEnable();

		backpackController.ModificationCheck.Listening = false;
		backpackController.Rigidbody.Locked = true;

		StartCoroutine(ProcessFloat());
	}

	#endregion

	private IEnumerator ProcessFloat()
	{
		bool shouldBob = true;

		while (true)
		{
			Vector3 newPosition = transform.position;
			newPosition.y += ascendSpeed * NetTime.deltaTime;

			// raycastOffset holds the half-width and half-height of the box. For example, x 0.5
			// and y 0.25 give a 1 by 0.5 box centred on newPosition.
			Vector2 topLeft = new Vector2(newPosition.x - raycastOffset.x, newPosition.y + raycastOffset.y);
			Vector2 bottomRight = new Vector2(newPosition.x + raycastOffset.x, newPosition.y - raycastOffset.y);

			// Once the box overlaps none of the modification layers, the rise ends and bobbing may
			// follow.
			if (Physics2D.OverlapAreaNonAlloc(topLeft, bottomRight, overlapCollision, (int)backpackController.ModificationCheck.allHitLayers) == 0)
			{
				break;
			}

			if (Physics2D.OverlapAreaNonAlloc(topLeft, bottomRight, overlapCollision, (int)backpackController.Rigidbody.CollisionLayers) > 0)
			{
				// The hit object's transform position, not its bounds, decides whether it counts
				// as overhead.
				if (overlapCollision[0].transform.position.y > newPosition.y)
				{
					shouldBob = false;
					break;
				}
			}

			transform.position = newPosition;
			yield return null;
		}

		backpackController.ModificationCheck.Listening = true;

		if (bobsOnSurface && shouldBob)
		{
			StartCoroutine(ProcessBobbing());
		}
	}

	private IEnumerator ProcessBobbing()
	{
		Vector3 position = transform.position;
		float baseY = position.y;

		while (true)
		{
			// Sine is added to a fixed base captured on surfacing, so the offset stays within
			// the amplitude.
			position.y = baseY + bobbingAmplitude * Mathf.Sin(bobbingSpeed * NetTime.time);
			transform.position = position;
			yield return null;
		}
	}

	public override void DoDisable()
	{
		base.DoDisable();

		// This is the only way the endless float and bobbing loops end.
		StopAllCoroutines();
	}
}
