using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Owns the navigation grid, the jump points and the per-enemy-type path cache, plus the shared
/// open heap and scanned list used by one A* search at a time.
/// </summary>
public class PathEnvironment
{
	private int gridWidth;
	private int gridHeight;
	private int modulesWide;
	private int modulesHigh;
	private int tilesInModuleWide;
	private int tilesInModuleHigh;
	private float tileWidth;
	private float tileHeight;
	private float tileHalfWidth;
	private float tileHalfHeight;
	private float totalTileWidth;
	private float totalTileHeight;
	private PathNode[,] grid;
	private Heap<PathNode> open;
	private List<PathNode> scanned;
	
	// Dictionary of all possible paths on the grid
	// Each path type has has a multi-dictionary of cached paths, keyed on the origin node
	private Dictionary<ENEMY_TYPE, MultiDictionary<PathNode, CachedPath>> cachedPaths = new Dictionary<ENEMY_TYPE, MultiDictionary<PathNode, CachedPath>>();
	
	// Vertical nodes that allow for jumping
	private List<PathNode> jumpNodes;
	
	// Nodes searched when looking for jump nodes that can be navigated to
	private Dictionary<PathNode, List<PathNode>> cachedJumpNodes = new Dictionary<PathNode, List<PathNode>>();
	
	// Raycast to see if an enemy can jump to a jump node
	private RaycastHit2D[] jumpRaycast = new RaycastHit2D[1];

	public PathEnvironment(int aGridWidth, int aGridHeight, float aTileWidth, float aTileHeight, int aModulesWide, 
		int aModulesHigh, Transform[] aObstacles, List<GameObject> aDestructibleTiles)
	{
		gridWidth = aGridWidth;
		gridHeight = aGridHeight;
		tileWidth = aTileWidth;
		tileHeight = aTileHeight;
		tileHalfWidth = tileWidth / 2f;
		tileHalfHeight = tileHeight / 2f;

		totalTileWidth = gridWidth * tileWidth;
		totalTileHeight = gridHeight * tileHeight;

		modulesWide = aModulesWide;
		modulesHigh = aModulesHigh;

		// Integer division, so a grid width that is not a multiple of the module count drops the
		// remainder; a zero module count throws.
		tilesInModuleWide = gridWidth / modulesWide;
		tilesInModuleHigh = gridHeight / modulesHigh;

		// Create the nodes
		grid = new PathNode[gridWidth, gridHeight];
		for (int yIndex = 0; yIndex < gridHeight; yIndex++)
		{
			for (int xIndex = 0; xIndex < gridWidth; xIndex++)
			{
				// Create the node in the grid
				grid[xIndex, yIndex] = new PathNode(xIndex, yIndex, new Vector2(xIndex * tileWidth, -yIndex * tileHeight));
			}
		}

		// Based on game objects found in the level, modify nodes to determine navigation segments
		foreach (Transform obstacle in aObstacles)
		{
			PathNode node;
			switch (obstacle.tag)
			{
			case "Ground":
				// Make this area unwalkable
				GetNode(obstacle.position).Type &= ~NODE_TYPE.PotentiallyWalkable;
				break;
			case "LiquidHazard":
				// Make this area liquid
				node = GetNode(obstacle.position);
				node.Type &= ~NODE_TYPE.PotentiallyWalkable;
				node.Type |= NODE_TYPE.Liquid;
				break;
			case "Corner":
				// Indicate this is a corner
				GetNode(obstacle.position).Type |= NODE_TYPE.Corner;
				break;
			case "Fallaway":
			case "Destructible":
				// Make this area unwalkable, but "walkable" in terms of pathing for an airborne type
				node = GetNode(obstacle.position);
				// Destructible and fallaway tiles lose PotentiallyWalkable but keep the other
				// flags, so flying search through Walkable can still pass them.
				node.Type &= ~NODE_TYPE.PotentiallyWalkable;
				node.Type |= NODE_TYPE.Destructible;
				// If this is a destructible, provide the node reference as this is needed when updating pathfinding grid when the destructible is destroyed
				DestructibleTile destructibleTile = obstacle.GetComponent<DestructibleTile>();
				if (destructibleTile != null)
				{
					// The tile gets its node here so it can change that node's flags when it is
					// destroyed, without looking the node up again.
					destructibleTile.Initialize(node);
				}
				break;
			default:
				break;
			}
		}
		
		scanned = new List<PathNode>();

		// 400 is only the starting size passed to Heap; a search may open more nodes than that.
		open = new Heap<PathNode>(400);

		// Must run after the obstacle pass, since jump points are read from the walkable, open and
		// liquid flags set above.
		DetermineJumpPoints();
	}

