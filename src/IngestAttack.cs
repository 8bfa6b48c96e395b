/*
 * Harvester state that opens the mouth, fires the Ingest trigger on every animator and checks
 * mouth collisions each frame. Ingest is handed to the mouth as its callback. Leaving the state
 * fires Digest and closes the mouth.
 */
using System.Collections.Generic;
using UnityEngine;

public class IngestAttack : State {
	[SerializeField]
	HarvesterMouth mouth;

	HarvesterSharedData sharedData;

	[SerializeField]
	int backpackDamage = 25;
	Health.DamageTYPE damageType = Health.DamageTYPE.acid;

	public override List<string> SetupTransitionKeys()
	{
		List<string> keyList = new List<string>();
		keyList.Add("Idle");
		keyList.Add("Died");
		return keyList;
	}

	public override void Initialize()
	{
		base.Initialize();
		sharedData = GetComponent<HarvesterSharedData>();
		mouth.Initialize(Ingest);
	}

	public override void DoEnable()
	{
		base.DoEnable();
		mouth.Enable(true);

		foreach (Animator animator in sharedData.Animators) {
			animator.SetTrigger("Ingest");
		}
	}

	public override void DoAction()
	{
		mouth.CheckForCollision();
	}

	void Ingest(GameObject aObject) {
		// Set before any layer check, so any object passed in, even one without Health, makes
		// HarvesterIdle.NextPattern pick a vomit action.
		sharedData.DidIngestObjects = true;

		if (aObject.layer == LayerMask.NameToLayer("Backpack"))
		{
            BackpackController backpackController = HiveManager.Instance.Backpack;
            // isIngested stops the backpack from being taken twice. The damage is applied first,
            // and the backpack is only parented to the mouth and hidden if it is not in death
            // afterwards.
            if (!backpackController.isIngested)
            {
                // disable backpack spawning so that the player doesn't respawn it
                HiveManager.Instance.LevelSharedData.EnablePlayerSpawning(false, false);

                // We don't do normal damage to avoid bursting particle
                backpackController.health.DoDamage(backpackDamage, gameObject, damageType, false, true, false);
                // In case the pickup degrades the backpack all the way down
                if (!backpackController.IsInDeath)
                {
                    aObject.transform.SetParent(mouth.Holder.transform);
                    backpackController.isIngested = true;
                    backpackController.PickedUp();
                    backpackController.gameObject.SetActive(false);
                }
            }
        }
		else if (aObject.layer == LayerMask.NameToLayer("Player"))
        {
            // Objects on the Player layer are expected to carry PlayerSharedData.
            PlayerSharedData player = aObject.GetComponent<PlayerSharedData>();
            if (!player.Health.isInvincible)
            {
                // A carried backpack is detached and fed back through Ingest, so it takes the
                // backpack branch before the player receives the flat 99999 acid damage.
                if (player.PlayerBackpack.HasBackpack)
                {
                    player.PlayerBackpack.DetachBackpack();
                    Ingest(HiveManager.Instance.Backpack.gameObject);
                }
                player.Health.DoDamage(99999, gameObject, damageType);
            }
		}
		else {
			// Any other object takes the same 99999 acid damage if it has Health, and objects
			// without Health are ignored.
			Health objHealth = aObject.GetComponent<Health>();
			if (objHealth != null) {
				objHealth.DoDamage(99999, gameObject, damageType);
			}
		}
	}

	public override void DoDisable()
	{
		base.DoDisable();

		foreach (Animator animator in sharedData.Animators) {
			animator.SetTrigger("Digest");
		}

		mouth.Enable(false);
	}
}
