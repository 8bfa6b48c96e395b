using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Lives for the whole session. The menus set the hive settings before the Hive scene loads; InitLevel
/// hands over the level objects when the hive starts, and Clear drops them when it ends. The jump
/// results (JumpStarted, JumpSuccess, QueenCaptured) outlive Clear, since the campaign map reads them.
/// </summary>
public class HiveManager
{
	private static HiveManager instance;

	public static HiveManager Instance
	{
		get
		{
			if (instance == null) instance = new HiveManager();
			return instance;
		}
	}

	private Dictionary<GameObject, ObjectPool> pools = new Dictionary<GameObject, ObjectPool>();
	private bool[] hivesInitialized = new bool[4];
	private Coroutine ambushCoroutine;
	private float hiveMissionTime;
	private bool hiveRunning;

	#region Settings
	/// <summary>
	/// -1 keeps the depth set on the level's shared data.
	/// </summary>
	public int HiveDepth = -1;
	public bool HasQueen;
	public bool HasDelphi;
	public bool BackpackEnabled = true;
	public bool AmbushesEnabled = true;
	public DIFFICULTY Difficulty = DIFFICULTY.easy;
	public GAME_TYPE LobbyType = GAME_TYPE.Arcade;
	/// <summary>
	/// -1 outside the campaign.
	/// </summary>
	public int CampaignLevel = -1;
	#endregion

	#region Run state
	public bool JumpSuccess;
	public bool JumpStarted;
	public bool QueenCaptured;
	public bool CinematicInProgress;
	public bool AmbushActive;
	public float HiveStartTime;
	public float RespawnTimer;
	public float RespawnDivisor = 1f;

	/// <summary>
	/// Runs with the clock while the hive is on; EndOfMission fixes it by setting it.
	/// </summary>
	public float HiveMissionTime
	{
		get { return hiveRunning ? NetTime.time - HiveStartTime : hiveMissionTime; }
		set { hiveMissionTime = value; hiveRunning = false; }
	}

	/// <summary>
	/// Failed once every player is dead and no backpack is left to beam them back in.
	/// </summary>
	public bool IsMissionFailed
	{
		get { return LevelSharedData != null && LevelSharedData.AreAllPlayersDead() && (Backpack == null || Backpack.IsDead); }
	}
	#endregion

	#region Level objects
	public InitLevel InitLevel { get; private set; }
	public InitLevelSharedData LevelSharedData { get; private set; }
	public StateMachine LevelStateMachine { get; private set; }
	public BackpackController Backpack { get; private set; }
	public HiveThreat HiveThreat;
	public QueenController Queen;
	public NukeController Nuke;

	public GameUIController GameUI { get { return LevelSharedData != null ? LevelSharedData.GameUI : null; } }
	public AIManager AIManager { get { return LevelSharedData != null ? LevelSharedData.AIManager : null; } }
	public StatsManager StatsManager { get { return LevelSharedData != null ? LevelSharedData.StatsManager : null; } }
	public RelicSupplier RelicSupplier { get { return LevelSharedData != null ? LevelSharedData.RelicSupplier : null; } }
	#endregion

	public void Initialize(InitLevel aInitLevel, BackpackController aBackpack)
	{
		InitLevel = aInitLevel;
		LevelSharedData = aInitLevel.GetComponent<InitLevelSharedData>();
		LevelStateMachine = aInitLevel.GetComponentInParent<StateMachine>();
		Backpack = aBackpack;

		JumpStarted = true;
		JumpSuccess = false;
		QueenCaptured = false;
		CinematicInProgress = false;
		AmbushActive = false;
		RespawnDivisor = 1f;
		HiveStartTime = NetTime.time;
		hiveRunning = true;
	}

	#region Pools
	/// <summary>
	/// One pool per prefab; a later pool for the same prefab takes its place.
	/// </summary>
	public void AddPool(GameObject aPrefab, ObjectPool aPool)
	{
		if (aPrefab != null) pools[aPrefab] = aPool;
	}

