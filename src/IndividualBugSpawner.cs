/*
 * Base spawner with an inspector-set bug type, rank and leader-death flag; both spawn methods are
 * empty virtual hooks.
 */
using UnityEngine;

public class IndividualBugSpawner : MonoBehaviour
{
	[SerializeField]
	protected ENEMY_TYPE bugType;

	[SerializeField]
	protected ENEMY_RANK bugRank;

	[SerializeField]
	protected bool destroyOnLeaderDeath;

	public virtual void SpawnLeader(AIManager aManager, InitLevel aInitLevel)
	{
	}

	public virtual void SpawnBug()
	{
	}
}
