/*
 * Holds fields only: CampaignInfo.SaveCampaign copies its options and counters in, clears
 * wasHiveJumped, and refills nodeData with a copy of each node's data. JumpHive then sets the jump
 * fields through the callback.
 */
using System.Collections.Generic;

namespace HiveJump.Campaign
{
	/// <summary>
	/// The campaign map saved into Profile.campaignData: turn options, statistics and every node.
	/// </summary>
	[System.Serializable]
	public class CampaignData
	{
		/// <summary>
		/// SaveCampaign sets this to true on every save.
		/// </summary>
		public bool validData;
		public int campaignLevel;
		public bool attackedThisTurn;
		public bool footholdRequired;

		public int fortsLost;
		public int fortsBuilt;
		public int reinforcementsOrdered;
		public int troopsLost;
		public int gooSpent;
		public int trapsSprung;
		public int mechDefenses;
		public int bombardments;
		public int sonarScans;
		public int psychicReadings;
		public int alienWavesKilled;
		public int hivesCleared;
		public int queensEliminated;

		public List<CampaignNodeData> nodeData = new List<CampaignNodeData>();

		/// <summary>
		/// SaveCampaign resets this to false, and only JumpHive's callback sets it back to true.
		/// </summary>
		public bool wasHiveJumped;
		/// <summary>
		/// This holds the jumped node's nodeId and is meaningful only while wasHiveJumped is true.
		/// </summary>
		public int jumpedHiveId;
	}
}
