using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Node of the navigation grid that also holds per-search A* state and its position in the open
/// heap.
/// </summary>
[Serializable]
public class PathNode : IHeapItem<PathNode>, IComparable<PathNode>
{
	private Vector2 location;
	private NODE_TYPE type = NODE_TYPE.Walkable;
	private bool isOpen = true;
	private int heapIndex = -1;
	private PathNode connectingNode;
	private float heuristic;
	private float baseCost;
	private int gridX;
	private int gridY;

	public PathNode(int aGridX, int aGridY, Vector2 aLocation)
	{
		gridX = aGridX;
		gridY = aGridY;
		location = aLocation;
		type = NODE_TYPE.Walkable;
	}

	public Vector2 Location
	{
		get { return location; }
	}

	public int GridX
	{
		get { return gridX; }
	}

	public int GridY
	{
		get { return gridY; }
	}

	public NODE_TYPE Type
	{
		get { return type; }
		set { type = value; }
	}

    /// <summary>
    /// Determines if this node has been opened already in current pathfinding routine
    /// </summary>
	public bool IsOpen
	{
		get { return isOpen; }
		set { isOpen = value; }
	}

	public int HeapIndex
	{
		get { return heapIndex; }
		set { heapIndex = value; }
	}

	/// <summary>
	/// Traversal from initial node to this node
	/// </summary>
	public float BaseCost
	{
		get { return baseCost; }
		set { baseCost = value; }
	}

	/// <summary>
	/// Estimated cost from the current node to the goal node
	/// </summary>
	public float Heuristic
	{
		get { return heuristic; }
		set { heuristic = value; }
	}

    /// <summary>
    /// The cost of navigating to this node is measured off the heuristic (how far the path is from the goal) + the amount of terrain covered to this point
    /// </summary>
	public float TotalCost
	{
		get { return heuristic + baseCost; }
	}

	/// <summary>
	/// The node that was connected to this node while doing pathfinding
	/// </summary>
	/// <remarks>This is the crux of A*, the linked list of nodes that represent the best path</remarks>
	public PathNode ConnectingNode
	{
		get { return connectingNode; }
		set { connectingNode = value; }
	}

    /// <summary>
    /// Comparison based on the total cost of the node; break ties with the heuristic as a secondary comparison
    /// </summary>
    /// <remarks>Looked at found costs first, so higher cost is "worse". This sort of compare is being used in node opening, i.e. we want to choose
    /// A) The lower (better) cost nodes
    /// B) For nodes of equal cost, the node with the better heuristic - i.e. it's closer to the goal
    /// </remarks>
    public int CompareTo(PathNode aNodeToCompare)
    {
        // Compare based on total cost - if the comparison here is 0 (equal), then use the heuristic as the secondary comparison
        int comparison = TotalCost.CompareTo(aNodeToCompare.TotalCost);
        if (comparison == 0)
        {
            comparison = Heuristic.CompareTo(aNodeToCompare.Heuristic);
        }

        // The sorting routine to get the next open node is based on the open nodes with the higher costs being in the highest position
        // So invert the comparison to ensure that nodes with LOWER costs are placed in HIGHER positions
        // e.g. 5.54 relative to 6 is more priority than when that node was relative to 7, we are hoping that
        // if the tile was fetched it is lower cost and better heuristic than the other comparison
        return -comparison;
    }

	/// <summary>
	/// Two nodes are equal when their grid coordinates match; location, type and search state are
	/// ignored.
	/// </summary>
	public override bool Equals(object aObject)
	{
		return aObject is PathNode && Equals(aObject as PathNode);
	}

    /// <summary>
    /// NOTE: Equals only needs to match grid X, grid Y
    /// </summary>
	public bool Equals(PathNode aNode)
	{
		return gridX == aNode.GridX && gridY == aNode.GridY;
	}

	/// <summary>
	/// The hash comes from object identity, not from the grid coordinates, so lookups in Dictionary
	/// keys only match the same instance. The grid creates one instance per cell, so that is enough
	/// here.
	/// </summary>
	public override int GetHashCode()
	{
		return base.GetHashCode();
	}
	
	public override string ToString()
	{
		// Lists every flag set on the node, joined with commas.
		IEnumerable<NODE_TYPE> states = type.GetIndividualFlags<NODE_TYPE>();
		StringBuilder stateString = new StringBuilder();
		foreach(var state in states)
		{
			if (stateString.Length != 0)
			{
				stateString.Append(',');
			}
			stateString.Append(state);
		}
		
		return "Grid [" + GridX + ", " + GridY + "] - " + location + ", types: " + stateString.ToString() + ", open: " + isOpen + ", heap index: " + heapIndex;
	}
	
	public string ToStringShort()
	{
		return "Grid [" + GridX + ", " + GridY + "] - " + location;
	}
}
