/*
 * Drives the side panel for a selected alien hive node. ActivatePane stores the node,
 * CheckActionStatus grades scan, psionic sweep and bombard against the node's flags and the shared
 * CampaignInfo goo balance, and UpdateText fills the stat labels. Pointer enter and exit handlers
 * show or hide a shared tooltip made of title, cost and description. Each click handler charges
 * goo, changes the node's data, then reruns UpdateText, CheckActionStatus and its own enter
 * handler, so the labels, buttons and tooltip match the new state at once.
 */
using UnityEngine;
using UnityEngine.UI;

namespace HiveJump.Campaign
{
	public class AlienInfoPane : MonoBehaviour
	{
		public Button scanButton;

		public Button psyButton;

		public Button bombardButton;

		public Button jumpHiveButton;

		public Text titleText;

		public Text costText;

		public Text descriptionText;

		public Text gooText;

		public Text nodeNameText;

		public Text strengthText;

		public Text depthText;

		public Text queenStatusText;

		/// <summary>
		/// Set by ActivatePane and read by every other method, so ActivatePane must run before any
		/// handler.
		/// </summary>
		private CampaignNode selectedNode;

		private ActionStatus scanStatus;

		private ActionStatus psyStatus;

		private ActionStatus bombardStatus;

		/// <summary>
		/// Indexed by hiveLevel - 1, so hiveLevel must lie from 1 to 5; level 3 shows "Moderate".
		/// </summary>
		private string[] hiveDifficultyDescriptions = new string[]
		{
			"Very Weak",
			"Weak",
			"Moderate",
			"Strong",
			"Very Strong"
		};

		/// <summary>
		/// Depth shown for a hive with a queen, indexed by hiveLevel - 1; levels 1 to 4 all show 9.
		/// </summary>
		private int[] hiveDepthsWithQueen = new int[]
		{
			9,
			9,
			9,
			9,
			12
		};

		/// <summary>
		/// Depth shown for a queenless hive; hiveLevel 2 reads index 1 and shows 6.
		/// </summary>
		private int[] hiveDepthsWithoutQueen = new int[]
		{
			3,
			6,
			9,
			12,
			12
		};

		/// <summary>
		/// Hides the jump button once an attack was made this turn and hides the tooltip parts
		/// before the pane is shown.
		/// </summary>
		public void ActivatePane(CampaignNode campaignNode)
		{
			CampaignInfo instance = CampaignInfo.Instance;
			this.selectedNode = campaignNode;
			this.jumpHiveButton.gameObject.SetActive(!instance.attackedThisTurn);
			this.CheckActionStatus();
			this.titleText.gameObject.SetActive(false);
			this.costText.gameObject.SetActive(false);
			this.descriptionText.gameObject.SetActive(false);
			this.UpdateText();
			base.gameObject.SetActive(true);
		}

		/// <summary>
		/// Each action is Unavailable when already used or barred, NotEnoughGoo below its price
		/// (500, 1500 or 3000), and Available otherwise; only Available leaves its button
		/// interactable.
		/// </summary>
		private void CheckActionStatus()
		{
			CampaignNodeData nodeData = this.selectedNode.nodeData;
			CampaignInfo instance = CampaignInfo.Instance;
			int goo = instance.Goo;
			if (nodeData.scanned)
			{
				this.scanStatus = ActionStatus.Unavailable;
			}
			else if (goo < 500)
			{
				this.scanStatus = ActionStatus.NotEnoughGoo;
			}
			else
			{
				this.scanStatus = ActionStatus.Available;
			}
			// The sweep is also barred on every node while psyAvailable is false, whatever this
			// node's own state.
			if (nodeData.psyScanned || !instance.psyAvailable)
			{
				this.psyStatus = ActionStatus.Unavailable;
			}
			else if (goo < 1500)
			{
				this.psyStatus = ActionStatus.NotEnoughGoo;
			}
			else
			{
				this.psyStatus = ActionStatus.Available;
			}
			// Barring level 1 keeps the decrement in OnBombardPointerClick from going below 1, and
			// a queen hive at level 4 is barred too; a queen hive at level 5 can be bombarded
			// once, down to 4, and still shows depth 9.
			if (nodeData.bombarded || nodeData.hiveLevel == 1 || (nodeData.hasQueen && nodeData.hiveLevel == 4))
			{
				this.bombardStatus = ActionStatus.Unavailable;
			}
			else if (goo < 3000)
			{
				this.bombardStatus = ActionStatus.NotEnoughGoo;
			}
			else
			{
				this.bombardStatus = ActionStatus.Available;
			}
			this.scanButton.interactable = (this.scanStatus == ActionStatus.Available);
			this.psyButton.interactable = (this.psyStatus == ActionStatus.Available);
			this.bombardButton.interactable = (this.bombardStatus == ActionStatus.Available);
		}

