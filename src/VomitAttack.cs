/*
 * Lets the harvester throw up what it swallowed. DoEnable plays the vomit animation when the
 * shared data says objects were ingested; otherwise it returns to Idle at once. Vomit, called from
 * outside, spits an ingested backpack out at a random angle and, if the harvester still has
 * health, launches a spread of pooled projectiles from the opening. A coroutine then waits a
 * second before ending the backpack's ingested state and enabling player spawning again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VomitAttack : State 
{
    #region Fields

	[SerializeField] private Transform opening;

	[SerializeField] private VomitAttributes vomitAttributes;

    private HarvesterSharedData sharedData;
    private MasterAnimator masterAnimator;

    #endregion

    #region Setup

    public override List<string> SetupTransitionKeys()
    {
        List<string> returnValue = new List<string>();

        returnValue.Add("Idle");
        returnValue.Add("Died");

        return returnValue;
    }

	public override void Initialize ()
	{
		base.Initialize ();

        sharedData = GetComponent<HarvesterSharedData>();
        masterAnimator = GetComponent<MasterAnimator>();

        GameObject poolObject = new GameObject(string.Format("Harvester vomit projectile pool"));
        vomitAttributes.Pool = poolObject.AddComponent<ObjectPool>();
        // The pool is sized to ObjectAmount, exactly one vomit's worth of projectiles.
        vomitAttributes.Pool.Initialize<Projectile>(vomitAttributes.Prefab, vomitAttributes.ObjectAmount);
	}

    #endregion

    public override void DoEnable()
    {
        base.DoEnable(); 
        
        // Sets the music's boss parameter on every entry, before checking whether there is
        // anything to vomit.
        AudioController.MusicEvent.setParameterValue("Boss", 1);

        if (sharedData.DidIngestObjects)
        {            
            if (masterAnimator.animators != null)
            {
                foreach (Animator animator in masterAnimator.animators)
                {
                    animator.SetTrigger("Vomit");
                }
            }

            // The flag is used up here, so the next entry without new ingestion goes straight to
            // Idle.
            sharedData.DidIngestObjects = false;
        }
        else
        {
            parentStateMachine.ReceiveMessage("Idle");
        }
    }

	public void Vomit ()
	{
        BackpackController backpack = HiveManager.Instance.Backpack;

		if (backpack != null && backpack.isIngested)
		{
			// Unparenting and reactivating come before the move, so the position is set on the
			// freed object.
			backpack.transform.SetParent(null);
			backpack.gameObject.SetActive(true);
			backpack.transform.position = opening.transform.position;
            
			// Example: an Angle of 90 with an AngleVariance of 20 throws the backpack somewhere
			// between 70 and 110 degrees, where 0 points along positive x.
			float angleVariance = NetRandom.Range(-vomitAttributes.AngleVariance, vomitAttributes.AngleVariance);
			float angle = vomitAttributes.Angle + angleVariance;

			Vector3 direction = new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad), 0f);

            backpack.Dropped(direction * vomitAttributes.Force, false, false);

			// isIngested stays true until the aftermath coroutine clears it a second later.
			backpack.StateMachine.ReceiveMessage("Idle");

            StartCoroutine(VomitBackpackAftermath());
		}

        // A dead harvester still releases the backpack but launches no projectiles.
        if (sharedData.Health.health > 0)
        {
            for (int i = 0; i < vomitAttributes.ObjectAmount; i++)
            {
                Fixed32 angleVariance = NetRandom.Spread((Fixed32)vomitAttributes.AngleVariance);
                Fixed32 angle = (Fixed32)vomitAttributes.Angle + angleVariance;

                FixedVector2 direction = FixedVector2.InDirection(angle * FixedMath.Deg2Rad);

                Projectile projectile = vomitAttributes.Pool.GetObjectComponent<Projectile>();
                projectile.gameObject.SetActive(true);
                projectile.transform.position = opening.transform.position;
                projectile.shooter = transform.root.gameObject;

                projectile.Launch();
                // Launch runs before the force, which is the unit direction times Force.
                projectile.Rigidbody.AddForce(direction * (Fixed32)vomitAttributes.Force);
            }
        }        
	}

	/*
	Processes the after effect of the backpack vomit attack. Checks if it should enter the player.
	*/
    private IEnumerator VomitBackpackAftermath()
    {
        yield return NetWaitFor.Seconds(this, 1f);
        
        //Snap back player
        if (Singleton<GameInfoManager>.Instance.PlayerDescriptionCount == 1)
            HiveManager.Instance.Backpack.StateMachine.ReceiveMessage("Hover");
        
        // Cleared only after the one second wait, whether or not the hover message was sent.
        HiveManager.Instance.Backpack.isIngested = false;
        
        HiveManager.Instance.LevelSharedData.EnablePlayerSpawning(true, false);
    }
   
    public void Cleanup()
    {
        vomitAttributes.Pool.Cleanup();
    }

    #region Subclasses

    [System.Serializable]
    private class VomitAttributes
    {
        [SerializeField] private GameObject prefab;
        [SerializeField] private int objectAmount;
        [SerializeField] private float angle;
        [SerializeField] private float angleVariance;
        [SerializeField] private float force;

        private ObjectPool pool;

        public GameObject Prefab { get { return prefab; } }
        public int ObjectAmount { get { return objectAmount; } }
        public float Angle { get { return angle; } }
        public float AngleVariance { get { return angleVariance; } }
        public float Force { get { return force; } }
        public ObjectPool Pool { get { return pool; } set { pool = value; } }
    }

    #endregion
}
