using UnityEngine;

/// <summary>
/// Destructible tile class.
/// </summary>
public class DestructibleTile : MonoBehaviour
{
	/// <summary>
	/// The path node reference.
	/// </summary>
	private PathNode environmentNode;

	/// <summary>
	/// Initialize this DestructibleTile with the given path node.
	/// </summary>
	/// <param name="aNode">A node.</param>
	public void Initialize (PathNode aNode)
	{
		environmentNode = aNode;
	}

	/// <summary>
	/// Raises the destroy event. Update's its path node to be walkable when destroyed.
	/// </summary>
	void OnDestroy ()
	{
		if (environmentNode != null)
		{
			// Adds the Walkable flag without clearing other node flags, so paths can pass once the
			// tile is gone.
			environmentNode.Type |= NODE_TYPE.Walkable;
		}
	}
}