		public void UpdateText()
		{
			CampaignInfo instance = CampaignInfo.Instance;
			this.gooText.text = instance.Goo.ToString();
			this.nodeNameText.text = "Ordovician Hive";
			// Strength and depth stay hidden until a scan, and queen status until a psionic sweep;
			// each is revealed independently.
			if (!this.selectedNode.nodeData.scanned)
			{
				this.strengthText.text = "Strength: ???????";
				this.depthText.text = "Depth: ???????";
			}
			else
			{
				this.strengthText.text = "Strength: " + this.hiveDifficultyDescriptions[this.selectedNode.nodeData.hiveLevel - 1];
				// At level 4 the depth reads 9 with a queen and 12 without one.
				this.depthText.text = "Depth: " + ((!this.selectedNode.nodeData.hasQueen) ? this.hiveDepthsWithoutQueen[this.selectedNode.nodeData.hiveLevel - 1] : this.hiveDepthsWithQueen[this.selectedNode.nodeData.hiveLevel - 1]);
			}
			if (!this.selectedNode.nodeData.psyScanned)
			{
				this.queenStatusText.text = "Queen: ???????";
			}
			else
			{
				this.queenStatusText.text = ((!this.selectedNode.nodeData.hasQueen) ? "Queen: NO" : "Queen: YES");
			}
		}

		public void OnScanPointerEnter()
		{
			// The unavailable branch shows no cost; otherwise the cost is red when goo is short
			// and yellow when it is affordable.
			if (this.scanStatus == ActionStatus.Unavailable)
			{
				this.titleText.text = "Scan Hive";
				this.descriptionText.text = "Scan performed!";
				this.titleText.gameObject.SetActive(true);
				this.costText.gameObject.SetActive(false);
				this.descriptionText.gameObject.SetActive(true);
			}
			else
			{
				this.titleText.text = "Scan Hive";
				this.costText.text = 500.ToString() + " goo";
				this.descriptionText.text = "Reveal hive strength and depth.";
				this.costText.color = ((this.scanStatus != ActionStatus.NotEnoughGoo) ? Color.yellow : Color.red);
				this.titleText.gameObject.SetActive(true);
				this.costText.gameObject.SetActive(true);
				this.descriptionText.gameObject.SetActive(true);
			}
		}

		public void OnScanPointerExit()
		{
			this.titleText.gameObject.SetActive(false);
			this.costText.gameObject.SetActive(false);
			this.descriptionText.gameObject.SetActive(false);
		}

		/// <summary>
		/// Charges goo without checking the balance, relying on CheckActionStatus having made the
		/// button non-interactable when goo is short.
		/// </summary>
		public void OnScanPointerClick()
		{
			CampaignInfo instance = CampaignInfo.Instance;
			instance.sonarScans++;
			instance.Goo -= 500;
			instance.gooSpent += 500;
			this.selectedNode.PlaySmallBlipPing();
			base.StartCoroutine(this.selectedNode.PlayNodeAnimation(NodeAnimationType.Scan, false));
			// The flag is set before UpdateText so the labels reveal the result; CheckActionStatus
			// then marks the scan Unavailable, so the re-entered tooltip reads "Scan performed!".
			this.selectedNode.nodeData.scanned = true;
			this.selectedNode.UpdateNodeImage();
			this.UpdateText();
			this.CheckActionStatus();
			this.OnScanPointerEnter();
		}

