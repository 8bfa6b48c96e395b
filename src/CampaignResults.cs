/// <summary>
/// Which campaign levels a profile has won and which intro dialogues it has seen.
/// </summary>
[System.Serializable]
public class CampaignResults
{
	public bool campaignEasyCompleted;
	public bool campaignMediumCompleted;
	public bool campaignHardCompleted;
	public bool campaignImpossibleCompleted;
	public bool[] campaignDialogueViewed = new bool[4];
	// 1-based index of a dialogue to replay on the next campaign start; 0 plays nothing extra.
	public int debugDialogue;

	public CampaignResults() { }
}
