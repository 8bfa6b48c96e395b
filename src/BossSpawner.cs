/*
 * Spawns a boss through the base spawner and places it at the spawner. It initializes the boss's
 * BossSharedData with the hive's AI manager and this spawner, scales its max health and connects
 * the boss UI. Update then watches that health and reports death once per spawn.
 */
using UnityEngine;

public class BossSpawner : ObjectSpawner
{
    private BossUIController bossUI;
    private GameObject bossObject;
    private Health bossHealth;
    private bool bossIsDead;

    public BossUIController BossUI
    {
        get { return bossUI; }
    }

    public Health BossHealth 
    { 
        get { return bossHealth; } 
    }
    
    public void EnableBossUI()
    {
        bossUI.DisplayUI = true;
    }

    public override GameObject Spawn()
    {
        bossObject = base.Spawn();
        var hiveManager = HiveManager.Instance;
        bossUI = HiveManager.Instance.GameUI.bossUI;
        bossObject.transform.position = gameObject.transform.position;
        var bossData = bossObject.GetComponent<BossSharedData>();
        bossData.Initialize(hiveManager.AIManager, this);
        bossHealth = bossObject.GetComponent<Health>();
        // Max health is scaled by the AI manager's HealthModifier, rounded and kept at 1 or more:
        // 500 × 1.5 gives 750, while 3 × 0.1 rounds to 0 and is raised to 1.
        bossHealth.maxHealth = Mathf.Clamp(
            Mathf.RoundToInt(bossHealth.maxHealth * hiveManager.AIManager.HealthModifier), 1, int.MaxValue);
        bossIsDead = false;
        bossUI.InitializeBossComponents(bossObject);
        bossUI.UpdateName(prefab.name);
        return bossObject;
    }

	public void Update()
	{
        // bossIsDead latches, so the net death message goes out only once; Spawn clears it for the
        // next boss.
        if (!bossIsDead && bossHealth.health <= 0)
        {
            if (NetPlayer.UseNet)
            {
                NetMsg.SendAsyncBossDeath();
            }
            bossIsDead = true;
        }
	}
}
