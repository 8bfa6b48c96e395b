/*
 * Init state that uses the AI manager's rank for spawnProbabilityBase to decide whether a
 * stationary enemy is removed, kept regular or made elite, then sends FinishedInit. An elite spawn
 * gets the elite palette, health and loot on whichever modifiable components are assigned. Every
 * kept spawn has its max health scaled by the AI manager's HealthModifier, and subclasses extend
 * MakeElite to change their attack values.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class StationaryEnemyInit : State {

	[Tooltip("These components will have values that change based on whether the enemy should be Elite or regular")]
	[Header("Modifiable Components")]
	[SerializeField]
	protected SpriteRenderer sprite;
	[SerializeField]
	protected Health health;
	[SerializeField]
	protected DestructibleObjectDeath destructibleDeath;

	[Header("Elite Attributes")]
	[Tooltip("These values will be applied to the modifiable components when this enemy should be made Elite")]
	[SerializeField]
	protected int eliteHealth;
	[SerializeField]
	protected GameObject eliteLoot;
	[SerializeField]
	protected int eliteLootAmount;
	[SerializeField]
	protected Texture elitePalette;
	[SerializeField]
	protected float spawnProbabilityBase = 70f;

    public override List<string> SetupTransitionKeys()
    {
        List<string> keys = new List<string>();
        keys.Add("FinishedInit");

        return keys;
    }

    public override void Initialize()
    {
        base.Initialize();

        // Bypass elite type randomization if we're just working the level in scene editor
        if (SceneManager.GetActiveScene().name != "EditorScene")
        {
            DetermineSpawnType(HiveManager.Instance.LevelSharedData.AIManager.GetEnemyRank(spawnProbabilityBase));
            parentStateMachine.ReceiveMessage("FinishedInit");
        }
	}

	void DetermineSpawnType(ENEMY_RANK aEnemyType) {
		switch (aEnemyType) {
		case ENEMY_RANK.None:
			// FinishedInit is still sent afterwards, because Unity defers Destroy until the end of
			// the frame.
			Destroy(gameObject);
			break;
		case ENEMY_RANK.Regular:
			AdjustHealth ();
			break;
		case ENEMY_RANK.Elite:
			MakeElite ();
			AdjustHealth ();
			break;
		default:
			Debug.LogWarning ("No default behavior for determining spawn types, did you pass a wrong enemy type from AI Manager?");
			break;
		}
	}

    public virtual void MakeElite () {
		if (sprite != null && sprite.material.HasProperty ("_PaletteMap")) {
			sprite.material.SetTexture ("_PaletteMap", elitePalette);
		}
		if (health != null) {
			health.maxHealth = eliteHealth;
			// Elite health is set before AdjustHealth runs, so the scaling also applies to
			// eliteHealth.
			health.health = eliteHealth;
		}
		if (destructibleDeath != null) {
			destructibleDeath.ItemToDrop = eliteLoot;
			destructibleDeath.NumOfLoots = eliteLootAmount;
		}
	}

	public virtual void AdjustHealth () {
		Health health = GetComponent<Health> ();
		// Only maxHealth is scaled, and it is kept at 1 or more. For example, 100 with a modifier
		// of 0.5 gives 50, and 1 with 0.3 rounds to 0 and is clamped to 1. Current health is not
		// changed.
		health.maxHealth = Mathf.Clamp (Mathf.RoundToInt (health.maxHealth * HiveManager.Instance.AIManager.HealthModifier), 1, int.MaxValue);
	}
}
