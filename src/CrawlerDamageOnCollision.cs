/*
 * Deals damage once to the bug's current target when that target enters this object's collider,
 * polling NetTriggerHelper in Update instead of using trigger callbacks. Initialize must run
 * before Update to set the bug and create the helper. hitTarget blocks further damage until
 * OnEnable or ClearTargets resets it.
 */
using UnityEngine;

public class CrawlerDamageOnCollision : MonoBehaviour 
{
	[SerializeField] private int damageAmount;
	[SerializeField] private LayerMask collisionLayers;
	[SerializeField] private Health.DamageTYPE damageType = Health.DamageTYPE.phys;

	private Bug bug;

	private bool hitTarget;
	private NetTriggerHelper triggerHelper;
	private Collider2D objectCollider;

	public void Initialize(Bug aBug) 
	{
		bug = aBug;
		// The helper and collider are created only once; calling Initialize again just swaps the
		// bug.
		if (triggerHelper == null) {
			triggerHelper = new NetTriggerHelper(collisionLayers, 4);
			objectCollider = GetComponent<Collider2D>();
		}
	}

	void OnEnable() 
	{
		hitTarget = false;
	}

	void Update() {
		// replace simple OnTriggerEnter2D() with the more general NetTriggerHelper
		if (!hitTarget) {
			int count = triggerHelper.UpdateFor(objectCollider);
			
			if (count > 0) {
				count = triggerHelper.FindEntering();
				for (int i = 0; i < count; i++) {
					SyncTriggerEnter2D(triggerHelper.entering[i]);
				}
			}
		}
	}

	private void SyncTriggerEnter2D(Collider2D aOther)
	{
		// Colliders other than the bug's target are ignored.
		if (aOther.gameObject == bug.Target)
		{
			Health targetHealth = aOther.gameObject.GetComponent<Health>();

			if (targetHealth != null)
			{
				targetHealth.DoDamage(damageAmount, gameObject, damageType);
				hitTarget = true;
			}
		}
	}

	public void ClearTargets() 
	{
		hitTarget = false;
		triggerHelper.Clear();
	}
}