	public void RemovePool(GameObject aPrefab)
	{
		if (aPrefab != null) pools.Remove(aPrefab);
	}

	public ObjectPool GetPool(GameObject aPrefab)
	{
		ObjectPool pool;
		if (aPrefab != null && pools.TryGetValue(aPrefab, out pool) && pool != null) return pool;
		return null;
	}

	/// <summary>
	/// Looks a pool up by its prefab's name.
	/// </summary>
	public ObjectPool GetPool(string aPrefabName)
	{
		foreach (KeyValuePair<GameObject, ObjectPool> pair in pools)
		{
			if (pair.Key != null && pair.Value != null && pair.Key.name == aPrefabName) return pair.Value;
		}
		return null;
	}

	/// <summary>
	/// Sends live copies of pooled prefabs (shots, explosions, pickups, deployables) back to their
	/// pools. Bugs and leaders are left to the AIManager, which keeps some of them for a cached level.
	/// </summary>
	public void CleanupActivePoolableObjects()
	{
		HashSet<string> cloneNames = new HashSet<string>();
		foreach (KeyValuePair<GameObject, ObjectPool> pair in pools)
		{
			if (pair.Key != null && pair.Value != null) cloneNames.Add(pair.Key.name + "(Clone)");
		}

		foreach (PoolableObject poolable in Object.FindObjectsOfType<PoolableObject>())
		{
			if (!(poolable is Bug) && !(poolable is LeaderSharedData) && cloneNames.Contains(poolable.name))
			{
				poolable.RePool();
			}
		}
	}
	#endregion

	#region Camera and doors
	/// <summary>
	/// Online the camera follows the local player alone; offline it averages all targets. The
	/// message is the state's name, as StateMachine.ReturnToPreviousState assumes.
	/// </summary>
	public void SwitchToGameplayCamera()
	{
		StateMachine camera = Singleton<GameInfoManager>.Instance.MainCameraStateMachine;
		if (camera != null)
		{
			camera.ReceiveMessage(draterex.Status.isOnline ? "FollowSingleTarget" : "FollowAveragingTargets");
		}
	}

	public void HideExitDoor()
	{
		ForEachDoor<ExitDoor>(true, door => door.HideDoor());
	}

	public void OpenExitDoor(bool aWithExplosion)
	{
		ForEachDoor<ExitDoor>(true, door => door.ShowDoor(aWithExplosion));
	}

	public void HideEnterDoor()
	{
		ForEachDoor<EnterDoor>(false, door => door.HideDoor());
	}

	public void BlockEnterDoor()
	{
		ForEachDoor<EnterDoor>(false, door => door.CollapseDoor());
	}

	public void ShowPodCrash()
	{
		ForEachDoor<EnterDoor>(false, door => door.ShowPodCrash());
	}

	public void LockPlayersInPod()
	{
		ForEachDoor<EnterDoor>(false, door => door.LockPlayers());
	}

	/// <summary>
	/// The doors of the room the players are in: the transition room's while there, else the level's.
	/// </summary>
	private void ForEachDoor<T>(bool aExit, Action<T> aAction) where T : Component
	{
		InitLevelSharedData data = LevelSharedData;
		if (data == null) return;

		List<GameObject> doors;
		if (data.InTransitionRoom && data.TransitionRoom != null)
		{
			doors = aExit ? data.TransitionRoom.ExitDoors : data.TransitionRoom.EntranceDoors;
		}
		else
		{
			doors = aExit ? data.ExitDoors : data.EntranceDoors;
		}
		if (doors == null) return;

		foreach (GameObject door in doors)
		{
			if (door == null) continue;
			T component = door.GetComponentInChildren<T>(true);
			if (component != null) aAction(component);
		}
	}
	#endregion

	#region Ambush
	/// <summary>
	/// A warning, then a swarm for AmbushTime seconds shown as a countdown (AIManager reads its time
	/// left), then the exit door opens.
	/// </summary>
	public void StartAmbush()
	{
		CleanupAmbush();
		if (AIManager != null) ambushCoroutine = AIManager.StartCoroutine(ProcessAmbush());
	}

