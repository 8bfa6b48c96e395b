using UnityEngine;

/// <summary>
/// Door checks: is the backpack with the team, and are the players gathered around a point.
/// Distances are measured on the x/y plane.
/// </summary>
public class RangeCheck
{
	private static RangeCheck instance;

	public static RangeCheck Instance
	{
		get
		{
			if (instance == null) instance = new RangeCheck();
			return instance;
		}
	}

	/// <summary>
	/// True when there is no backpack to bring (none, or destroyed) or a player is carrying it.
	/// </summary>
	public bool IsBackpackPresent()
	{
		BackpackController backpack = HiveManager.Instance.Backpack;
		return backpack == null || backpack.IsDead || backpack.IsHeld;
	}

	/// <summary>
	/// Dead players count as out of range while the backpack can still beam them back in.
	/// </summary>
	public bool AreAllPlayersInRange(float aRange, Vector3 aPosition)
	{
		BackpackController backpack = HiveManager.Instance.Backpack;
		return CheckPlayers(aRange, aPosition, backpack == null || backpack.IsDead);
	}

	public bool AreAllLivingPlayersInRange(float aRange, Vector3 aPosition)
	{
		return CheckPlayers(aRange, aPosition, true);
	}

	private bool CheckPlayers(float aRange, Vector3 aPosition, bool aSkipDead)
	{
		foreach (PlayerDescription pd in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
		{
			if (pd.PlayerSharedData.Health.isDead)
			{
				if (!aSkipDead) return false;
			}
			else if (((Vector2)(pd.Player.transform.position - aPosition)).sqrMagnitude > aRange * aRange)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Drops the instance at the end of a mission so the next one starts fresh.
	/// </summary>
	public void Cleanup()
	{
		instance = null;
	}
}
