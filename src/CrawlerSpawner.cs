/*
 * Spawns one crawler leader when a depth-weighted roll passes; on failure it goes straight to its
 * destroy step. The leader's death triggers the same step, which removes the object only when
 * destroyOnLeaderDeath is set. SpawnBug forwards to the leader only when a random draw returns 1
 * and a leader exists.
 */
using UnityEngine;

/// <summary>  
/// Class for a spawner that spawns a crawler leader and its bugs
/// </summary>
public class CrawlerSpawner : IndividualBugSpawner
{
    private CrawlerLeaderData crawlerLeaderData;
    private bool shouldSpawn = true;

    public override void SpawnLeader(AIManager aManager, InitLevel aInitLevel)
    {
        shouldSpawn = DetermineSpawnProbability();
        if (shouldSpawn) {
            crawlerLeaderData = aManager.GetEnemy(bugType, bugRank, LevelPalette.PALETTE_TYPE.none).LeaderPool.GetObjectComponent<CrawlerLeaderData>();
            crawlerLeaderData.transform.position = transform.position;
            crawlerLeaderData.LeaderDeathAction = DestroySpawner;
            crawlerLeaderData.InitializeLeader(aManager, aInitLevel);
            aManager.AddPathLeader(crawlerLeaderData);
        }
        else {
            DestroySpawner();
        }
    }

    public override void SpawnBug()
    {
        if (NetRandom.Range(0, 2) == 1 && HiveManager.Instance.LevelSharedData != null && crawlerLeaderData != null) {
            crawlerLeaderData.SpawnBug();
        }
    }

    private void DestroySpawner()
    {
        if (destroyOnLeaderDeath) {
            DestroyImmediate(gameObject);
        }
    }

    private bool DetermineSpawnProbability()
    {
        // Tutorials skip the roll and use 100. Example: a roll of 70 with a multiplier of 0.6
        // gives 42, so no spawn; in a tutorial the same multiplier gives 60, so the leader spawns.
        var probability = Singleton<GameInfoManager>.Instance.GameType != GAME_TYPE.Tutorial ? NetRandom.Range(0f, 100f) : 100f;
        probability = Mathf.Clamp(probability * HiveManager.Instance.LevelSharedData.DepthProbabilityMultiplier(), 0f, 100f);
        return probability > 50f;
    }
}
