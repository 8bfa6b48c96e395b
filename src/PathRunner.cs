using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds flying paths on the shared PathEnvironment grid and moves the object along them node by
/// node.
/// </summary>
public class PathRunner : MonoBehaviour
{
    [SerializeField]
    protected int verticalTileOffset;

	/// <summary>
	/// When this much object moves within the routine (i.e. progresses to the next node in the path), it will try to get to the next point
	/// </summary>
	[SerializeField]
	protected float updateThreshold;

	/// <summary>
    /// The height (y displacement)
    /// </summary>
	[SerializeField]
	protected float verticalDisplacement;
    
	/// <summary>
	/// Amount of positional displacement when spawning
	/// </summary>
	[Tooltip("Amount of positional displacement when spawning")]
	[SerializeField]
	protected Vector3 spawningDisplacement;
    [SerializeField]
    protected int adjacentCost = 7;

    /// <summary>
	/// Speed to reach the displacement once spawning
	/// </summary>
	[Tooltip("Speed to reach the displacement once spawning")]
	[SerializeField]
    protected float spawningDisplacementSpeed = 3f;

    /// <summary>
    /// Layers to check against when viewing if a jump prediction is okay to use for a jump node
    /// </summary>
    [SerializeField]
    protected LayerMask checkAgainst;
	
	[SerializeField]
	private bool viewPath;

	protected PathEnvironment pathEnvironment;
	protected List<PathNode> currentPath;
	protected int currentPathIndex;

	public float VerticalOffset
	{
		get { return verticalTileOffset * pathEnvironment.TileHeight; }
	}

	public PathNode CurrentNode
	{
		get 
		{
			// The bound check matters because the index may run past the end of the path once the
			// last node is reached.
			if (currentPath.Count > 0 && currentPathIndex < currentPath.Count)
			{
				return currentPath[currentPathIndex];
			}
			return null;
		}
	}
	
	public List<PathNode> DuplicatedCurrentPath
	{
		get { return new List<PathNode>(currentPath); }
	}

    public bool HasPath
    {
        get { return currentPath.Count > 0 && currentPathIndex < currentPath.Count; }
    }

	public float VerticalDisplacement
	{
		get
		{
			return verticalDisplacement;
		}
	}

	public Vector3 SpawningDisplacement
	{
		get { return spawningDisplacement; }
	}

	public float SpawningDisplacementSpeed
	{
		get { return spawningDisplacementSpeed; }
	}

	public LayerMask CheckAgainst
	{
		get { return checkAgainst; }
	}

	public virtual void PathRunnerInitialize(PathEnvironment aPathEnviro)
	{
		currentPath = new List<PathNode>();
		pathEnvironment = aPathEnviro;
	}

	/// <summary>
	/// The list is kept by reference, and ResetPath clears currentPath in place, so a list passed
	/// in here is emptied by the next FindPath. The index is not reset here.
	/// </summary>
	public void SetPath(List<PathNode> aPath)
	{
		currentPath = aPath;
	}

