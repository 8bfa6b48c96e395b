/*
 * Keeps a node list with a map from each node to its index, so the start of the path up to any
 * node it holds is found with one lookup.
 */
using System.Collections.Generic;

public class CachedPath
{
	private List<PathNode> path;
	
	private Dictionary<PathNode, int> map;
	
	public CachedPath(List<PathNode> aPath)
	{
		path = aPath;
		
		map = new Dictionary<PathNode, int>();
		for (int i = 0; i < path.Count; ++i)
		{
			// A node listed twice keeps its last index.
			map[path[i]] = i;
		}
	}
	
	public List<PathNode> Path
	{
		get { return path; }
	}
	
	public List<PathNode> GetPathToPoint(PathNode aNode)
	{
		int count = -1;
		if (map.TryGetValue(aNode, out count))
		{
			// Index 3 returns the first four nodes, including the goal.
			return path.GetRange(0, count + 1);
		}
		
		return null;
	}
}
