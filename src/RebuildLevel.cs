/*
 * Builds the next hive floor when this state is entered. DoEnable advances the floor counter and
 * picks the floor type from the boss settings and a seeded roll. It then loads a generated level
 * or a single static room. ExitDoorOpened replaces the old level, places players and camera,
 * applies door, lighting and pause changes for each type, and fades the UI out. The fade callback
 * StateExit starts bugs or an ambush and sends Finished, or hands a Queen floor to the cinematic.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RebuildLevel : InitLevel
{
	private LevelGenerator generator;
	public LevelGenerator Generator
	{
		get { return generator; }
	}

	public override List<string> SetupTransitionKeys()
	{
		List<string> transitionKeys = new List<string>();
		transitionKeys.Add("Finished");

		return transitionKeys;
	}

	public override void DoEnable()
	{
		// The counter goes up first, so the depth and interval checks below test the floor being
		// built.
		sharedData.CurrentLevel++;
		generator = null;
		HiveManager.Instance.HiveThreat.AdjustHiveThreat(HiveThreat.ThreatType.transition);

		sharedData.EnablePlayerInput(false);

		sharedData.CurrentLevelType = LEVEL_TYPE.Hive;

		// The type choice sits between OverwriteSeed and RevertSeed, so the NetRandom roll is
		// taken under the overwritten seed.
		LevelGenerator.OverwriteSeed();

		if (sharedData.SpawnBosses)
		{
			// Queen takes precedence: on the last floor with a queen, the Hive-only branch below
			// is skipped.
			if ((sharedData.CurrentLevel == sharedData.HiveDepth) && HiveManager.Instance.HasQueen)
			{
				sharedData.CurrentLevelType = LEVEL_TYPE.Queen;
			}

			if (sharedData.CurrentLevelType == LEVEL_TYPE.Hive)
			{
				// With BossEveryLevel 3 and HiveDepth 10, floors 3, 6 and 9 roll, and floor 10
				// without a queen is always Boss. A roll at or below BossLevelChance, or ambushes
				// being disabled, gives Boss; otherwise the floor is an Ambush.
				if ((sharedData.CurrentLevel % sharedData.BossEveryLevel == 0) || (sharedData.CurrentLevel == sharedData.HiveDepth))
				{
					float roll = NetRandom.Range(0.0f, 100.0f);
					if ((roll <= sharedData.BossLevelChance) || (sharedData.CurrentLevel == sharedData.HiveDepth) || (!HiveManager.Instance.AmbushesEnabled))
					{
						sharedData.CurrentLevelType = LEVEL_TYPE.Boss;
					}
					else
					{
						sharedData.CurrentLevelType = LEVEL_TYPE.Ambush;
					}
				}
			}
		}

		LevelGenerator.RevertSeed();

		UpdateCamera();

		// Boss, Queen and Ambush floors load a static room, while plain Hive floors generate a
		// full level. Music starts with 1.0 for boss and queen floors and 0.5 for the others.
		switch (sharedData.CurrentLevelType)
		{
			case LEVEL_TYPE.Boss:
			case LEVEL_TYPE.Queen:
				LoadStaticRoom();
				StartCoroutine(PlayHiveMusic(1.0f));

				// Force set the lighting to be 100% darker than normal.
				sharedData.UseCurrentPalette = false;
				break;
			case LEVEL_TYPE.Hive:
				ExitDoorOpened(false, false, true);
				StartCoroutine(PlayHiveMusic(0.5f));
				break;
			case LEVEL_TYPE.Ambush:
				LoadStaticRoom();
				StartCoroutine(PlayHiveMusic(0.5f));

				// Force set the lighting to be 100% darker than normal.
				sharedData.UseCurrentPalette = false;
				break;
		}
	}

	/// <summary>
	/// aIsStatic chooses a single static room over a generated level, and aGenerateTransitionRoom
	/// rebuilds the transition room afterwards.
	/// </summary>
	void ExitDoorOpened(bool aIsStatic, bool aIsTutorial = false, bool aGenerateTransitionRoom = true)
	{
		MonoBehaviour.Destroy(sharedData.thisLevel);
		MonoBehaviour.Destroy(sharedData.TransitionRoom.Container);

		if (aIsStatic)
		{
			CreateSingleRoom(sharedData.moduleLists, sharedData.obstacleLists, -1, -1);
		}
		else
		{
			CreateLevel();
		}

		if (aGenerateTransitionRoom)
		{
			CreateTransitionRoom("StaticLevels/TransitionRooms/AllTransitionRooms");
		}

		// Markers from the room take priority, and only living players are moved to them. Without
		// markers, players go to the start point.
		if (HiveManager.Instance.LevelSharedData.PlayerMarkers.Count > 0)
		{
			foreach (PlayerDescription pd in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
			{
				if (!pd.PlayerSharedData.Health.isDead)
				{
					HiveManager.Instance.LevelSharedData.MovePlayerToMarker(pd);
				}
			}
		}
		else
		{
			MovePlayers(sharedData.startPoint.transform.position, false, true);
		}

		// Clear old camera bounds, then generate new camera bounds.
		Singleton<GameInfoManager>.Instance.MainCameraSharedData.InitializeCameraBounds(0);

		if (sharedData.CameraMarkers.Count > 0)
		{
			sharedData.MoveCamera(Singleton<GameInfoManager>.Instance.MainCamera, sharedData.CameraMarkers[0].transform.position, false);
		}
		else
		{
			sharedData.MoveCamera(Singleton<GameInfoManager>.Instance.MainCamera, sharedData.startPoint.transform.position, true);
		}

		// CreateSingleRoom sets endPoint to null when it succeeds, so a static room takes its end
		// point from the generator's exit tile here.
		if (sharedData.endPoint == null)
		{
			sharedData.endPoint = generator.ExitTile;
		}

		switch (HiveManager.Instance.LevelSharedData.CurrentLevelType)
		{
			case LEVEL_TYPE.Hive:
			case LEVEL_TYPE.Relic:
				sharedData.PausePlayers(false, "TellToFall");
				break;
			case LEVEL_TYPE.Ambush:
			case LEVEL_TYPE.Boss:
				HiveManager.Instance.HideExitDoor();
				sharedData.PausePlayers(false, "TellToFall");
				break;
			// Queen is the only type here that leaves players paused; it switches to Queen
			// lighting and pauses the music, and StateExit then hands it to the cinematic.
			case LEVEL_TYPE.Queen:
				SetLevelLighting(LightingPalette.LightType.Queen, true);
				HiveManager.Instance.HideExitDoor();
				AudioController.PauseMusic();
				break;
		}

		// This is to check for a resurrect timing issue, it force starts the OOB counter if the players are placed out of bounds.
		sharedData.OutOfBounds.StartCheck(true);

		// In the tutorial no fade is started here, so StateExit is not reached from this path.
		if (Singleton<GameInfoManager>.Instance.GameType != GAME_TYPE.Tutorial)
		{
			sharedData.GameUI.FadeUI.FadeOut(StateExit);
			HiveManager.Instance.BlockEnterDoor();
		}
		else
		{
			HiveManager.Instance.HideEnterDoor();
		}
	}

	void StateExit()
	{
		HiveManager hiveManager = HiveManager.Instance;

		// Only the Queen branch does not send Finished; it moves to Cinematic and sets up the
		// cinematic controller. Relic and any other type fall to the default branch.
		switch (hiveManager.LevelSharedData.CurrentLevelType)
		{
			case LEVEL_TYPE.Hive:
				hiveManager.SwitchToGameplayCamera();
				hiveManager.AIManager.TurnOnBugSpawning();
				hiveManager.AIManager.PauseWave(false, false);
				parentStateMachine.ReceiveMessage("Finished");
				break;
			case LEVEL_TYPE.Ambush:
				hiveManager.SwitchToGameplayCamera();
				hiveManager.StartAmbush();
				parentStateMachine.ReceiveMessage("Finished");
				break;
			case LEVEL_TYPE.Queen:
				parentStateMachine.ReceiveMessage("Cinematic");
				sharedData.CinematicController.Setup(true);
				break;
			default:
				hiveManager.SwitchToGameplayCamera();
				parentStateMachine.ReceiveMessage("Finished");
				break;
		}
	}


	public void LoadTutorialRoom()
	{
		BuildAssetArrays(true);

		ExitDoorOpened(true, true, false);
	}

	public void LoadStaticRoom()
	{
		// Load Static Room
		sharedData.GetPaletteToUse();
		BuildAssetArrays();

		ExitDoorOpened(true, false, true);
	}

	/// <summary>
	/// Builds a one-by-one room from a randomly picked module and obstacle asset and copies every
	/// tile and marker list into sharedData. It returns false and leaves sharedData unchanged if
	/// parsing fails. An empty list yields a null asset, because index 0 fails the bounds check.
	/// </summary>
	protected bool CreateSingleRoom(TextAsset[] aModuleList, TextAsset[] aObstacleList, int aModuleIndex = -1, int aObstacleIndex = -1)
	{
		bool successfulBuild = false;

		generator = new LevelGenerator();
		generator.LoadLevelPalette(sharedData.GetPaletteToUse());

		generator.modulesWide = 1;
		generator.modulesHigh = 1;

		sharedData.numOfModulesWide = generator.modulesWide;
		sharedData.numOfModulesHigh = generator.modulesHigh;

		int rndModuleIndex = aModuleList.Length <= 1 ? 0 : NetRandom.Range(0, aModuleList.Length - 1);
		int rndObstacleIndex = aObstacleList.Length <= 1 ? 0 : NetRandom.Range(0, aObstacleList.Length - 1);

		TextAsset module = null;
		if (rndModuleIndex < aModuleList.Length)
		{
			module = aModuleList[rndModuleIndex];
		}

		TextAsset obstacle = null;
		if (rndObstacleIndex < aObstacleList.Length)
		{
			obstacle = aObstacleList[rndObstacleIndex];
		}

		if (generator.ParseSingleRoomTextAssets(module, obstacle))
		{
			sharedData.endPoint = null;
			sharedData.startPoint = generator.GenerateSingleRoom(aModuleIndex, aObstacleIndex);

			sharedData.widthOfTile = generator.GetWidthOfTiles;
			sharedData.numOfTilesWide = generator.GetWidthOfModules;
			sharedData.numOfTilesHigh = generator.GetHeightOfModules;

			sharedData.thisLevel = generator.thisLevel;

			sharedData.DestructibleTiles = generator.DestructibleTiles;
			sharedData.RelicRoomDoors = generator.RelicRoomDoors;
			sharedData.BossSpawnerTiles = generator.BossSpawnerTiles;
			sharedData.CrawlerTiles = generator.CrawlerTiles;
			sharedData.DebrisSpawnerTiles = generator.DebrisSpawnerTiles;
			sharedData.StationaryEnemies = generator.StationaryEnemies;
            sharedData.EntranceDoors = generator.EntranceDoors;
            sharedData.ExitDoors = generator.ExitDoors;
			sharedData.NodeTiles = generator.NodeTiles;
			sharedData.PlayerMarkers = generator.PlayerMarkers;
			sharedData.CameraMarkers = generator.CameraMarkers;

			if (sharedData.CurrentLevelType != LEVEL_TYPE.Relic)
			{
				SetupAI();
			}

			successfulBuild = true;
		}

		// The seed is reverted whether or not the build succeeded.
		LevelGenerator.RevertSeed();

		return successfulBuild;
	}

	/// <summary>
	/// Living players are added as camera averaging targets only offline; online, no targets are
	/// added here.
	/// </summary>
	private void UpdateCamera()
	{
		foreach (PlayerDescription pd in Singleton<GameInfoManager>.Instance.AllPlayerDescriptions)
		{
			if (!pd.PlayerSharedData.Health.isDead && !draterex.Status.isOnline)
			{
				Singleton<GameInfoManager>.Instance.MainCameraAveragingTargets.AddTarget(pd.Player);
			}
		}
	}
}