    /// <summary>
    /// Determines the Path the object will travel from its current position to the specified goal
    /// </summary>
    /// <param name='aGoal'>
    /// The desired goal position
    /// </param>
	public virtual PATH_RESULT FindPath(Vector2 aStart, Vector2 aGoal, int aScanAttempts = 125, bool aCachePath = false)
	{   
		// Must come first: it resets the search state left on the nodes by the last search on this
		// grid.
		pathEnvironment.ClearOpenNodes();
		
		// Make the current path empty
		ResetPath();		

		// Raise the goal by the vertical tile offset, but keep it one tile below any obstacle above the goal
		Vector3 newGoalVector3 = aGoal;
		newGoalVector3.y += pathEnvironment.TileHeight * verticalTileOffset;
		// Casts from the original goal, raised 0.1, up by the same offset; a hit moves the goal to
		// one tile below the obstacle it struck.
		RaycastHit2D goalHit = Physics2D.Raycast(aGoal + Vector2.up * 0.1f, Vector2.up, pathEnvironment.TileHeight * verticalTileOffset, checkAgainst);
		if (goalHit.collider != null)
		{
			newGoalVector3 = goalHit.point;
			newGoalVector3.y -= pathEnvironment.TileHeight;
			// Don't let the goal go below where it was originally
			if (newGoalVector3.y < aGoal.y)
			{
				newGoalVector3.y = aGoal.y;
			}
		}
		aGoal = newGoalVector3;
		
		// Check if there is already a path so we can bypass creating a new path
		PathNode startingNode = pathEnvironment.GetNode(aStart);
		PathNode goalNode = pathEnvironment.GetNode(aGoal);
		List<PathNode> cachedPath = pathEnvironment.FindCachedPath(startingNode, goalNode, ENEMY_TYPE.Flying);
		
		// A path containing at least two nodes was found
		if (cachedPath != null)
		{
			// Display the path
			currentPath = cachedPath;
			
			// It's possible that the path was cached but there is not enough information stored in the cache to 
			// determine if this object should reuse it
			if (aCachePath && cachedPath.Count > 1)
			{
				// Copy over the cached path - do not copy the reference because this object is mutable and we don't want it to affect
				// the cache paths copy being stored by other object references
				pathEnvironment.CachePath(startingNode, ENEMY_TYPE.Flying, new List<PathNode>(cachedPath));
			}
			
			// Use the cached path we already have
			return PATH_RESULT.Success;
		}
		
		// If it is empty start iterating
		startingNode.BaseCost = 0;
		pathEnvironment.AddOpenNode(startingNode);

		// The number of nodes expanded is capped; hitting the cap returns Failure, while an empty
		// heap breaks out and also returns Failure.
		for (int i = 0; i < aScanAttempts; ++i)
		{
            if (pathEnvironment.OpenNodes.Count == 0)
            {
                break;
            }
            PathNode node = pathEnvironment.OpenNodes.RemoveFirst();

			// Check if the current node has a path
			if (node.Equals(goalNode))
			{
				RetracePath(node, currentPath);

				// Once the path is reversed the first index will be the node the sprite is closest to
				// So it should be told to resume searching at the second index
				// Do this if the path found was larger than one node, and it is being flagged to cache
				// It must span more than one node because that is how the cache is checked above when looking for a path
				// Otherwise the path would not be cached at all and this routine would run every frame when this agent is near the final node
				if (aCachePath && currentPath.Count > 1)
				{
					// Copy off the path for the cache - do not copy the reference because this object is mutable and it is being used by
					// other object references - those results should be exactly as they were when the path was found (i.e. a true "cached" reading)
					pathEnvironment.CachePath(startingNode, ENEMY_TYPE.Flying, new List<PathNode>(currentPath));
				}
				
				// A one-node path means start and goal share a cell; that is reported as
				// SuccessWithoutPath and is never cached.
				return currentPath.Count > 1 ? PATH_RESULT.Success : PATH_RESULT.SuccessWithoutPath;
			}

			// Closed once expanded, so CheckAdjacentNode skips it when neighbours look back at it.
			node.IsOpen = false;

			// Move along the neighbors in any valid direction
			int gridX = node.GridX;
			int gridY = node.GridY;
			// GetNode clamps indices, so at the edge some of the eight neighbours are the node
			// itself or a repeat; the closed check filters those out.
			CheckAdjacentNode(pathEnvironment.GetNode(gridX - 1, gridY - 1), node, goalNode);
            CheckAdjacentNode(pathEnvironment.GetNode(gridX - 1, gridY), node, goalNode);
            CheckAdjacentNode(pathEnvironment.GetNode(gridX - 1, gridY + 1), node, goalNode);
            CheckAdjacentNode(pathEnvironment.GetNode(gridX, gridY + 1), node, goalNode);
            CheckAdjacentNode(pathEnvironment.GetNode(gridX + 1, gridY + 1), node, goalNode);
            CheckAdjacentNode(pathEnvironment.GetNode(gridX + 1, gridY), node, goalNode);
            CheckAdjacentNode(pathEnvironment.GetNode(gridX + 1, gridY - 1), node, goalNode);
            CheckAdjacentNode(pathEnvironment.GetNode(gridX, gridY - 1), node, goalNode);
        }

		return PATH_RESULT.Failure;
	}

	protected virtual void RetracePath(PathNode aEndNode, List<PathNode> aPath)
	{
		// The start node has a null ConnectingNode after ClearOpenNodes, which ends the walk.
		while (aEndNode != null)
		{
			aPath.Add(aEndNode);
			aEndNode = aEndNode.ConnectingNode;
		}
		
		// Reversed so index 0 is the start node and the last index is the goal.
		aPath.ReverseNonAlloc();
	}