		public void OnPsyPointerEnter()
		{
			if (this.psyStatus == ActionStatus.Unavailable)
			{
				this.titleText.text = "Psionic Sweep";
				// Separates a sweep that is blocked on every node from one already done on this
				// node.
				this.descriptionText.text = ((!CampaignInfo.Instance.psyAvailable) ? "Psionic sweep unavailable." : "Psionic sweep performed!");
				this.titleText.gameObject.SetActive(true);
				this.costText.gameObject.SetActive(false);
				this.descriptionText.gameObject.SetActive(true);
			}
			else
			{
				this.titleText.text = "Psionic Sweep";
				this.costText.text = 1500.ToString() + " goo";
				this.descriptionText.text = "Check for a queen at this location.";
				this.costText.color = ((this.psyStatus != ActionStatus.NotEnoughGoo) ? Color.yellow : Color.red);
				this.titleText.gameObject.SetActive(true);
				this.costText.gameObject.SetActive(true);
				this.descriptionText.gameObject.SetActive(true);
			}
		}

		public void OnPsyPointerExit()
		{
			this.titleText.gameObject.SetActive(false);
			this.costText.gameObject.SetActive(false);
			this.descriptionText.gameObject.SetActive(false);
		}

		public void OnPsyPointerClick()
		{
			CampaignInfo instance = CampaignInfo.Instance;
			instance.psychicReadings++;
			instance.Goo -= 1500;
			instance.gooSpent += 1500;
			this.selectedNode.PlaySmallBlipPing();
			base.StartCoroutine(this.selectedNode.PlayNodeAnimation(NodeAnimationType.PsyScan, false));
			this.selectedNode.nodeData.psyScanned = true;
			this.selectedNode.UpdateNodeImage();
			this.UpdateText();
			this.CheckActionStatus();
			this.OnPsyPointerEnter();
		}

		public void OnBombardPointerEnter()
		{
			if (this.bombardStatus == ActionStatus.Unavailable)
			{
				this.titleText.text = "Bombard Hive";
				// The bombarded flag separates a node already bombarded from one that is barred by
				// its level or its queen.
				this.descriptionText.text = ((!this.selectedNode.nodeData.bombarded) ? "Bombard unavailable." : "Bombard performed!");
				this.titleText.gameObject.SetActive(true);
				this.costText.gameObject.SetActive(false);
				this.descriptionText.gameObject.SetActive(true);
			}
			else
			{
				this.titleText.text = "Bombard Hive";
				this.costText.text = 3000.ToString() + " goo";
				this.descriptionText.text = "Reduce hive strength.";
				this.costText.color = ((this.bombardStatus != ActionStatus.NotEnoughGoo) ? Color.yellow : Color.red);
				this.titleText.gameObject.SetActive(true);
				this.costText.gameObject.SetActive(true);
				this.descriptionText.gameObject.SetActive(true);
			}
		}

		public void OnBombardPointerExit()
		{
			this.titleText.gameObject.SetActive(false);
			this.costText.gameObject.SetActive(false);
			this.descriptionText.gameObject.SetActive(false);
		}

		public void OnBombardPointerClick()
		{
			CampaignInfo instance = CampaignInfo.Instance;
			instance.Goo -= 3000;
			instance.gooSpent += 3000;
			this.selectedNode.PlaySmallBlipPing();
			base.StartCoroutine(this.selectedNode.PlayNodeAnimation(NodeAnimationType.Bombard, false));
			instance.bombardments++;
			this.selectedNode.nodeData.bombarded = true;
			// Lowering hiveLevel changes which strength and depth entries UpdateText reads: a
			// queenless level 3 becomes level 2, and its depth goes from 9 to 6.
			this.selectedNode.nodeData.hiveLevel--;
			this.selectedNode.UpdateNodeImage();
			this.UpdateText();
			this.CheckActionStatus();
			this.OnBombardPointerEnter();
		}

		/// <summary>
		/// Passes the node to CampaignInfo.JumpHive; ActivatePane hides this button while
		/// attackedThisTurn is set.
		/// </summary>
		public void OnJumpHiveButtonPointerClick()
		{
			CampaignInfo instance = CampaignInfo.Instance;
			instance.JumpHive(this.selectedNode);
		}
	}
}
