/*
 * Fires timed volleys of pooled egg projectiles from one or both sides of the queen body while an
 * attack window is open. Initialize fetches or builds a pool for each pouch and hides every
 * weakpoint. DoEnable picks the pouches for the current action variant and starts the volley
 * animation on all shared animators. StartAttack and StopAttack open and close the window that
 * DoAction checks, and they show or hide the chosen pouches' weakpoints. DoDisable closes the
 * window and empties the chosen list, so the next DoEnable starts from nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class QueenBodyEggVolley : State 
{
    #region Subclasses

    [System.Serializable]
    private class EggPouch
    {
        [SerializeField] private Transform container;
		[SerializeField] private GameObject weakpoint;
        [SerializeField] private SIDE side;
        [SerializeField] private GameObject prefab;
        [SerializeField] private float force;
		[SerializeField] private float fireRate;
		[Tooltip ("Amount of eggs to be launched in each volley (based on fire rate)")]
		[SerializeField] private float volleyAmount;
        [SerializeField] private float launchAngle;
        [SerializeField] private float angleVariance;
		[SerializeField] private Vector2 positionVariance;
        private ObjectPool pool;
        /// <summary>
        /// Seconds since this pouch last fired; DoAction adds frame time to it and sets it back to
        /// zero after each volley.
        /// </summary>
        private float currentTime;
        private bool active;

        public Transform Container { get { return container; } }
		public GameObject Weakpoint { get { return weakpoint; } }
        public SIDE Side { get { return side; } }
        public GameObject Prefab { get { return prefab; } }
        public float Force { get { return force; } }
		public float FireRate { get { return fireRate; } }
		public float VolleyAmount { get { return volleyAmount; } }
        public float LaunchAngle { get { return launchAngle; } }
        public float AngleVariance { get { return angleVariance; } }
		public Vector2 PositionVariance { get { return positionVariance; } }
        public ObjectPool Pool { get { return pool; } set { pool = value; } }
        public float CurrentTime { get { return currentTime; } set { currentTime = value; } }
        public bool Active { get { return active; } set { active = value; } }
    }

    #endregion

    #region Fields

    [SerializeField] private EggPouch[] eggPouches;
    /// <summary>
    /// Pouches chosen for the current variant. DoEnable only appends to it, so it relies on
    /// DoDisable having cleared it.
    /// </summary>
    private List<EggPouch> activePouches;
    private QueenExtension extension;

	private bool active;

	[Header("FMOD Events")]
	[FMODUnity.EventRef]
	[SerializeField] private string eggLaunchSound;

    #endregion
    #region Setup

    public override List<string> SetupTransitionKeys()
    {
        List<string> returnValue = new List<string>();

        returnValue.Add("Finished");

        return returnValue;
    }

    public override void Initialize()
    {
        base.Initialize();

        extension = GetComponent<QueenExtension>();        
        activePouches = new List<EggPouch>();

        foreach(EggPouch eggPouch in eggPouches)
        {
            // Reuses a pool the hive manager already holds for this prefab. A new pool object is
            // made only when it has none, sized by the prefab's own PoolableObject setting.
            eggPouch.Pool = HiveManager.Instance.GetPool(eggPouch.Prefab);

            if (eggPouch.Pool == null)
            {
                GameObject objectPool = new GameObject("Queen Egg Projectile Pool");
                eggPouch.Pool = objectPool.AddComponent<ObjectPool>();
                eggPouch.Pool.Initialize<Projectile>(eggPouch.Prefab, eggPouch.Prefab.GetComponent<PoolableObject>().poolSize);                
            }

			// Weakpoints start hidden, and only StartAttack shows them, for the pouches in play.
			eggPouch.Weakpoint.SetActive(false);
        }
    }

    #endregion

    public override void DoEnable()
    {
        base.DoEnable();

        // Variant 1 takes the left pouches, 2 the right ones and 3 all of them. Any other variant
        // leaves the list empty, so DoAction fires nothing and the weakpoint toggles reach no
        // pouch.
        switch(extension.CurrentAction.Variant)
        {
            case 1:
                foreach (EggPouch pouch in eggPouches)
                {
                    if (pouch.Side == SIDE.left)
                    {
                        activePouches.Add(pouch);
                    }
                }
                break;
            case 2:
                foreach (EggPouch pouch in eggPouches)
                {
                    if (pouch.Side == SIDE.right)
                    {
                        activePouches.Add(pouch);
                    }
                }
                break;
            case 3:
                foreach(EggPouch pouch in eggPouches)
                {
                    activePouches.Add(pouch);
                }
                break;
        }

        foreach(Animator animator in extension.SharedData.Animators)
        {
            // The variant also goes to the animators as the volley index, with parameter names
            // built from the extension's prefix.
            animator.SetInteger(extension.AnimationPrefix + "Volley-Index", extension.CurrentAction.Variant);
            animator.SetTrigger(extension.AnimationPrefix + "Volley-Activate");
        }
    }

	public void StartAttack()
	{
		active = true;
		EnableWeakpoints(true);
	}

    public override void DoAction()
    {
        base.DoAction();

		if (active)
		{
			foreach (EggPouch pouch in activePouches)
			{
				pouch.CurrentTime += NetTime.deltaTime;

				// The check is strictly greater, and the timer returns to zero rather than
				// dropping by FireRate. With FireRate 1 and frames of 0.4 s, the pouch fires on
				// the third frame at 1.2, and the extra 0.2 is dropped.
				if (pouch.CurrentTime > pouch.FireRate)
				{
					for (int volleyAmount = 0; volleyAmount < pouch.VolleyAmount; volleyAmount++)
					{
						// The flight direction is the base angle plus a spread draw.
						Fixed32 angleVariance = NetRandom.Spread((Fixed32)pouch.AngleVariance);
						Fixed32 angle = (Fixed32)pouch.LaunchAngle + angleVariance;

						FixedVector2 direction = FixedVector2.InDirection(angle * FixedMath.Deg2Rad);

						Projectile projectile = pouch.Pool.GetObjectComponent<Projectile>();
						projectile.gameObject.SetActive(true);

						Vector2 position = pouch.Container.position;
						// Spawn jitter uses the synced NetRandom so it matches between peers.
						position.x += (float)NetRandom.Range((Fixed32)(-pouch.PositionVariance.x), (Fixed32)pouch.PositionVariance.x);
						position.y += (float)NetRandom.Range((Fixed32)(-pouch.PositionVariance.y), (Fixed32)pouch.PositionVariance.y);
						projectile.transform.position = position;

                        // The sprite rotation is LaunchAngle plus a separate draw between -180 and
                        // 180, reusing the angle variable after the direction has been taken from
                        // it, so the egg's facing does not follow its flight path.
                        Fixed32 zRotation = NetRandom.Range((Fixed32)( - 180), (Fixed32)180);
                        angle = (Fixed32)pouch.LaunchAngle + zRotation;
						projectile.transform.rotation = Quaternion.AngleAxis((float)angle, Vector3.forward);

						// The root object of the queen is recorded as the shooter.
						projectile.shooter = transform.root.gameObject;

						// Launch runs before the force is added; the force is the pouch force
						// times the unit direction.
						projectile.Launch();
						projectile.Rigidbody.AddForce((Fixed32)pouch.Force * direction);

						// The launch sound plays once per egg and is skipped when no event is set.
						if (!string.IsNullOrEmpty(eggLaunchSound))
						{
							AudioController.PlayOneShot(eggLaunchSound, transform.position);
						}
					}

					pouch.CurrentTime = 0;
				}
			}
		}
    }

	public void StopAttack()
	{
		active = false;
		EnableWeakpoints(false);
	}

	/// <summary>
	/// Acts only on the chosen pouches, so weakpoints of pouches outside the current variant stay
	/// hidden.
	/// </summary>
	private void EnableWeakpoints(bool aEnable)
	{
		foreach (EggPouch pouch in activePouches)
		{
			pouch.Weakpoint.SetActive(aEnable);
		}
	}

    public override void DoDisable()
    {
        base.DoDisable();

		// Closes the window and hides the weakpoints before clearing the list, because
		// EnableWeakpoints walks that list.
		active = false;
		EnableWeakpoints(false);

        activePouches.Clear();
    }
}
