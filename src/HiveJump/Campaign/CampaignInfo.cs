using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace HiveJump.Campaign
{
	/// <summary>
	/// The campaign map of one level: its nodes, turn options and statistics. It spends the host's
	/// goo, saves itself into the host profile's campaignData and starts hive jumps.
	/// </summary>
	public class CampaignInfo : MonoBehaviour
	{
		public static CampaignInfo Instance { get; private set; }

		public int campaignLevel = 1;
		public bool attackedThisTurn = false;
		public bool footholdRequired = false;
		public bool psyAvailable = false;

		public int troopsFromUnoccupiedBuild = 200;
		public int troopsFromUnoccupiedAttack = 100;
		public int troopsFromHiveJump = 300;

		public SegmentedConnector connectorPrefab;
		public Transform connectorContainer;
		public string[] fortNames = { "Alpha", "Bravo", "Charlie", "Delta", "Echo", "Foxtrot", "Golf", "Hotel" };

		[HideInInspector] public int fortsLost;
		[HideInInspector] public int fortsBuilt;
		[HideInInspector] public int reinforcementsOrdered;
		[HideInInspector] public int troopsLost;
		[HideInInspector] public int gooSpent;
		[HideInInspector] public int trapsSprung;
		[HideInInspector] public int mechDefenses;
		[HideInInspector] public int bombardments;
		[HideInInspector] public int sonarScans;
		[HideInInspector] public int psychicReadings;
		[HideInInspector] public int alienWavesKilled;
		[HideInInspector] public int hivesCleared;
		[HideInInspector] public int queensEliminated;

		public Dictionary<int, CampaignNode> campaignNodes = new Dictionary<int, CampaignNode>();
		public CampaignNode SelectedNode { get; set; }

		Dictionary<string, SegmentedConnector> connectors = new Dictionary<string, SegmentedConnector>();

		// Hive depth for hive levels 1 to 5, as the alien info pane shows it.
		static readonly int[] hiveDepthsWithQueen = { 9, 9, 9, 9, 12 };
		static readonly int[] hiveDepthsWithoutQueen = { 3, 6, 9, 12, 12 };

		public static string GetSceneName(int aCampaignLevel)
		{
			return "Campaign " + aCampaignLevel;
		}

		/// <summary>
		/// The campaign spends the host profile's goo.
		/// </summary>
		public int Goo
		{
			get { PlayerDescription host = GameInfoManager.Instance.HostDescription; return host != null ? host.Profile.Goo : 0; }
			set { PlayerDescription host = GameInfoManager.Instance.HostDescription; if (host != null) { host.Profile.Goo = value; } }
		}

		void Awake()
		{
			Instance = this;

			foreach (CampaignNode node in FindObjectsOfType<CampaignNode>())
			{
				campaignNodes[node.nodeData.nodeId] = node;
			}
		}

		void OnDestroy()
		{
			if (Instance == this)
			{
				Instance = null;
			}
		}

		/// <summary>
		/// Makes every link two-way and lays one connector per linked pair (once).
		/// </summary>
		public void SetupNodeConnectors()
		{
			foreach (CampaignNode node in campaignNodes.Values)
			{
				foreach (CampaignNode other in node.connectedNodes)
				{
					if (!other.connectedNodes.Contains(node))
					{
						other.connectedNodes.Add(node);
					}

					string key = Mathf.Min(node.nodeData.nodeId, other.nodeData.nodeId) + "-" + Mathf.Max(node.nodeData.nodeId, other.nodeData.nodeId);

					if (connectorPrefab != null && !connectors.ContainsKey(key))
					{
						SegmentedConnector connector = Instantiate(connectorPrefab, connectorContainer != null ? connectorContainer : transform);
						connector.Setup(node, other);
						connectors[key] = connector;
					}
				}
			}
		}

		/// <summary>
		/// Gives a name to every fort that has none: its fixed name, else one no other fort uses.
		/// </summary>
		public void ReassignEmptyFortNames()
		{
			List<string> used = new List<string>();

			foreach (CampaignNode node in campaignNodes.Values)
			{
				if (!string.IsNullOrEmpty(node.nodeData.baseName))
				{
					used.Add(node.nodeData.baseName);
				}
			}

			foreach (CampaignNode node in campaignNodes.Values)
			{
				if (node.nodeData.faction != Faction.Human || !string.IsNullOrEmpty(node.nodeData.baseName))
				{
					continue;
				}

				string name = node.nodeData.fixedName;

				for (int i = 0; string.IsNullOrEmpty(name) || used.Contains(name); i++)
				{
					name = "Fort " + (i < fortNames.Length ? fortNames[i] : (i + 1).ToString());
				}

				node.nodeData.baseName = name;
				used.Add(name);
			}
		}

		public void UpdateNodeImages()
		{
			foreach (CampaignNode node in campaignNodes.Values)
			{
				node.UpdateNodeImage();
			}

			foreach (SegmentedConnector connector in connectors.Values)
			{
				connector.SetSprites();
			}
		}

		/// <summary>
		/// Human nodes and their neighbours are always known; other nodes show once revealed.
		/// </summary>
		public void UpdateNodeVisibility()
		{
			foreach (CampaignNode node in campaignNodes.Values)
			{
				if (node.nodeData.faction == Faction.Human)
				{
					node.nodeData.isVisible = true;

					foreach (CampaignNode other in node.connectedNodes)
					{
						other.nodeData.isVisible = true;
					}
				}
			}

			foreach (CampaignNode node in campaignNodes.Values)
			{
				node.gameObject.SetActive(node.nodeData.isVisible);
			}

			foreach (SegmentedConnector connector in connectors.Values)
			{
				connector.SetSprites();
			}
		}

		public void SetNodeToHuman(CampaignNode aNode, int aTroops)
		{
			CampaignNodeData data = aNode.nodeData;
			data.lastOwner = data.faction;
			data.faction = Faction.Human;
			data.troopCount = aTroops;
			data.hiveLevel = 0;
			data.hasQueen = false;
			data.isVisible = true;
			data.baseName = null;
			fortsBuilt++;

			ReassignEmptyFortNames();
			UpdateNodeVisibility();
			UpdateNodeImages();

			foreach (CampaignNode other in aNode.connectedNodes)
			{
				SegmentedConnector connector;

				if (connectors.TryGetValue(Mathf.Min(data.nodeId, other.nodeData.nodeId) + "-" + Mathf.Max(data.nodeId, other.nodeData.nodeId), out connector))
				{
					StartCoroutine(connector.PlaySpreadAnimation(aNode));
				}
			}
		}

		/// <summary>
		/// Records the jump in the saved campaign, sets up the hive from the node and goes to the
		/// loadout, whose countdown loads the hive.
		/// </summary>
		public void JumpHive(CampaignNode aNode)
		{
			CampaignNodeData data = aNode.nodeData;
			int level = Mathf.Clamp(data.hiveLevel, 1, hiveDepthsWithQueen.Length) - 1;

			SelectedNode = aNode;
			HiveManager.Instance.HiveDepth = data.hasQueen ? hiveDepthsWithQueen[level] : hiveDepthsWithoutQueen[level];
			HiveManager.Instance.HasQueen = data.hasQueen;
			HiveManager.Instance.Difficulty = (DIFFICULTY)Mathf.Clamp(campaignLevel - 1, 0, (int)DIFFICULTY.impossible);
			HiveManager.Instance.CampaignLevel = campaignLevel - 1;
			HiveManager.Instance.JumpSuccess = false;
			GameInfoManager.Instance.GameType = GAME_TYPE.Campaign;

			SaveCampaign(campaignData =>
			{
				campaignData.wasHiveJumped = true;
				campaignData.jumpedHiveId = data.nodeId;
			});

			HiveManager.Instance.JumpStarted = true;
			GameInfoManager.Instance.LoadScene("Loadout", false);
		}

		/// <summary>
		/// No human node is left: the player must build one on unoccupied ground before a turn.
		/// </summary>
		public void StartFoothold()
		{
			SelectedNode = null;
			UpdateNodeVisibility();
			UpdateNodeImages();
		}

		public void FinishFoothold()
		{
			footholdRequired = false;
			SaveCampaign(null);
		}

		public void StartPlayerTurn()
		{
			SelectedNode = null;
			UpdateNodeVisibility();
			UpdateNodeImages();
		}

		/// <summary>
		/// Writes the campaign into the host profile (creating the record once) and saves the profile.
		/// aBeforeSave may add to the record first.
		/// </summary>
		public void SaveCampaign(Action<CampaignData> aBeforeSave)
		{
			PlayerDescription host = GameInfoManager.Instance.HostDescription;

			if (host == null)
			{
				return;
			}

			if (host.Profile.campaignData == null)
			{
				host.Profile.campaignData = new CampaignData();
			}

			CampaignData data = host.Profile.campaignData;
			data.validData = true;
			data.campaignLevel = campaignLevel;
			data.attackedThisTurn = attackedThisTurn;
			data.footholdRequired = footholdRequired;
			data.fortsLost = fortsLost;
			data.fortsBuilt = fortsBuilt;
			data.reinforcementsOrdered = reinforcementsOrdered;
			data.troopsLost = troopsLost;
			data.gooSpent = gooSpent;
			data.trapsSprung = trapsSprung;
			data.mechDefenses = mechDefenses;
			data.bombardments = bombardments;
			data.sonarScans = sonarScans;
			data.psychicReadings = psychicReadings;
			data.alienWavesKilled = alienWavesKilled;
			data.hivesCleared = hivesCleared;
			data.queensEliminated = queensEliminated;
			data.wasHiveJumped = false;
			data.nodeData.Clear();

			foreach (CampaignNode node in campaignNodes.Values)
			{
				data.nodeData.Add(new CampaignNodeData(node.nodeData));
			}

			if (aBeforeSave != null)
			{
				aBeforeSave(data);
			}

			GameInfoManager.Instance.SavePlayerProfile(host);
		}

		public IEnumerator DelayedAction(float aDelay, Action aAction)
		{
			yield return new WaitForSeconds(aDelay);
			aAction();
		}
	}
}
