/*
 * A chest that, when activated, grants a relic to each player or to the team, records stats, lifts
 * the relic and beams it out. A mini-chest variant spits out goo loot instead. Initialize runs
 * once, from Start or from an earlier direct call, to register an offscreen marker and choose the
 * treasure. Activate takes one of two paths. The relic path runs ShowTreasure, then BeamOutRelic
 * and StartBeam. The mini path runs OpenMiniChest, SpawnLoot and MiniChestFade. Spawned loot sits
 * on the Corpse layer briefly before moving to Pickup; OnDestroy finishes that switch for pending
 * loot and removes the beam effect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Chest/bag of booty with upgrade inside
/// </summary>

public class TreasureChest : MonoBehaviour {

	[FMODUnity.EventRefAttribute]
	[Header("FMOD Events")]
	[SerializeField]
	string openChestSound;
	[SerializeField]
	[FMODUnity.EventRefAttribute]
	string openChestMiniSound;

	[SerializeField]
	float timeBeforeBeamOut = 3f;
	[SerializeField]
	bool doesBeamOut = true;

	[SerializeField]
	bool randomizeTreasure;
	[SerializeField]
	GameObject treasure;
	[SerializeField]
	GameObject[] gooPrefabs;
	[SerializeField]
	int gooToSpawn;
	[SerializeField]
	float timeBetweenSpawn;

	[SerializeField]
	GameObject beamOut;
	[SerializeField]
	Light chestLight;

	/// <summary>
	/// The horizontal loot force is drawn between -x and x; the upward force is drawn between y-50
	/// and y. With the defaults, that is -100 to 100 sideways and 250 to 300 up.
	/// </summary>
	Vector2 lootSpawnForce = new Vector2(100f, 300f);

	[SerializeField]
	GameObject specialVolume;

	[SerializeField]
	bool isMiniChest;

	[SerializeField]
	Animator animator;

	[SerializeField]
	OffscreenMarkerIndicator uiIndicator;

	BeamOut beamout;
	RelicData relicData;
	GameObject currentTreasure;
	/// <summary>
	/// Holds loot still on the Corpse layer; ActivateLoot removes each entry once it becomes a
	/// Pickup.
	/// </summary>
	List<GameObject> spawnedLoot;

	bool opened;
	/// <summary>
	/// Guards Initialize, so only its first call has any effect.
	/// </summary>
	bool initialized;

	public bool Opened { get { return this.opened; } }
	void Start () {
		Initialize();
	}

	/// <summary>
	/// A treasure passed in replaces the inspector one. With none passed, randomizeTreasure picks a
	/// random relic; otherwise the serialized treasure stays. Calling this before Start lets a
	/// caller choose the treasure, because Start's own call then does nothing.
	/// </summary>
	public void Initialize(GameObject aTreasure = null) {
		if (!this.initialized) {
			this.initialized = true;

			if (this.uiIndicator.Target != null) {
				// The returned key is kept so ShowTreasure or MiniChestFade can remove the marker
				// later.
				this.uiIndicator.Key = HiveManager.Instance.GameUI.OffscreenMarkerController.AddSonarMarker(this.uiIndicator.Target, this.uiIndicator.Icon);
			}

			if (aTreasure == null) {
				if (this.randomizeTreasure) {
					this.treasure = HiveManager.Instance.RelicSupplier.GetRandomRelic();
				}
			} else this.treasure = aTreasure;
		}
	}

	public void Activate() {
		// A non-null currentTreasure means the relic was already spawned. A second Activate then
		// falls through to the mini-chest branch or the error log instead of spawning a duplicate.
		if (this.treasure != null && this.currentTreasure == null) {
			this.opened = true;
			if (this.animator == null) {
				this.animator = GetComponent<Animator>();
			}
			this.animator.SetTrigger("Open");
				this.currentTreasure = Instantiate(this.treasure, transform.position, Quaternion.identity) as GameObject;
				this.relicData = this.currentTreasure.GetComponent<RelicData>();
				// Parenting keeps the relic attached to the chest while it rises.
				this.currentTreasure.transform.parent = this.transform;

			// A team-scoped relic adds its stat to each player but applies its bonus once through
			// HiveManager. Any other scope applies the bonus to each player separately.
			bool lTeamScope = this.relicData.StatScope == STAT_SCOPE.team;
			HiveManager.Instance.StatsManager.IncrementRelicsCollected();
			foreach (PlayerDescription lDescription in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions) {
					lDescription.Player.GetComponent<PlayerStats>().AddStat(this.relicData.RelicStat, false, relicData.CodexID);
				if (!lTeamScope) {
					lDescription.Player.GetComponent<PlayerBonusController>().ApplyBonus(this.relicData);
				}
			}
			if (lTeamScope) {
				HiveManager.Instance.ApplyBonus(this.relicData);
			}

			// Stat Tracking
			SteamStats.Instance.IncrementStat("collected_Relics", 1);
			SteamStats.Instance.IncrementStat(SteamStats.GetStatName(SteamStats.STAT_TYPE.relic, relicData.RelicID, false, 0), 1);

			string lStatName = SteamStats.GetStatName(SteamStats.STAT_TYPE.relic, relicData.RelicID, false, 0);

			// The stat name computed for the relic is checked against the global list of
			// collectible relics.
			SteamAchievements.Instance.globalStats.ListCheck(lStatName, SteamAchievements.Instance.globalStats.collectibleRelics);

			// Store in Upgrade List
			HiveManager.Instance.GameUI.PauseUI.AddRelic(this.relicData);

			AudioController.PlayOneShot(this.openChestSound, this.transform.position);
			StartCoroutine(this.ShowTreasure());
		} else if (this.isMiniChest) {
			AudioController.PlayOneShot(this.openChestMiniSound, this.transform.position);
			StartCoroutine(this.OpenMiniChest());
		} else Debug.LogError("Treasure is null, or currentTreasure has been assigned too early");
	}

	IEnumerator OpenMiniChest() {
		this.opened = true;

		this.animator.SetTrigger("Open");
		// After half a second the light dims and loot starts spawning alongside the fade
		// countdown.
		yield return NetWaitFor.Seconds(this, 0.5f);
		this.chestLight.intensity = .5f;
		StartCoroutine(this.SpawnLoot());
		StartCoroutine(this.MiniChestFade());
	}

	IEnumerator ShowTreasure() {
		if (this.uiIndicator.Target != null) {
			HiveManager.Instance.GameUI.OffscreenMarkerController.RemoveSonarMarker(this.uiIndicator.Key);
		}

		// The relic rises one unit over about one second of NetTime. The last position set uses an
		// lTime just under 1, so it stops slightly short of the full unit.
		Vector3 localPosition = this.currentTreasure.transform.position;
		Vector3 newDestinationPosition = localPosition;
		newDestinationPosition.y += 1f;
		float lTime = 0;
		while (lTime < 1f) {
			this.currentTreasure.transform.position = Vector3.Lerp(localPosition, newDestinationPosition, lTime);
			lTime += NetTime.deltaTime;
			yield return null;
		}

		if (this.specialVolume != null) {
			this.specialVolume.SetActive(true);
		}

		StartCoroutine(BeamOutRelic());
		// Loot spawns here only when gooToSpawn is positive; the mini path calls SpawnLoot
		// regardless, where zero just leaves an empty list.
		if (gooToSpawn > 0) {
			StartCoroutine(this.SpawnLoot());
		}
	}

	IEnumerator SpawnLoot() {
		// Each call replaces the list, so OnDestroy sees only loot from the latest spawn run.
		this.spawnedLoot = new List<GameObject>();

		for (int i = 0; i < this.gooToSpawn; ++i) {
			// The wait comes before each spawn, so the first loot appears one interval after the
			// call.
			yield return NetWaitFor.Seconds(this, timeBetweenSpawn);
			ObjectPool lootPool = HiveManager.Instance.GetPool(gooPrefabs[NetRandom.Range(0, gooPrefabs.Length)]);
            // When no pool exists for the chosen prefab, that spawn is skipped, but the loop still
            // counts it.
            if (lootPool != null) {
                GameObject spawnedObject = lootPool.SpawnObject();
                spawnedObject.SetActive(true);
                this.spawnedLoot.Add(spawnedObject);
                // Loot starts on the Corpse layer; ActivateLoot moves it to Pickup 0.2 seconds
                // later.
                spawnedObject.layer = LayerMask.NameToLayer("Corpse");
                spawnedObject.transform.position = transform.position;
                Fixed32 lsf_x = (Fixed32)lootSpawnForce.x;
				Fixed32 lsf_y = (Fixed32)lootSpawnForce.y;
				FixedVector2 force = new FixedVector2(NetRandom.Range(-lsf_x, lsf_x), NetRandom.Range(lsf_y - 50, lsf_y));
                LootManager.GetRigidbody(spawnedObject).AddForce(force);
                StartCoroutine(this.ActivateLoot(spawnedObject));
            }
        }
	}

	IEnumerator ActivateLoot(GameObject aObject) {
		yield return NetWaitFor.Seconds(this, 0.2f);
		aObject.layer = LayerMask.NameToLayer("Pickup");
		this.spawnedLoot.Remove(aObject);
	}

	IEnumerator BeamOutRelic() {
		// After timeBeforeBeamOut (3 seconds by default), the beam starts. With doesBeamOut off,
		// the relic is never destroyed and the chest never gets its Fade trigger.
		yield return NetWaitFor.Seconds(this, timeBeforeBeamOut);
		if (doesBeamOut) {
			GameObject beam = Instantiate(beamOut, currentTreasure.transform.position, Quaternion.identity) as GameObject;
			this.beamout = beam.GetComponent<BeamOut>();
			this.beamout.ColorizeBeamEffects(this.relicData.BeamOutMaterial, relicData.BeamOutColor);
			StartCoroutine(this.StartBeam(this.beamout));
		}
	}

	IEnumerator StartBeam(BeamOut aBeamout) {
		// The relic is destroyed one second after the beam object appears, with the light dimmed
		// at the same moment.
		yield return NetWaitFor.Seconds(this, 1f);


		aBeamout.StartBeamOut(null, -1f);
		this.chestLight.intensity = .5f;
		Destroy(this.currentTreasure);

		animator.SetTrigger("Fade");
	}

	IEnumerator MiniChestFade() {
		if (this.uiIndicator.Target != null) {
			HiveManager.Instance.GameUI.OffscreenMarkerController.RemoveSonarMarker(this.uiIndicator.Key);
		}

		yield return NetWaitFor.Seconds(this, 3f);
		// The mini chest fades 3 seconds after its marker is removed.
		this.animator.SetTrigger("Fade");
	}

	void OnDestroy() {
		// Loot still on the Corpse layer is switched to Pickup so it stays collectable once the
		// chest is gone; entries already destroyed are skipped.
		if (this.spawnedLoot != null) {
			foreach (GameObject lObject in this.spawnedLoot) {
				if (lObject != null) {
					lObject.layer = LayerMask.NameToLayer("Pickup");
				}
			}

			this.spawnedLoot.Clear();
		}

		// The beam object was instantiated without a parent, so it has to be destroyed here
		// explicitly.
		if (this.beamout != null) {
			Destroy(this.beamout.gameObject);
		}

	}
}