	public float TileWidth
	{
		get { return tileWidth; }
	}

	public float TileHeight
	{
		get { return tileHeight; }
	}

	public float TileHalfWidth
	{
		get { return tileHalfWidth; }
	}

	public float TileHalfHeight
	{
		get { return tileHalfHeight; }
	}

	public float TotalTileWidth
	{
		get { return totalTileWidth; }
	}

	public float TotalTileHeight
	{
		get { return totalTileHeight; }
	}

	public int GridWidth
	{
		get { return gridWidth; }
	}

	public int GridHeight
	{
		get { return gridHeight; }
	}

	public int TilesInModuleWide
	{
		get { return tilesInModuleWide; }
	}

	public int TilesInModuleHigh
	{
		get { return tilesInModuleHigh; }
	}

	/// <summary>
	/// Dictionary of all possible paths on the grid: Each path type has has a multi-dictionary of cached paths, keyed on the origin node
	/// </summary>
	public Dictionary<ENEMY_TYPE, MultiDictionary<PathNode, CachedPath>> CachedPaths
	{
		get { return cachedPaths; }
	}

	public Heap<PathNode> OpenNodes
	{
		get { return open; }
	}

	/// <summary>
	/// Get the node on the grid at the specified position
	/// </summary>
	/// <param name='aPosition'>
	/// The position to search for
	/// </param>
	/// <remarks>Note Unity's convention: +x to the right and +y up</remarks>
	public PathNode GetNode(Vector3 aPosition)
	{
		// Convert the game coordinates into grid coordinates
		float xPercent = (aPosition.x + tileWidth / 2f) / totalTileWidth;
		// Half a tile is subtracted because world y is negative going down, so this also rounds to
		// the nearest centre. y = -3.6 gives -4.1 / 10 = -0.41, so row 4.
		float yPercent = (aPosition.y - tileHeight / 2f) / totalTileHeight;

		// The clamp runs from -(size - 1) because the y percent is normally negative; with the Abs
		// below, a far-off position lands on an edge node instead of going out of range.
		int xIndex = Mathf.Clamp((int)(gridWidth * xPercent), -(gridWidth - 1), gridWidth - 1);
		int yIndex = Mathf.Clamp((int)(gridHeight * yPercent), -(gridHeight - 1), gridHeight - 1);

		// Abs also turns small positive x or y values back into valid indices, so a position just
		// off the top or left edge maps to row or column 0, 1 and so on.
		return grid[Mathf.Abs(xIndex), Mathf.Abs(yIndex)];
	}
	
	/// <summary>
	/// Get the node on the grid at the specified indices
	/// </summary>
	public PathNode GetNode(int aGridX, int aGridY)
	{
		// Out-of-range indices clamp to the nearest edge node, so neighbour lookups at the border
		// return the border node itself and never throw.
		return grid[Mathf.Clamp(aGridX, 0, gridWidth - 1), Mathf.Clamp(aGridY, 0, gridHeight - 1)];
	}

	/// <summary>
	/// Is the indicated grid position potentially walkable
	/// </summary>
	/// <remarks>Note: This excludes the open check</remarks>
	public bool IsPotentiallyWalkable(int aGridX, int aGridY)
	{
		PathNode node = grid[Mathf.Clamp(aGridX, 0, gridWidth - 1), Mathf.Clamp(aGridY, 0, gridHeight - 1)];
		return (node.Type & NODE_TYPE.PotentiallyWalkable) != 0;
	}

	/// <summary>
	/// Is the indicated grid position potentially a liquid position
	/// </summary>
	private bool IsLiquid(int aGridX, int aGridY)
	{
		PathNode node = grid[Mathf.Clamp(aGridX, 0, gridWidth - 1), Mathf.Clamp(aGridY, 0, gridHeight - 1)];
		return (node.Type & NODE_TYPE.Liquid) != 0;
	}

	/// <summary>
	/// Is the indicated grid position open (no obstacles, may be walkable)
	/// </summary>
	private bool IsOpen(int aGridX, int aGridY)
	{
		PathNode node = grid[Mathf.Clamp(aGridX, 0, gridWidth - 1), Mathf.Clamp(aGridY, 0, gridHeight - 1)];
		return (node.Type & NODE_TYPE.Open) != 0;
	}
	
