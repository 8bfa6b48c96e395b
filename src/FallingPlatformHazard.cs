/*
 * Drops a platform while objects stand on it, and can raise it back when they leave. A
 * Modification component's onTrigger event feeds Trigger, which keeps a set of the objects
 * currently on the platform. An enter starts ProcessFalling when falling is allowed and not
 * already under way. The last exit starts Rise when doesRise is set. ProcessFalling plays effects,
 * may wait timeToFall, turns on OnCollision, then lowers the platform every frame while falling
 * stays true. Rise clears falling, which ends that loop, and moves the platform back to its
 * starting position. DisableFalling blocks further falls and sends a falling platform back up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class FallingPlatformHazard : MonoBehaviour
{
	[SerializeField]
	private GameObject platform;
	[SerializeField]
	private float timeToFall = 1;
	[SerializeField]
	private float fallSpeed = 1;
	[SerializeField]
	private float riseSpeed = 1;

	[SerializeField]
	private Animator debrisAnimator;
	[SerializeField]
	private ParticleSystem triggeredParticles;

	[SerializeField]
	public bool doesFallForever;

	[SerializeField]
	public bool doesRise;

	private bool falling;

	private bool recovering;

	private bool canFall = true;

	private Animator spriteAnimator;

	private OnCollision onCollision;

	private Vector3 originalPosition;

	private HashSet<GameObject> containedObjects;
	private void Start()
	{
		this.falling = false;
		this.recovering = false;

		this.spriteAnimator = this.platform.GetComponent<Animator>();

		Modification component = base.GetComponent<Modification>();

		if(component != null)
		{
			// Only a Modification on the same object is subscribed here; without one, Trigger is
			// reachable only through its public signature.
			component.onTrigger += new Modification.OnTrigger(this.Trigger);
		}

		// Captured before any movement; Rise climbs toward it and finally snaps the platform
		// exactly onto it.
		this.originalPosition = this.platform.transform.position;
		this.onCollision = this.platform.GetComponent<OnCollision>();

		if(this.onCollision != null)
		{
			// Collision behavior stays off until ProcessFalling turns it on, which happens after
			// the optional delay.
			this.onCollision.enabled = false;
		}
		this.containedObjects = new HashSet<GameObject>();
	}
	public void Trigger(GameObject aOther, bool aEnter = true)
	{
		if(aEnter)
		{
			if(!this.containedObjects.Contains(aOther))
			{
				// A repeated enter for the same object is stored once, so a single exit removes
				// it.
				this.containedObjects.Add(aOther);
			}

			if(this.canFall && !this.falling)
			{
				// If an object lands while the platform is rising, the new fall skips the
				// timeToFall delay, and clearing recovering lets a still-running Rise loop break.
				bool aDelayFall = !this.recovering;
				this.recovering = false;
				// This stops a Rise in progress so two coroutines never move the platform at once.
				base.StopAllCoroutines();
				base.StartCoroutine(this.ProcessFalling(aDelayFall));
			}
		}
		else
		{
			this.containedObjects.Remove(aOther);

			// The platform rises only after the last object leaves: with two objects aboard, one
			// leaving leaves the count at 1 and the fall continues.
			if(this.containedObjects.Count == 0 && this.doesRise && this.falling)
			{
				// This ends ProcessFalling before Rise starts; Rise also clears falling.
				base.StopAllCoroutines();
				base.StartCoroutine(this.Rise());
			}
		}
	}
	private IEnumerator ProcessFalling(bool aDelayFall)
	{
		if(this.spriteAnimator != null)
		{
			this.spriteAnimator.SetTrigger("Triggered");
		}
		// Debris plays only for a platform that never comes back.
		if(this.doesFallForever)
		{
			this.debrisAnimator.SetTrigger("Fell Debris");
		}
		ParticlesController.Play(this.triggeredParticles);
		this.falling = true;

		if(aDelayFall)
		{
			yield return NetWaitFor.Seconds(this, this.timeToFall);
		}

		if(this.onCollision != null)
		{
			this.onCollision.enabled = true;
		}
		if(this.doesFallForever)
		{
			if(this.spriteAnimator != null)
			{
				this.spriteAnimator.SetTrigger("Reset");
			}
			ParticlesController.StopAndClear(this.triggeredParticles);
		}
		// The tracked copy keeps x and z fixed at the fall's start while y decreases by fallSpeed
		// per second.
		Vector3 startingPosition = this.platform.transform.position;
		Vector3 vector = startingPosition;

		while(this.falling)
		{
			yield return null;
			vector.y -= this.fallSpeed * NetTime.deltaTime;
			this.platform.transform.position = vector;
		}
	}
	private IEnumerator Rise()
	{
		this.falling = false;
		this.recovering = true;

		// The loop climbs while the platform is below its original height, and stops early if
		// recovering has been cleared.
		while(this.originalPosition.y > this.platform.transform.position.y)
		{
			if(!this.recovering)
			{
				break;
			}

			yield return new WaitForEndOfFrame();
			// Translate works in the platform's own axes by default, so the climb follows its
			// local up.
			this.platform.transform.Translate(0f, this.riseSpeed * NetTime.deltaTime, 0f);
		}
		// The final snap removes any overshoot from the last step and also runs after an early
		// break.
		this.platform.transform.position = this.originalPosition;
		if(this.spriteAnimator != null)
		{
			this.spriteAnimator.SetTrigger("Reset");
		}
		this.recovering = false;
	}
	public void DisableFalling()
	{
		this.canFall = false;
		// Only a platform that is falling and not already rising is sent back; with canFall false,
		// Trigger starts no further falls.
		if(this.doesRise && this.falling && !this.recovering)
		{
			if(this.spriteAnimator != null)
			{
				this.spriteAnimator.ResetTrigger("Triggered");
			}
			base.StartCoroutine(this.Rise());
		}
	}
}
