/*
 * Keeps a copy of the main level's layout data while a relic room is in use. CacheHiveData copies
 * values and references from InitLevelSharedData, and the read-only properties expose them
 * afterwards. The class also carries the level modifier list and the last backpack holder, which
 * other code sets and reads.
 */
using UnityEngine;
using System.Collections.Generic;
using Ziggurat;

public class RelicRoomSharedData : MonoBehaviour 
{
  #region cachedHiveValues

  public GameObject CachedMainLevel { get { return cachedMainLevel; } }
  public GameObject CachedStartPoint { get { return cachedStartPoint; } }

  public float CachedWidthOfTile { get { return cachedWidthOfTile; } }
  public int CachedNumOfTilesWide { get { return cachedNumOfTilesWide; } }
  public int CachedNumOfTilesHigh { get { return cachedNumOfTilesHigh; } }

  public Vector3 ReturnPosition { get { return returnPosition; } }

  public PathEnvironment CachedPathEnvironment { get { return cachedPathEnvironment; } }

  public List<GameObject> CachedDestructableTiles { get { return cachedDestructableTiles; } }
  public List<GameObject> CachedNodeTiles { get { return cachedNodeTiles; } }

  public List<GameObject> CachedEntranceDoors { get { return cachedEntranceDoors; } }
  public List<GameObject> CachedExitDoors { get { return cachedExitDoors; } }

  #endregion cachedHiveValues

  private GameObject cachedMainLevel;
  private GameObject cachedStartPoint;

  private float cachedWidthOfTile;
  private int cachedNumOfTilesWide;
  private int cachedNumOfTilesHigh;
  private Vector3 returnPosition;
  private PathEnvironment cachedPathEnvironment;

  private List<GameObject> cachedDestructableTiles;
  private List<GameObject> cachedNodeTiles;
  private List<GameObject> cachedEntranceDoors;
  private List<GameObject> cachedExitDoors;

  public void CacheHiveData(InitLevelSharedData aLevelSharedData)
  {
    cachedMainLevel = aLevelSharedData.thisLevel;
    cachedStartPoint = aLevelSharedData.startPoint;
    cachedWidthOfTile = aLevelSharedData.widthOfTile;
    cachedNumOfTilesHigh = aLevelSharedData.numOfTilesHigh;
    cachedNumOfTilesWide = aLevelSharedData.numOfTilesWide;
    // Uses the entered door's position when one is recorded, otherwise the start point; the
    // position is copied now and does not follow later movement.
    returnPosition = aLevelSharedData.EnteredDoor != null ? aLevelSharedData.EnteredDoor.transform.position :
                                                            aLevelSharedData.startPoint.transform.position;
    // The path environment that is current at caching time, not one looked up later.
    cachedPathEnvironment = aLevelSharedData.AIManager.CurrentPathEnvironment;
    // The lists are stored by reference, so later changes to them in the level data show here too.
    cachedDestructableTiles = aLevelSharedData.DestructibleTiles;
    cachedNodeTiles = aLevelSharedData.NodeTiles;
    cachedEntranceDoors = aLevelSharedData.EntranceDoors;
    cachedExitDoors = aLevelSharedData.ExitDoors;
  }

  public List<LevelModifier> AllLevelModifiers { set { allLevelModifiers = value; } get { return allLevelModifiers; } }
  private List<LevelModifier> allLevelModifiers;
  
  public PlayerDescription LastBackpackHolder { set { lastBackpackHolder = value; } get { return lastBackpackHolder; } }
  private PlayerDescription lastBackpackHolder;
}
