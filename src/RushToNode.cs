/*
 * Moves the boss from its current node to a randomly chosen reachable node. On enable it picks the
 * target and sets the speed. It starts a turn when a same-row move points away from its facing,
 * and after any turn ends it sets the Rush Type and Rush triggers. A call to BeginRush then
 * interpolates position each frame until the node is reached, launching fireballs on a lava exit,
 * and sends Idle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RushToNode : State
{
	[Tooltip("When enabled the object can move to the node they were just previuosly at")]
	[SerializeField]
	private bool canMoveToPreviousNode;
	[SerializeField]
	private GameObject rushCollider;
	[SerializeField]
	private float horizontalSpeed = 1;
	[SerializeField]
	private float verticalSpeed = 1;
	private ScorcherSharedData sharedData;

	// For making sure the boss doesn't get stuck in lava by making it invincible.
	private Health scorcherHealth;
	private float currentTime = 0;
	private float currentSpeed = 0;

	// For dealing with lava firing.
	private bool exitingLava = false;

	private Coroutine rushCoroutine = null;

	[FMODUnity.EventRef][SerializeField]
	[Header("FMOD Events")]
	string exitLavaSound;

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

		rushCollider.SetActive(false);
	}

	public override void DoEnable()
	{
		base.DoEnable();

		AudioController.MusicEvent.setParameterValue("Boss", 1f);
		
		exitingLava = false;
		currentTime = 0;

		if (!sharedData.Introduced)
		{
			sharedData.Introduced = true;

			exitingLava = true;
			sharedData.PreviousNode = sharedData.CurrentNode;
			// On the first entry the boss is marked introduced, its current node becomes the
			// previous node, and it targets the top-middle node with exitingLava armed.
			sharedData.CurrentNode = Array.Find(sharedData.Nodes, n => n.Column == ScorcherNode.COLUMN.middle && n.Row == ScorcherNode.ROW.top);
		}
		else
		{
			sharedData.CurrentNode = GetNextNode();
		}
		
		AdjustCurrentSpeed(2);

		// Lower column values count as moving left. A turn starts only for moves that stay in the
		// same row, and only when that direction differs from the current facing.
		bool isRushingHorizontally = sharedData.CurrentNode.Column < sharedData.PreviousNode.Column;
		bool isRushingVertically = sharedData.CurrentNode.Row != sharedData.PreviousNode.Row;
		if (!isRushingVertically && isRushingHorizontally != sharedData.IsFacingLeft)
			sharedData.BeginTurn(isRushingHorizontally);

		StartCoroutine(FinishEnable(isRushingVertically));
	}

	private IEnumerator FinishEnable(bool aIsRushingVertically)
	{
		do { yield return null; } while(sharedData.IsTurning);
	
		int rushType = 0;
		if (aIsRushingVertically)
			rushType = sharedData.CurrentNode.Row >= sharedData.PreviousNode.Row ? -1 : 1;

		foreach (Animator animator in sharedData.MasterAnimators)
		{
			animator.SetInteger("Rush Type", rushType);
			animator.SetTrigger("Rush");
		}
	}

	public override void DoAction()
	{
		base.DoAction();
	}

	private ScorcherNode GetNextNode()
	{
		ScorcherNode nextNode = null;
		// Range is 3 from the bottom row and 1 elsewhere. Candidates must share the row or column
		// and lie within range on both axes.
		int range = sharedData.CurrentNode.Row == ScorcherNode.ROW.bottom ? 3 : 1;
		int currentColumn = (int)sharedData.CurrentNode.Column;
		int currentRow = (int)sharedData.CurrentNode.Row;

		// Candidates are computed on the first visit to a node and cached in its ConnectedNodes.
		// The row and range rules depend only on the current node.
		ScorcherNode[] possibleNodes = sharedData.CurrentNode.ConnectedNodes;
		if (possibleNodes == null)
		{
			possibleNodes = Array.FindAll(sharedData.Nodes, n => n != sharedData.CurrentNode
					&& IsNodeInAccessibleRow(n) && IsNodeWithinRange(n, currentColumn, currentRow, range));
			sharedData.CurrentNode.ConnectedNodes = possibleNodes;
		}

		if (sharedData.CurrentNode.Row == ScorcherNode.ROW.bottom
				&& sharedData.CurrentMovesInLava >= sharedData.MaxMovesInLava)
		{
			sharedData.CurrentMovesInLava = 0;
			possibleNodes = Array.FindAll(possibleNodes, n => n.Row != ScorcherNode.ROW.bottom);
		}

		do
		{
			// Picks uniformly at random, repeating while the pick is the previous node unless
			// canMoveToPreviousNode is set.
			nextNode = possibleNodes[NetRandom.Range(0, possibleNodes.Length)];
		} while (!canMoveToPreviousNode && nextNode == sharedData.PreviousNode);

		// A move into the bottom row counts as a lava move. A move from the bottom to another row
		// arms the lava-exit effects.
		if (nextNode.Row == ScorcherNode.ROW.bottom)
		{
			sharedData.CurrentMovesInLava++;
		}
		else if (sharedData.CurrentNode.Row == ScorcherNode.ROW.bottom)
		{
			exitingLava = true;
		}

		// PreviousNode is updated here, so the speed and direction checks in DoEnable compare
		// against the node being left.
		sharedData.PreviousNode = sharedData.CurrentNode;
		return nextNode;
	}

	private bool IsNodeWithinRange(ScorcherNode aNode, int aCurrentColumn, int aCurrentRow, int aMovementRange)
	{
		int nodeColumn = (int)aNode.Column;
		int nodeRow = (int)aNode.Row;

		if (nodeColumn == aCurrentColumn || nodeRow == aCurrentRow)
		{
			if (nodeColumn <= aCurrentColumn + aMovementRange && nodeColumn >= aCurrentColumn - aMovementRange
					&& nodeRow <= aCurrentRow + aMovementRange && nodeRow >= aCurrentRow - aMovementRange)
			{
				Debug.Log(string.Format("Node: {0} - {1}", aNode.Column, aNode.Row));
				return true;
			}
		}

		return false;
	}

	private bool IsNodeInAccessibleRow(ScorcherNode aNode)
	{
		// From a non-bottom row only non-bottom nodes are accessible. From the bottom row, bottom
		// and top nodes are accessible but middle nodes are not.
		return (sharedData.CurrentNode.Row != ScorcherNode.ROW.bottom && aNode.Row != ScorcherNode.ROW.bottom)
				|| (sharedData.CurrentNode.Row == ScorcherNode.ROW.bottom && aNode.Row != ScorcherNode.ROW.middle);
	}

	public void BeginRush()
	{
		rushCollider.SetActive(true);
		rushCoroutine = StartCoroutine(Rush());
	}

	private IEnumerator Rush()
	{
		do
		{
			yield return null;
			currentTime += currentSpeed * NetTime.deltaTime;

			Vector3 newPosition = Vector3.Lerp(sharedData.PreviousNode.transform.position,
					sharedData.CurrentNode.transform.position, currentTime);

			if (exitingLava)
				HandleLavaExit(newPosition);

			transform.position = newPosition;
		} while(transform.position != sharedData.CurrentNode.transform.position);

		rushCoroutine = null;
		parentStateMachine.ReceiveMessage("Idle");
	}

	private void HandleLavaExit(Vector3 aNewPosition)
	{
		RaycastHit2D hit = Physics2D.Linecast(transform.position, aNewPosition, sharedData.HazardCollisionLayers);
		if (hit.collider == null)
		{
			// Once a step no longer crosses a hazard, the whole path is linecast from target back
			// to start to find where it meets the hazard, and fireballs launch at that point.
			hit = Physics2D.Linecast(sharedData.CurrentNode.transform.position, sharedData.PreviousNode.transform.position, sharedData.HazardCollisionLayers);
			exitingLava = false;
			sharedData.LaunchFireballs(hit.point);
			AudioController.PlayOneShot(exitLavaSound, transform.position);
		}

		// Clears the invincibility that DiveToNode sets. This runs on every step while exitingLava
		// is true.
		scorcherHealth.isInvincible = false;
	}

	private void AdjustCurrentSpeed(int aRange)
	{
		// Column changes use horizontalSpeed and same-column moves use verticalSpeed.
		currentSpeed = sharedData.PreviousNode.Column != sharedData.CurrentNode.Column ? horizontalSpeed : verticalSpeed;
		// Speed is divided by aRange when the move spans more than one column or row value. For
		// example, a column difference of 2 with aRange 2 halves it.
		if (Mathf.Abs((int)sharedData.CurrentNode.Column - (int)sharedData.PreviousNode.Column) > 1
				|| Mathf.Abs((int)sharedData.CurrentNode.Row - (int)sharedData.PreviousNode.Row) > 1)
			currentSpeed /= aRange;
	}

	public override void DoDisable()
	{
		base.DoDisable();

		foreach (Animator animator in sharedData.MasterAnimators)
			animator.SetTrigger("Idle");
		
		if (rushCoroutine != null)
		{
			StopCoroutine(rushCoroutine);
			rushCoroutine = null;
		}

		rushCollider.SetActive(false);
	}
}
