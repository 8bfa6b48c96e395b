/*
 * Launches pooled egg projectiles from each unshielded egg pouch of the caretaker. Initialize
 * finds or creates the projectile pool. DoEnable collects the unshielded pouches and shakes the
 * animators, or falls back to Idle when no pouch is unshielded. BeginEggLaunchAttack then starts a
 * loop that fires volleys until DoDisable stops it through EndAttack.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EggLaunchAttack : State
{
	/// <summary>
	/// Launch settings set in the inspector; Pool is not serialized and is filled in by Initialize.
	/// </summary>
	[Serializable]
	private class LaunchAttributes
	{
		[SerializeField]
		private GameObject prefab;
		[SerializeField]
		private float force;
		/// <summary>
		/// Used as the wait in seconds between rounds, so a larger value fires less often.
		/// </summary>
		[SerializeField]
		private float fireRate;
		/// <summary>
		/// Compared against an int counter, so a fraction rounds up: 2.5 fires three eggs per
		/// pouch.
		/// </summary>
		[SerializeField][Tooltip("Amount of eggs to be launched in each volley (based on fire rate)")]
		private float volleyAmount;
		private ObjectPool pool;

		public GameObject Prefab { get { return prefab; } }
		public float Force { get { return force; } }
		public float FireRate { get { return fireRate; } }
		public float VolleyAmount { get { return volleyAmount; } }
		public ObjectPool Pool { get { return pool; } set { pool = value; } }
	}


	[SerializeField][FMODUnity.EventRef][Header("FMOD Events")]
	private string eggLaunchSound;

	[SerializeField]
	private LaunchAttributes launchAttributes;
	private CaretakerEggPouch[] activePouches;
    private CaretakerSharedData sharedData;
	private Coroutine launchCoroutine;

	public override List<string> SetupTransitionKeys ()
	{
		List<string> transitionList = new List<string>();
		transitionList.Add("Idle");
		return transitionList;
	}
	
	public override void Initialize()
	{
		base.Initialize();

		sharedData = GetComponent<CaretakerSharedData>();

		// Setup Shot Pool and Type of Projectile Launched
		launchAttributes.Pool = HiveManager.Instance.GetPool(launchAttributes.Prefab);
		
		// When no shared pool is registered for the prefab, a new one is built on its own
		// GameObject and sized by the prefab's PoolableObject poolSize.
		if(launchAttributes.Pool == null)
		{
            // Create a pool since it doesn't exist
            GameObject parent = new GameObject("Caretaker Egg Projectile Pool");
            launchAttributes.Pool = parent.AddComponent<ObjectPool>();
			
			launchAttributes.Pool.Initialize<Projectile>(launchAttributes.Prefab, launchAttributes.Prefab.GetComponent<PoolableObject>().poolSize, false);
		}
		
	}

	public override void DoEnable ()
	{
		base.DoEnable ();
		
		// Shield state is read only here, so a pouch that changes shield state later keeps its
		// role until the next enable.
		activePouches = Array.FindAll(sharedData.EggPouches, p => !p.Shielded);
		
		if(activePouches != null && activePouches.Length > 0)
		{
			foreach (var animator in sharedData.Animators)
			{
				animator.SetTrigger("Shake");
			}
		}
		else StartCoroutine(InactiveReturn());
	}

	private System.Collections.IEnumerator InactiveReturn()
	{
		// Idle is sent one frame later instead of from inside DoEnable.
		yield return new WaitForEndOfFrame();
		parentStateMachine.ReceiveMessage("Idle");
	}
	
	public void BeginEggLaunchAttack()
	{
		launchCoroutine = StartCoroutine(ProcessAttack());
	}

	private System.Collections.IEnumerator ProcessAttack()
	{
		if(activePouches.Length > 0)
		{
			while(true)
			{
				// Each round, every active pouch fires VolleyAmount eggs: two pouches with
				// VolleyAmount 3 give six eggs, followed by one sound and one FireRate wait.
				foreach (var pouch in activePouches)
				{
					for (int i = 0; i < launchAttributes.VolleyAmount; i++)
					{
						// The flight direction is the pouch angle plus a random offset within plus
						// or minus AngleVariance degrees, converted to radians for the unit
						// vector.
						Fixed32 angleVariance = NetRandom.Range((Fixed32)(-pouch.AngleVariance), (Fixed32)pouch.AngleVariance);
						Fixed32 newAngle = pouch.Angle + angleVariance;
						FixedVector2 direction = FixedVector2.InDirection(newAngle * FixedMath.Deg2Rad);

						// Fire the shot
						Projectile projectile = launchAttributes.Pool.GetObjectComponent<Projectile>();
						projectile.gameObject.SetActive(true); // activate so that the PoolableObject gets initialized.
						Vector2 eggPosition = pouch.transform.position;
						eggPosition.x += NetRandom.Range(-pouch.PositionVariance.x, pouch.PositionVariance.x);
						eggPosition.y += NetRandom.Range(-pouch.PositionVariance.y, pouch.PositionVariance.y);
						projectile.transform.position = eggPosition;
						// The visual rotation is rerolled over a full turn and does not depend on
						// the flight direction above.
						angleVariance = NetRandom.Range((Fixed32)(-180), (Fixed32)180); // use complete random angle for egg rotation
						newAngle = pouch.Angle + angleVariance;
						projectile.transform.rotation = Quaternion.AngleAxis((float)newAngle, Vector3.forward);

						projectile.Launch();
						projectile.Rigidbody.AddForce(direction * launchAttributes.Force);
					}
				}
				if(!string.IsNullOrEmpty(eggLaunchSound))
					AudioController.PlayOneShot(eggLaunchSound, transform.position);
				yield return NetWaitFor.Seconds(this, launchAttributes.FireRate);
			}
		}
		
		yield return null;
	}
	
	private void EndAttack()
	{
		if(launchCoroutine != null)
		{
			StopCoroutine(launchCoroutine);
			launchCoroutine = null;
		}
	}
	
	public override void DoDisable ()
	{
		base.DoDisable();
		EndAttack();
	}
}