	private IEnumerator ProcessAmbush()
	{
		AIManager aiManager = AIManager;
		aiManager.TurnOnBugSpawning();
		GameUI.AlertUI.DisplayWarning("UI-Ambush_Warning", true, null, LevelSharedData.AmbushWarningTime);
		yield return NetWaitFor.Seconds(aiManager, LevelSharedData.AmbushWarningTime);

		AmbushActive = true;
		aiManager.PauseWave(false);
		aiManager.ChangeWaveState(WavesSharedData.StartSwarm);
		GameUI.AlertUI.DisplayCountdown("UI-Ambush_Countdown", true, LevelSharedData.AmbushTime, null);
		yield return NetWaitFor.Seconds(aiManager, LevelSharedData.AmbushTime);

		AmbushActive = false;
		ambushCoroutine = null;
		OpenExitDoor(true);
	}

	public void CleanupAmbush()
	{
		if (ambushCoroutine != null && AIManager != null) AIManager.StopCoroutine(ambushCoroutine);
		ambushCoroutine = null;
		AmbushActive = false;
	}
	#endregion

	#region Network start
	public void HiveInitialized(int aPlayerNumber)
	{
		if (aPlayerNumber >= 0 && aPlayerNumber < hivesInitialized.Length) hivesInitialized[aPlayerNumber] = true;
	}

	/// <summary>
	/// Offline there is nobody to wait for; online every remote player must have reported its level.
	/// </summary>
	public bool AreHivesInitialized()
	{
		if (!draterex.Status.isOnline) return true;
		foreach (PlayerDescription pd in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
		{
			if (!draterex.Slot.isLocal(pd.playerNumber) && !hivesInitialized[pd.playerNumber]) return false;
		}
		return true;
	}
	#endregion

	/// <summary>
	/// Team relics. Stacks are capped at four like the player bonuses; player bonus types go to
	/// every player.
	/// </summary>
	public void ApplyBonus(RelicData aRelicData)
	{
		int count = PauseUIController.Instance.GetRelicCount(aRelicData);
		switch (aRelicData.BonusType)
		{
			case BONUS_TYPE.BackpackHeal:
				if (Backpack != null && !Backpack.IsDead) Backpack.health.Heal(Backpack.health.maxHealth);
				break;
			case BONUS_TYPE.HiveRespawnFaster:
				// 1 to 2 over four stacks: respawns take half as long.
				if (count < 4) RespawnDivisor += 0.25f;
				break;
			case BONUS_TYPE.HiveDarkIncrease:
				if (count < 4 && LevelSharedData != null) LevelSharedData.DarkLevelChance += 10f;
				break;
			case BONUS_TYPE.HiveThreatReduction:
				if (HiveThreat != null) HiveThreat.UpdateHiveThreat(-HiveThreat.CurrentHiveThreat / 2f);
				break;
			default:
				foreach (PlayerDescription pd in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
				{
					pd.Player.GetComponent<PlayerBonusController>().ApplyBonus(aRelicData);
				}
				break;
		}
	}

	/// <summary>
	/// Called when the hive is left: drops the level objects and pools and puts the settings back
	/// to their defaults. Difficulty and LobbyType stay as the menus last set them.
	/// </summary>
	public void Clear()
	{
		CleanupAmbush();
		pools.Clear();
		hivesInitialized = new bool[4];
		if (hiveRunning) HiveMissionTime = NetTime.time - HiveStartTime;

		InitLevel = null;
		LevelSharedData = null;
		LevelStateMachine = null;
		Backpack = null;
		HiveThreat = null;
		Queen = null;
		Nuke = null;
		CinematicInProgress = false;
		RespawnDivisor = 1f;

		HiveDepth = -1;
		HasQueen = false;
		HasDelphi = false;
		BackpackEnabled = true;
		AmbushesEnabled = true;
		CampaignLevel = -1;
	}
}
