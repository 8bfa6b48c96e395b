using UnityEngine;

[System.Serializable]
public class CampaignNodeData
{
	/// <summary>
	/// Levels are identified by key together with the seed strings.
	/// </summary>
	public string key;				// line prefix
	public string[] seeds;			// seed strings for the levels

	public CampaignTerritoryNode.FACTION faction;
	public int level;
}