	private void CheckAdjacentNode(PathNode aNodeToCheck, PathNode aConnectingNode, PathNode aGoalNode)
	{
        // Is this node not a walkable node?
        if ((aNodeToCheck.Type & NODE_TYPE.Walkable) == 0)
        {
            return;
        }
		
		// Is this node closed for this routine?
		if (!aNodeToCheck.IsOpen)
		{
			return;
		}
		
		// Corner nodes are not navigated
		if ((aNodeToCheck.Type & NODE_TYPE.Corner) != 0)
		{
			return;
		}

        // Check it, insert into the open set if new
        // This node has been visited before - a node's heap index would be set if some node had opened it on its iteration
        if (aNodeToCheck.HeapIndex != -1)
        {
            // BaseCost is the accumulated cost from the start, so this check passes when the
            // route through the connecting node is cheaper than the one stored.
            if (aConnectingNode.BaseCost + adjacentCost < aNodeToCheck.BaseCost)
            {
                // This is a better route to this node than another, so update the node so we choose the one with the
                // lower cost later - value adds the adjacent cost because in grid terms movement is square even if the 
                // content seems diagonal, so the actual value doesn't matter aside from testing against if this is better
                // than the existing path
                aNodeToCheck.BaseCost = aConnectingNode.BaseCost + adjacentCost;
                aNodeToCheck.Heuristic = Vector2.SqrMagnitude(aGoalNode.Location - aNodeToCheck.Location);

                // This node will have beed added ot its components
                aNodeToCheck.ConnectingNode = aConnectingNode;

                // Update this node in the open count
                pathEnvironment.OpenNodes.UpdateItem(aNodeToCheck);
            }
        }
        else
        {
            // Make no adjustments to new nodes - update their heuristic, or how far they are from the goal, and their base cost, or how far they are from the origin
            aNodeToCheck.BaseCost = aConnectingNode.BaseCost + adjacentCost;
            aNodeToCheck.Heuristic = Vector2.SqrMagnitude(aGoalNode.Location - aNodeToCheck.Location);

            // Update its parent
            aNodeToCheck.ConnectingNode = aConnectingNode;

            // Always store in open so it can recieve the ultimate test of being removed and placed on the final path or opened and explored further
            pathEnvironment.AddOpenNode(aNodeToCheck);
        }
    }

    /// <summary>
    /// Moves the object towards its designated goal (as defined in its current path), if one exists
    /// </summary>
    public bool PathRunnerUpdate(out Vector3 aFacingDirection)
    {
		aFacingDirection = Vector3.zero;
        
        // Returns false once the index is past the end, so a caller can tell the path is finished.
        if (currentPathIndex < currentPath.Count)
		{
            Vector3 goal = currentPath[currentPathIndex].Location + Vector2.up * verticalDisplacement;

            // Go to the next node if within a distance, then calculate the direction this enemy will face
            if (transform.position.WithinRange(goal, updateThreshold))
            {
                // Moves on at most one node per update, even when several nodes lie inside the
                // threshold.
                currentPathIndex++;
                if (currentPathIndex < currentPath.Count)
                {
                    goal = currentPath[currentPathIndex].Location + Vector2.up * verticalDisplacement;
                }
            }

            // The direction is unit length, or zero when the object sits exactly on the goal.
            aFacingDirection = Vector3.Normalize(goal - transform.position);
            return true;
		}

        return false;
	}
	
	/// <summary>
	/// Determines if the current node represents an obstructed path position that this object's path has arrived near further resources have been expended
	/// i.e. if a structure is between the enemy and the target, it will find a way around it until that check returns that the object is next to the structure
	/// </summary>
	public virtual bool InRangeOfObstructedGoal(PathNode aTargetNode, PathNode aCurrentNode)
	{
		return false;
	}

	/// <summary>
	/// Determines if the object is able to navigate at all at its current position
	/// </summary>
	/// <remarks>Subclasses can use this to see if their type of agent is allowed in certain areas, like is this flying, swimming, etc.</remarks>
	public virtual bool IsInNavigablePosition(GameObject aGameObject)
	{
		return (pathEnvironment.GetNode(aGameObject.transform.position).Type & NODE_TYPE.Walkable) != 0;
	}

	public virtual bool IsAtNode(PathNode aEnvironmentNode)
	{
		// Compute a grid structure from this object to see where it is
		PathNode objectNode = pathEnvironment.GetNode(transform.position);

		// See if the node index is horizontally at the same node, and that it is within a certain node range vertically
		return objectNode.GridX == aEnvironmentNode.GridX && Mathf.Abs(aEnvironmentNode.GridY - objectNode.GridY).IsWithinRange(verticalTileOffset);
	}
	
	public virtual Vector3 GetTargetPosition(GameObject aGameObject)
	{
		return aGameObject.transform.position;
	}

	/// <summary>
	/// Makes the current path empty
	/// </summary>
	public virtual void ResetPath()
	{
		currentPath.Clear();
		currentPathIndex = 0;
	}

	private void OnDrawGizmos()
	{
		if (viewPath && currentPath != null)
		{
			for (int i = 0; i < currentPath.Count - 1; ++i)
			{
				DebugUtilities.DrawArrow(true, currentPath[i].Location, currentPath[i + 1].Location - currentPath[i].Location, 1f, 0.25f, 20f);
			}
		}
	}
}
