/*
 * On entering the state, the backpack death is counted in each player's profile, in a platform
 * stat and possibly in the hive stats. The state then marks the backpack's health as dying, locks
 * its rigidbody and starts a chain of coroutines. AnimateDeath raises the backpack for up to
 * riseTime seconds and then waits on Explode. Explode spawns a pooled explosion after
 * explodeDelay, plays the death sound, drops gibs and hides the renderer. Afterwards the backpack
 * is marked dead and its collider is disabled. On a failed mission the camera anchor is cleared
 * and the level is told the mission failed, each after its own delay; otherwise the camera returns
 * to a player.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BackpackDeath : State
{
	[SerializeField]
	private float riseSpeed = 1.0f;
	[SerializeField]
	private float riseTime = 3.0f;
	[SerializeField]
	private GameObject[] gibs;
	[SerializeField]
	private GameObject explosionPrefab;
	[SerializeField]
	[FMODUnity.EventRef]
	[Header ("FMOD Events")]
	private string deathSoundName;
	[SerializeField]
	private float explodeDelay = 1.0f;

	[SerializeField]
	private float endMissionDelay = 2.0f;

	[SerializeField]
	private float retargetCameraDelay = 2.0f;

	[SerializeField]
	private PlayerStats.StatType deathStatType;

	private bool isDying;
	private BackpackController backpackController;
	private Animator animator;
	private float currentRiseTime;

	#region Setup

	/// <summary>
	/// Returns an empty list, so this state declares no transition keys.
	/// </summary>
	public override List<string> SetupTransitionKeys()
	{
		List<string> keys = new List<string>();

		return keys;
	}

	public override void Initialize()
	{
		base.Initialize();
		backpackController = GetComponent<BackpackController>();
		animator = GetComponent<Animator>();
	}

	public override void DoEnable()
	{
		base.DoEnable();

		// The death is added to every player's profile, not only the host's.
		foreach (PlayerDescription i_desc in GameInfoManager.Instance.AllPlayerDescriptions)
		{
			++i_desc.Profile.Stats.BackpackDeaths;
		}

		SteamStats.Instance.IncrementStat("deaths_Backpacks");

		// isDying is cleared again by ResetDying one second after the explosion.
		backpackController.health.isDying = true;

		backpackController.TurnOffIndicatorUI();

		// Listening is turned off and the rigidbody locked before AnimateDeath starts moving the
		// transform directly.
		backpackController.ModificationCheck.Listening = false;
		backpackController.Rigidbody.Locked = true;

		// Reset here so that every entry into the state gets the full riseTime again.
		currentRiseTime = 0f;

		animator.SetTrigger("Died");

		if (deathStatType == PlayerStats.StatType.backpackDeath)
		{
			HiveManager.Instance.StatsManager.backpackDeath++;
		}

		StartCoroutine(AnimateDeath());
	}

	#endregion

	private IEnumerator AnimateDeath()
	{
		// Time accumulates even on frames where something blocks the way up, so a blocked backpack
		// still explodes on schedule; ingestion ends the rise at once. Example: riseSpeed 1 and
		// riseTime 3 give at most 3 units of rise.
		while (currentRiseTime < riseTime && backpackController.isIngested == false)
		{
			RaycastHit2D hit;
			if(backpackController.Rigidbody.CheckDirection(DIRECTION.up, 1.0f, out hit) == false)
			{
				transform.Translate (Vector3.up * (riseSpeed * NetTime.deltaTime));
			}

			currentRiseTime += NetTime.deltaTime;
			yield return null;
		}

		// Waiting on Explode means the dead flag and the collider change only happen after
		// explodeDelay and the explosion.
		yield return StartCoroutine(Explode());

		backpackController.health.isDead = true;
		backpackController.BackpackCollider.enabled = false;

		if (HiveManager.Instance.GameUI != null)
		{
			HiveManager.Instance.GameUI.BackpackHealthUI.DisplayUI = false;
		}

		if(HiveManager.Instance.IsMissionFailed)
		{
			// Both coroutines run side by side: the anchor is cleared after retargetCameraDelay
			// and the failure message is sent after endMissionDelay.
			StartCoroutine(RetargetCamera());
			StartCoroutine(EndMission());
		}
		else
		{
			// Online, the camera is moved to a player only if it is anchored on this backpack;
			// offline, it is always moved.
			if(draterex.Status.isOnline)
			{
				if(GameInfoManager.Instance.MainCameraSharedData.Anchor == this.gameObject)
				{
					GameInfoManager.Instance.MainCameraSharedData.ChangeAnchorToPlayer();
				}
			}
			else
			{
				GameInfoManager.Instance.MainCameraSharedData.ChangeAnchorToPlayer();
			}

			//reset position so when it is picked up again, spawning the selectors will be above it instead of below
			transform.position = Vector3.zero;
		}
	}

	private IEnumerator RetargetCamera()
	{
		yield return NetWaitFor.Seconds(this, retargetCameraDelay);
		GameInfoManager.Instance.MainCameraSharedData.Anchor = null;
	}

	private IEnumerator Explode()
	{
		yield return NetWaitFor.Seconds(this, explodeDelay);

		PerformExplosion();

		AudioController.PlayOneShot(deathSoundName, transform.position);
		backpackController.UnloadFMODEvent();

		if(gibs != null)
		{
			LootDropper.Instance.DropObjects(transform.position, gibs);
		}

		//disable model
		GetComponent<Renderer>().enabled = false;

		// Started rather than yielded, so Explode returns without waiting the extra second.
		StartCoroutine(ResetDying());
	}

	private IEnumerator ResetDying()
	{
		yield return NetWaitFor.Seconds(this, 1.0f);

		backpackController.health.isDying = false;
	}

	private IEnumerator EndMission()
	{
		yield return NetWaitFor.Seconds(this, endMissionDelay);

		// The failure message is sent only when LevelSharedData exists.
		if (HiveManager.Instance.LevelSharedData != null)
		{
			HiveManager.Instance.LevelStateMachine.ReceiveMessage("MissionFailed");
		}
	}

	private void PerformExplosion()
	{
		// Nothing is spawned if no prefab is assigned or if the pool lookup returns null.
		if (explosionPrefab != null)
		{
			ObjectPool pool = HiveManager.Instance.GetPool(explosionPrefab);
			if (pool != null)
			{
				Explosion explosion = pool.GetObjectComponent<Explosion>();
				explosion.gameObject.transform.position = this.gameObject.transform.position;
				explosion.Detonate();
			}
		}
	}
}