	/// <summary>
	/// Are all grid positions in the line open starting from the indicated position
	/// </summary>
	/// <param name='aStartingGridX'>
	/// The starting grid X
	/// </param>
	/// <param name='aStartingGridY'>
	/// The starting grid Y
	/// </param>
	/// <param name='aAmountToCheck'>
	/// The amount to check starting at the origin position and moving either right or down
	/// </param>
	/// <param name='aHorizontalCheck'>
	/// If checking horizontally, this will be true; otherwise check will be vertical where this is false
	/// </param>
	private bool IsOpen(int aStartingGridX, int aStartingGridY, int aAmountToCheck, bool aHorizontalCheck = true)
	{
		// Move in along horizontal
		if (aHorizontalCheck)
		{
			// Columns past the right edge clamp to the last column, so that column is checked
			// again instead of the call failing.
			for (int xIndex = aStartingGridX; xIndex < aStartingGridX + aAmountToCheck; ++xIndex)
			{
				PathNode node = grid[Mathf.Clamp(xIndex, 0, gridWidth - 1), Mathf.Clamp(aStartingGridY, 0, gridHeight - 1)];
				if ((node.Type & NODE_TYPE.Open) == 0)
				{
					return false;
				}
			}
			return true;
		}
		// Move down along vertical
		else
		{
			// Walks down the grid (increasing y), which is downward in the world as well.
			for (int yIndex = aStartingGridY; yIndex < aStartingGridY + aAmountToCheck; ++yIndex)
			{
				PathNode node = grid[Mathf.Clamp(aStartingGridX, 0, gridWidth - 1), Mathf.Clamp(yIndex, 0, gridHeight - 1)];
				if ((node.Type & NODE_TYPE.Open) == 0)
				{
					return false;
				}
			}
			return true;
		}
	}

