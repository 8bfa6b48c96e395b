using System.Collections.Generic;

/// <summary>
/// The older campaign prototype's save (Profile.oldCampaignData).
/// </summary>
[System.Serializable]
public class CampaignData
{
	public string key;
	public DIFFICULTY difficulty;
	public List<CampaignNodeData> nodes = new List<CampaignNodeData>();
	public bool campaignIntroductionViewed = false;
	public bool primaryActionUsed = false;
}
