/*
 * Runs the flame attack. On enable it passes the current action's Variant to the animators and
 * triggers Flame Sweep. BeginFlameAttack and EndFlameAttack then start and stop a coroutine that
 * fires pooled projectiles from flameOrigin at the chosen entry's fire rate. Variant indexes
 * flameTypes, so the array order must match the animator's Flame Type values. One FMOD instance is
 * created at initialization and reused: its shoot parameter is set to 0.5 on each shot and 1.5
 * when the attack ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlameSweepAttack : State
{
	public enum FLAME_TYPE
	{
		sweep,
		line
	}

	[Serializable]
	private class FlameAttributes
	{
		[SerializeField] private FLAME_TYPE type;
		public FLAME_TYPE Type { get { return type; } }

		[SerializeField] private GameObject prefab;
		public GameObject Prefab { get { return prefab; } }

		[SerializeField] private float force;
		public float Force { get { return force; } }

		[SerializeField] private float fireRate;
		public float FireRate { get { return fireRate; } }
		
		private ObjectPool pool;
		public ObjectPool Pool { get { return pool; } set { pool = value; } }
	}

	[SerializeField]
	private Transform flameOrigin;
	[SerializeField]
	private FlameAttributes[] flameTypes;
	[SerializeField]
	private GameObject weakpoint;

	private ScorcherSharedData sharedData;
	private Coroutine attackCoroutine;

	[FMODUnity.EventRef][SerializeField]
	[Header("FMOD Events")]
	private string flameSoundName;
	private FMOD.Studio.EventInstance flameShootSound;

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

		for (int flameIndex = 0; flameIndex < flameTypes.Length; flameIndex++)
		{
			FlameAttributes flameAttributes = flameTypes[flameIndex];

			// A pool already registered with the hive manager for this prefab is reused. Otherwise
			// a new pool object is created, sized by the prefab's PoolableObject poolSize, so the
			// prefab needs that component.
			flameAttributes.Pool = HiveManager.Instance.GetPool(flameAttributes.Prefab);
			if (flameAttributes.Pool == null)
			{
				GameObject poolObject = new GameObject(string.Format("Scorcher {0} projectile pool", flameAttributes.Type));
				flameAttributes.Pool = poolObject.AddComponent<ObjectPool>();
				flameAttributes.Pool.Initialize<Projectile>(flameAttributes.Prefab, flameAttributes.Prefab.GetComponent<PoolableObject>().poolSize);
			}
		}

		flameShootSound = FMODUnity.RuntimeManager.CreateInstance(flameSoundName);
		AudioController.Start(flameShootSound, "shoot", 0, new FMOD.ATTRIBUTES_3D() );
	}

	public override void DoEnable()
	{
		base.DoEnable();

		foreach (Animator animator in sharedData.MasterAnimators)
		{
			animator.SetInteger("Flame Type", sharedData.CurrentAction.Variant);
			animator.SetTrigger("Flame Sweep");
		}
	}

	public override void DoAction()
	{
		base.DoAction();
	}

	public void BeginFlameAttack()
	{
		weakpoint.SetActive(true);
		attackCoroutine = StartCoroutine(Attack());
	}

	private IEnumerator Attack()
	{
		FlameAttributes flameAttributes = flameTypes[sharedData.CurrentAction.Variant];

		while (true)
		{
			// The wait comes before each shot, so the first projectile appears one FireRate after
			// BeginFlameAttack.
			yield return NetWaitFor.Seconds(this, flameAttributes.FireRate);

			AudioController.Set3DAttributes(flameShootSound, FMODUnity.RuntimeUtils.To3DAttributes(transform.position));
			AudioController.SetParameterValue(flameShootSound, "shoot", 0.5f);

			Projectile projectile = flameAttributes.Pool.GetObjectComponent<Projectile>();
			projectile.transform.position = flameOrigin.position;

			Vector3 direction = Vector3.Normalize(flameOrigin.right);
			// Mirrors the x direction when localScale.x is negative. For example, (1,0) with scale
			// -1 becomes (-1,0), which gives an angle of 180 degrees below.
			direction.x *= Mathf.Sign(transform.localScale.x);

			float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
			projectile.transform.Rotate(Vector3.forward, angle);

			projectile.Launch(flameAttributes.Force, direction, flameOrigin.gameObject);
		}
	}

	public void EndFlameAttack()
	{
		if (attackCoroutine != null)
			StopCoroutine(attackCoroutine);

		weakpoint.RepoolChildrenRecursively();
		weakpoint.SetActive(false);

		AudioController.SetParameterValue(flameShootSound, "shoot", 1.5f);

		attackCoroutine = null;
	}

	public override void DoDisable()
	{
		base.DoDisable();

		// Ending here means leaving the state always stops firing and hides the weakpoint, even if
		// EndFlameAttack was not called first.
		EndFlameAttack();
	}

	void OnDestroy()
	{
		UnloadFMODEvent();
	}

	void UnloadFMODEvent()
	{
		if (flameShootSound != null)
		{
			AudioController.Stop(flameShootSound, "shoot");
		}
	}
}