	/// <summary>
	/// Determines the available jump nodes on the grid to be used by ground-based navigation agents.
	/// </summary>
	/// <remarks>At least for now, jump nodes are the same for all types, and jumping is constrained by a vertical height</remarks>
	private void DetermineJumpPoints()
	{
		// Rebuilt from scratch; the result is the same for every enemy type.
		jumpNodes = new List<PathNode>();
		
		// Start from the bottom left and go to right, then up one, all the while checking if this position is potentially walkable
		for (int yIndex = 0; yIndex < gridHeight; ++yIndex)
		{
			for (int xIndex = 0; xIndex < gridWidth; ++xIndex)
			{
				// Find nodes that are
				// 1) Walkable
				// 2) Have a non-walkable node above them (in this grid y indices are decreasing as going up; pulling in the node from above y=0 so above is on index i - 1)
				// 3) Can be navigated to from a path next to them, either
				//    a) Natural "drop off" into a hazard (water or some other special terrain)
				//    b) A horizonal flat surface to navigate nearby
				if (IsPotentiallyWalkable(xIndex, yIndex) && IsPotentiallyWalkable(xIndex, yIndex - 1) && !IsOpen(xIndex, yIndex + 1))
				{
					// Check for natural "drop off" liquids or hazards
					if (IsLiquid(xIndex - 1, yIndex + 1) || IsLiquid(xIndex + 1, yIndex + 1) ||
						// Check for horizontal opportunity to meander    Even if the platform is longer, an airborne enemy does not need this much room to jump
						IsOpen(xIndex - 1, yIndex, 3, false) || IsOpen(xIndex + 1, yIndex, 3, false))
					{
						// Add to jump points
						jumpNodes.Add(GetNode(xIndex, yIndex));
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the reachable jump nodes at this node which has potential for the agent to load that node, either "downstream" on a falling trajectory, or by jumping onto the node
	/// </summary>
	/// <returns>List (could be empty) of jump nodes</returns>
	/// <param name="aOriginNode">Origin node.</param>
	/// <param name="aMaxRange">Max range to search for jump points</param>
	/// <param name="aCheckAgainst">Layers to use in netcast to see if a jump arc is viable </param>
	public List<PathNode> GetJumpNodes(PathNode aOriginNode, float aMaxRange, LayerMask aCheckAgainst)
	{		
		List<PathNode> loadableNodes;
		
		// Try to get the value that would have been stored from an earlier routine run
		if (!cachedJumpNodes.TryGetValue(aOriginNode, out loadableNodes))
		{
			// This is a node that could be jumped off of, go see if others could be loaded from here:
			// A) "Down-streamable" which works whenever the origin node is below one of the jump points but horizontally accessible within a flying enemy jump range
			// or
			// B) Jump check - Yes for each "peak" there are two arcs but that is a bit tricky, so think of it as a portion of one arc that the jumping agent could either go up or
			// down on based on the current node
			loadableNodes = jumpNodes.FindAll(n =>
			{
				return aOriginNode.Location.WithinRange(n.Location, aMaxRange) &&
						(
							// Jump check? If there is a jumpable trajectory consider this node as a load point
							IsValidJump(aOriginNode, n, aCheckAgainst) ||
							// Streaming down - if the origin node's grid Y is two beneath this jump node we can stream to that node - 2 is the minimum that counts as "downstreamable"
							(aOriginNode.GridY >= n.GridY + 2 && IsValidJump(aOriginNode, GetNode(n.GridX, n.GridY - 1), aCheckAgainst))
						);
			});
			
			// Cache them
			cachedJumpNodes[aOriginNode] = loadableNodes;
		}
		
		return loadableNodes;
	}
	
	private bool IsValidJump(PathNode aConnectingNode, PathNode aJumpNode, LayerMask aCheckAgainst)
	{
		// The start is raised 0.1 so that the line does not begin inside the origin's own surface.
		// Only the first hit is kept, since the buffer holds one result.
		int hits = Physics2D.LinecastNonAlloc(aConnectingNode.Location + Vector2.up * 0.1f, aJumpNode.Location, jumpRaycast, aCheckAgainst);
		if (hits > 0)
		{
			// It is possible to hit the destructible tile even though it is the node we want to go to
			// So for those cases, issue a linecast all and see if anything else was hit in the way
			if (jumpRaycast[0].collider.CompareTag("Destructible") && jumpRaycast[0].transform.position.ToVector2() != aJumpNode.Location)
			{
				bool blocked = true;
				RaycastHit2D[] hits2 = Physics2D.LinecastAll(jumpRaycast[0].transform.position, aJumpNode.Location, aCheckAgainst);
				foreach (var hit in hits2)
				{
					if (!hit.collider.CompareTag("Destructible"))
					{
						jumpRaycast[0] = hit;
						blocked = false;
						break;
					}
				}
				
				if (blocked)
				{
					// When only destructible tiles lie between the tile and the target, the jump
					// is accepted.
					return true;
				}
			}
		
			// Any hit that is not exactly on the target's location counts as blocked; this is an
			// exact Vector2 comparison.
			if (jumpRaycast[0].point != aJumpNode.Location)
			{
				return false;
			}
		}
		
		return true;
	}

	/// <summary>
	/// Caches the path that is given. After this, paths will be reused until the cached path is cleared.
	/// </summary>
	/// <remarks>This assumes all paths have the same origin node</remarks>
	public void CachePath(PathNode aStartingNode, ENEMY_TYPE aPathType, List<PathNode> aPath)
	{
		MultiDictionary<PathNode, CachedPath> cachedPath = null;
		if (!cachedPaths.TryGetValue(aPathType, out cachedPath))
		{
			cachedPath = new MultiDictionary<PathNode, CachedPath>();
			cachedPaths[aPathType] = cachedPath;
		}
		
		// The list is stored by reference, so callers pass a copy when they keep editing their own
		// list.
		cachedPath.Add(aStartingNode, new CachedPath(aPath));
	}
	
	/// <summary>
	/// Finds a previously cached path based on 1) A known goal, and 2) The type of enemy
	/// </summary>
	/// <remarks>This could be defined in terms of a list of goals but that makes the cache search O(n^2)</remarks>
	/// <param name="aPath">A (possibly subset) path from the cached results when a path was found</param>
	public List<PathNode> FindCachedPath(PathNode aStartingNode, PathNode aGoalNode, ENEMY_TYPE aPathType)
	{
		MultiDictionary<PathNode, CachedPath> cachedPath = null;
		if (cachedPaths.TryGetValue(aPathType, out cachedPath))
		{
			List<CachedPath> cachedPathValues = null;
			if (cachedPath.TryGetValue(aStartingNode, out cachedPathValues))
			{
				foreach(var path in cachedPathValues)
				{
					List<PathNode> pathFound = path.GetPathToPoint(aGoalNode);
					if (pathFound != null)
					{
						return pathFound;
					}
				}
			}
			
		}
		
		return null;
	}

	public void AddOpenNode(PathNode aNode)
	{
        // Every opened node is recorded so ClearOpenNodes can reset just those nodes instead of
        // the whole grid.
        scanned.Add(aNode);
		open.Add(aNode); 
	}
	
	public void ClearOpenNodes()
	{
		// This must run before each search: IsOpen, HeapIndex and ConnectingNode persist on the
		// nodes between searches, and a stale HeapIndex would make a node look already queued.
		foreach (var node in scanned)
		{
			node.IsOpen = true;
			node.HeapIndex = -1;
			node.ConnectingNode = null;
		}
		
		scanned.Clear();
		open.Clear();
	}
	
	public void DrawGizmos()
	{
		if (jumpNodes != null)
		{
			for (int i = 0; i < jumpNodes.Count; ++i)
			{
				Gizmos.color = Color.white;
				Gizmos.DrawWireSphere(jumpNodes[i].Location, 0.5f);	
			}		
		}
	}
}
