/*
 * Handles an enemy's or boss's death and its return to the pool. On enable it hides sprites,
 * optionally explodes, marks Health as dead, disables the weapon, and drops loot and gibs. It also
 * triggers each animator's "Died", moves the object to the Corpse layer and repools its children.
 * A boss also resets shared boss data, turns off the boss UI and music parameters, and starts a
 * beam-out countdown or opens the exit door. Crusher, scorcher and caretaker bosses, and any
 * active non-boss, are moved away after secondsDead. Only non-bosses send "Revive", after
 * reviveTimer. DoDisable restores health, layer and sprites and repools the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DeathState : State
{
    [SerializeField]
    [FMODUnity.EventRef]
    [Header("FMOD Events")]
    private string deathSoundName;

    [SerializeField]
    private float reviveTimer = 4f;

    [SerializeField]
    private float secondsDead = 2f;

    [SerializeField]
    private bool dropsLoot;

    [SerializeField]
    private bool delayedLootPickup;

    [SerializeField]
    private GameObject gibParent;

    [SerializeField]
    private SpriteRenderer[] spriteRenderers;

    [SerializeField]
    private GameObject deathExplosionPrefab;

    [SerializeField]
    private LootAttribute loot;

    [SerializeField]
    private LootAttribute alternateLoot;

    private GameObject[] gibs;
    private float timeOfDeath;
    private Animator[] animators;
    private WeaponManager weaponManager;
    private Health health;
    private PoolableObject pool;
    /// <summary>
    /// Saved in Initialize so DoDisable can restore it after death switches the object to Corpse.
    /// </summary>
    private LayerMask cachedLayer;
    private Bug bug;
    private BossSharedData bossData;
    private Explosion explosion;

    public override List<string> SetupTransitionKeys()
    {
        List<string> transitionMessages = new List<string>();

        transitionMessages.Add("Revive");

        return transitionMessages;
    }

    public override void Initialize()
    {
        base.Initialize();
        bug = GetComponent<Bug>();
        bossData = GetComponent<BossSharedData>();
        weaponManager = GetComponent<WeaponManager>();
        health = GetComponent<Health>();
        pool = GetComponent<PoolableObject>();
        MasterAnimator masterAnimator = GetComponent<MasterAnimator>();
        // Animators come from MasterAnimator when present, else the bug's single animator, else
        // there are none.
        animators = masterAnimator == null ? (bug == null ? null : new Animator[] { bug.Animator }) : masterAnimator.animators;
        cachedLayer = gameObject.layer;

        if (gibParent != null)
        {
            // Every direct child of gibParent is a gib handed to LootDropper on death.
            gibs = new GameObject[gibParent.transform.childCount];

            for (int i = 0; i < gibs.Length; i++)
            {
                gibs[i] = gibParent.transform.GetChild(i).gameObject;
            }
        }
    }

    public override void DoEnable()
    {
        if (bug != null)
        {
            // The bug leaves its leader's group before anything else runs.
            bug.Leader.RemoveBug(bug);
        }

        if (!string.IsNullOrEmpty(deathSoundName))
        {
            AudioController.PlayOneShot(deathSoundName, transform.position);
        }

        if (spriteRenderers != null)
        {
            foreach (SpriteRenderer sprite in spriteRenderers)
            {
                sprite.enabled = false;
            }
        }

        if (health.explodesOnDeath)
        {
            SpawnDeathExplosion();
        }

        health.isDead = true;
        health.RemoveAllDOTs();

        if (weaponManager != null && weaponManager.enabled)
        {
            weaponManager.EnableWeapon(false);
        }

        timeOfDeath = NetTime.time;

        if (dropsLoot)
        {
            // A DropLocation of zero means the loot drops at the enemy's own position.
            Vector2 dropLocation = loot.DropLocation == Vector2.zero ? transform.position : (Vector3) loot.DropLocation;
            if (delayedLootPickup)
            {
                // The delayed variant passes an extra 0.6f to DropObjects. Alternate loot drops
                // only when it has a prefab.
                Singleton<LootDropper>.Instance.DropObjects(dropLocation, loot.Amount, loot.Prefab, loot.DropForce,0.6f);
                if (alternateLoot.Prefab != null)
                {
                    Singleton<LootDropper>.Instance.DropObjects(dropLocation, alternateLoot.Amount, alternateLoot.Prefab, alternateLoot.DropForce, 0.6f);
                }
            }
            else
            {
                Singleton<LootDropper>.Instance.DropObjects(dropLocation, loot.Amount, loot.Prefab, loot.DropForce);
                if (alternateLoot.Prefab != null)
                {
                    Singleton<LootDropper>.Instance.DropObjects(dropLocation, alternateLoot.Amount, alternateLoot.Prefab, alternateLoot.DropForce);
                }
            }
           
        }

        if (animators != null)
        {
            foreach (Animator anim in animators)
            {
                anim.SetTrigger("Died");
            }
        }

        // The Corpse layer stays until DoDisable restores cachedLayer.
        gameObject.layer = LayerMask.NameToLayer("Corpse");

        if (gibs != null && gibs.Length > 0)
        {
            Singleton<LootDropper>.Instance.DropObjects(gibs);
        }

        GameObjectUtilities.RepoolChildrenRecursively(gameObject);

        if (bossData != null)
        {
            switch (bossData.BossType)
            {
                case BOSS_TYPE.crusher:
                case BOSS_TYPE.scorcher:
                // These three boss types share one ReturnToBody call; other boss types stay where
                // they died.
                case BOSS_TYPE.caretaker: StartCoroutine(ReturnToBody());
                    break;
            }

            bossData.Reset();
            DisableBossUI();
            
            // At hive depth, a 10-second beam-out countdown starts; otherwise the exit door opens.
            if (HiveManager.Instance.LevelSharedData.IsAtHiveDepth)
            {
                HiveManager.Instance.GameUI.AlertUI.DisplayCountdown("UI-Mission_Beamout", true, 10, HiveManager.Instance.LevelSharedData.MissionCompleteBeamOut);
            }
            else
            {
                HiveManager.Instance.OpenExitDoor(true);
            }
        }
        else if (gameObject.activeSelf)
        {
            // StartCoroutine cannot run on an inactive object, which is why a non-boss starts it
            // only while active.
            StartCoroutine(ReturnToBody());
        }
    }

    public override void DoAction()
    {
        // Example: with reviveTimer 4 and death at time 10, "Revive" is sent on the first DoAction
        // after time 14. Bosses never revive here.
        if (bossData == null && timeOfDeath + reviveTimer < NetTime.time)
        {
            //Revive if it's not a boss.
            parentStateMachine.ReceiveMessage("Revive");
        }
    }

    /// <summary>
    /// After secondsDead, the object is moved to (0, 50, 0). With the default values this happens
    /// at 2 seconds, before the 4-second revive.
    /// </summary>
    private IEnumerator ReturnToBody()
    {
        yield return NetWaitFor.Seconds(this, secondsDead);
        transform.position = new Vector3(0f, 50f, 0f);
    }

    private void SpawnDeathExplosion()
    {
        if (deathExplosionPrefab != null)
        {
            ObjectPool pool = HiveManager.Instance.GetPool(deathExplosionPrefab);
            if (pool != null)
            {
                explosion = pool.GetObjectComponent<Explosion>();
                explosion.transform.position = gameObject.transform.position;
                explosion.Detonate(true);
            }
        }
    }

    private void DisableBossUI()
    {
        //disable the bosses ui.
        AudioController.MusicEvent.setParameterValue("Boss", 0);
        AudioController.MusicEvent.setParameterValue("Intensity", 0);

        if (HiveManager.Instance.GameUI != null)
        {
            HiveManager.Instance.GameUI.bossUI.DisplayUI = false;
        }
    }

    public override void DoDisable()
    {
        if (spriteRenderers != null)
        {
            foreach (SpriteRenderer sprite in spriteRenderers)
            {
                // Each sprite takes this component's own enabled flag.
                sprite.enabled = enabled;
            }
        }

        health.isDead = false;
        health.health = health.maxHealth; //We set empty enemy's health back to full health since one of the types doesn't generate, it uses the tutorial swarm enemy and nothing else.

        gameObject.layer = cachedLayer;

        if (pool != null)
        {
            // Repooling comes after health and layer are reset.
            pool.RePool();
        }

        if (bug != null)
        {
            bug.RePool();
        }
    }
}
