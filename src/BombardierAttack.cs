/*
 * Fires pooled projectiles from a stationary enemy for as long as its attack lasts. When the base
 * state starts an attack, ReadyAttack only fires the Attack animator trigger. BeginAttack then
 * runs ProcessAttack, which launches one projectile per FireRate seconds until EndAttack clears
 * attacking. One FMOD event instance, created in DoEnable, tracks the attack through its shoot
 * parameter: 0 on begin, 0.5 per shot and 1 on end. The instance is stopped on disable, on
 * destroy, or on a death that happens mid-attack.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BombardierAttack : StationaryEnemyAttack {
	[System.Serializable]
	public class LaunchAttributes {
		[SerializeField]
		GameObject prefab;

		public GameObject Prefab { get { return prefab; } }
		[SerializeField]
		float force;
		public float Force { get { return force; } }
		[SerializeField]
		float fireRate;
		public float FireRate { get { return fireRate; } }

        [SerializeField, Tooltip("Amount of verticality to randomly SUBTRACT from arc angle on shot")]
        float arcLow = 0.05f;

        public float ArcLow { get { return arcLow; } }

        [SerializeField, Tooltip("Amount of verticality to randomly ADD from arc angle on shot")]
        float arcHigh = 0.55f;
        public float ArcHigh { get { return arcHigh; } }

        ObjectPool pool;
		public ObjectPool Pool {
			get { return pool; }
			set { pool = value; }
		}

		/// <summary>
		/// Leaves Pool untouched, so Initialize picks the pool for whichever prefab is set at the
		/// moment it runs.
		/// </summary>
		public void Update(GameObject aPrefab, float aForce, float aFireRate) {
			prefab = aPrefab;
			force = aForce;
			fireRate = aFireRate;
		}
	}

	[SerializeField]
	Transform launchOrigin;
	[SerializeField]
	public LaunchAttributes launchAttributes;

	[SerializeField]
	Light shootLight;

    [SerializeField]
    [FMODUnity.EventRef]
    string shootSoundName;
    FMOD.Studio.EventInstance shootSound;

	// Use this for initialization
	public override void Initialize () {
		base.Initialize();

		// Reuses HiveManager's pool for this prefab if there is one. Otherwise it builds a new
		// pool sized by the prefab's PoolableObject.poolSize, so the prefab must carry that
		// component.
		launchAttributes.Pool = HiveManager.Instance.GetPool(launchAttributes.Prefab);
		if (launchAttributes.Pool == null)
		{
			GameObject poolHolder = new GameObject("Bombardier launch projectiles pool");
			launchAttributes.Pool = poolHolder.AddComponent<ObjectPool>();
			launchAttributes.Pool.Initialize<Projectile>(launchAttributes.Prefab, launchAttributes.Prefab.GetComponent<PoolableObject>().poolSize, false);
		}
	}

    public override void DoEnable()
    {
        base.DoEnable();
        shootSound = FMODUnity.RuntimeManager.CreateInstance(shootSoundName);
        AudioController.Start(shootSound, "shoot");
        NetRandom.LogFull("BombardierAttack start");
    }

	protected override void ReadyAttack () {
        NetRandom.LogFull("BombardierAttack:ReadyAttack");
        // Only starts the animation, and attacking is already true from the base class; no
        // projectile leaves until BeginAttack is called.
        stationarySharedData.Animator.SetTrigger ("Attack");
	}

	public void BeginAttack() {
        NetRandom.LogFull("BombardierAttack:BeginAttack @ " + NetTools.GetCurrentTime(stationarySharedData.Animator));
		// The loop checks attacking once per shot, so after EndAttack the current wait finishes
		// and no further projectile is launched.
		StartCoroutine(ProcessAttack());
        AudioController.SetParameterValue(shootSound, "shoot", 0);
        shootLight.enabled = true;
    }

	IEnumerator ProcessAttack() {
		while (attacking) {
			Projectile projectile = launchAttributes.Pool.GetObjectComponent<Projectile>();
            projectile.transform.position = launchOrigin.position;
			// Example with the default arc: a right axis of (1,0) and a positive x scale give
			// (-1,0), then y gets a random offset between -0.05 and 0.55. The result is not
			// renormalized after the offset.
			FixedVector2 direction = (FixedVector2)Vector3.Normalize (launchOrigin.right);
            if (transform.localScale.x > 0)
            {
                direction.x *= -1;
            }
            direction.y += NetRandom.Range((Fixed32)(-launchAttributes.ArcLow), (Fixed32)launchAttributes.ArcHigh);
            projectile.Launch ((Fixed32)launchAttributes.Force, direction, launchOrigin.gameObject);

			AudioController.Set3DAttributes(shootSound, FMODUnity.RuntimeUtils.To3DAttributes(transform.position));
            AudioController.SetParameterValue(shootSound, "shoot", 0.5f);

            yield return NetWaitFor.Seconds(this,launchAttributes.FireRate);            
		}
	}

	public void EndAttack() {
		// Clearing attacking also lets the base DoAction resume counting toward the next attack.
		attacking = false;
        AudioController.SetParameterValue(shootSound, "shoot", 1);
        shootLight.enabled = false;
    }

    public override void OnDeath()
    {
        // Outside an attack the sound is left running here and is only stopped later, on disable
        // or destroy.
        if (attacking)
        {
            EndAttack();
            UnloadFMODEvent();
        }
    }

    public override void DoDisable()
    {
        base.DoDisable();
        UnloadFMODEvent();
        EndAttack();
    }

    private void OnDestroy()
    {
        UnloadFMODEvent();
    }

    private void UnloadFMODEvent()
    {
        if (shootSound != null)
        {
            AudioController.Stop(shootSound, "shoot", 0, FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
    }
}
