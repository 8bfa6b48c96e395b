/*
 * Drives the side panel for a selected human fort node. ActivatePane stores the node,
 * CheckActionStatus grades reinforce, trap and mech against the node's data and the shared goo
 * balance, and UpdateText fills the fort name, morale, troops, mech and trap labels. Pointer
 * handlers show or hide a shared tooltip. Each click handler charges goo, updates the node, then
 * reruns UpdateText, CheckActionStatus and its own enter handler, so the buttons and tooltip match
 * the new state. Morale is worked out from neighbouring alien nodes each time and is not stored.
 */
using UnityEngine;
using UnityEngine.UI;

namespace HiveJump.Campaign
{
	public class HumanInfoPane : MonoBehaviour
	{
		public Button reinforceButton;

		public Button trapButton;

		public Button mechButton;

		public Text titleText;

		public Text costText;

		public Text descriptionText;

		public Text gooText;

		public Text fortNameText;

		public Text moraleText;

		public Text troopCountText;

		public Text mechStatusText;

		public Text trapStatusText;

		/// <summary>
		/// Set by ActivatePane and read by every other method, so ActivatePane must run before any
		/// handler.
		/// </summary>
		private CampaignNode selectedNode;

		private ActionStatus reinforceStatus;

		private ActionStatus trapStatus;

		private ActionStatus mechStatus;

		/// <summary>
		/// Indexed by the number of alien neighbours, clamped to 4, so four or more neighbours all
		/// show the last entry.
		/// </summary>
		private string[] moraleDescriptions = new string[]
		{
			"Relaxed",
			"Stalwart",
			"Nervous",
			"Frightened",
			"Game over, man!"
		};

		public void ActivatePane(CampaignNode campaignNode)
		{
			this.selectedNode = campaignNode;
			this.CheckActionStatus();
			this.titleText.gameObject.SetActive(false);
			this.costText.gameObject.SetActive(false);
			this.descriptionText.gameObject.SetActive(false);
			this.UpdateText();
			base.gameObject.SetActive(true);
		}

		/// <summary>
		/// Reinforce is Unavailable once troops reach the 999 cap, trap once it is set, and mech
		/// once it is online; otherwise each is NotEnoughGoo below its price (500, 2000 or 5000)
		/// and Available above it. Only Available keeps a button interactable.
		/// </summary>
		private void CheckActionStatus()
		{
			CampaignNodeData nodeData = this.selectedNode.nodeData;
			CampaignInfo instance = CampaignInfo.Instance;
			int goo = instance.Goo;
			if (nodeData.troopCount >= 999)
			{
				this.reinforceStatus = ActionStatus.Unavailable;
			}
			else if (goo < 500)
			{
				this.reinforceStatus = ActionStatus.NotEnoughGoo;
			}
			else
			{
				this.reinforceStatus = ActionStatus.Available;
			}
			if (nodeData.isTrapped)
			{
				this.trapStatus = ActionStatus.Unavailable;
			}
			else if (goo < 2000)
			{
				this.trapStatus = ActionStatus.NotEnoughGoo;
			}
			else
			{
				this.trapStatus = ActionStatus.Available;
			}
			if (nodeData.isMechOnline)
			{
				this.mechStatus = ActionStatus.Unavailable;
			}
			else if (goo < 5000)
			{
				this.mechStatus = ActionStatus.NotEnoughGoo;
			}
			else
			{
				this.mechStatus = ActionStatus.Available;
			}
			this.reinforceButton.interactable = (this.reinforceStatus == ActionStatus.Available);
			this.trapButton.interactable = (this.trapStatus == ActionStatus.Available);
			this.mechButton.interactable = (this.mechStatus == ActionStatus.Available);
		}

		public void UpdateText()
		{
			CampaignInfo instance = CampaignInfo.Instance;
			this.gooText.text = instance.Goo.ToString();
			int alienNeighbours = 0;
			// Counts connected nodes of the Alien faction: two alien neighbours give index 2,
			// "Nervous", and six are clamped to index 4, "Game over, man!".
			foreach (CampaignNode current in this.selectedNode.connectedNodes)
			{
				if (current.nodeData.faction == Faction.Alien)
				{
					alienNeighbours++;
				}
			}
			this.fortNameText.text = this.selectedNode.nodeData.baseName;
			this.moraleText.text = "Morale: " + this.moraleDescriptions[Mathf.Min(alienNeighbours, 4)];
			this.troopCountText.text = string.Format("Troops: {0}", this.selectedNode.nodeData.troopCount);
			this.mechStatusText.text = ((!this.selectedNode.nodeData.isMechOnline) ? "Mech: Offline" : "Mech: Online");
			this.trapStatusText.text = ((!this.selectedNode.nodeData.isTrapped) ? "Trap: Not Set" : "Trap: Set");
		}

		public void OnReinforcePointerEnter()
		{
			if (this.reinforceStatus == ActionStatus.Unavailable)
			{
				this.titleText.text = "Reinforce";
				this.descriptionText.text = "Maximum troops deployed!";
				this.titleText.gameObject.SetActive(true);
				this.costText.gameObject.SetActive(false);
				this.descriptionText.gameObject.SetActive(true);
			}
			else
			{
				this.titleText.text = "Reinforce";
				this.costText.text = 500.ToString() + " goo";
				this.descriptionText.text = "Add 200 troops to fort defenses.";
				this.costText.color = ((this.reinforceStatus != ActionStatus.NotEnoughGoo) ? Color.yellow : Color.red);
				this.titleText.gameObject.SetActive(true);
				this.costText.gameObject.SetActive(true);
				this.descriptionText.gameObject.SetActive(true);
			}
		}

		public void OnReinforcePointerExit()
		{
			this.titleText.gameObject.SetActive(false);
			this.costText.gameObject.SetActive(false);
			this.descriptionText.gameObject.SetActive(false);
		}

		/// <summary>
		/// Charges goo without checking the balance, relying on CheckActionStatus having disabled
		/// the button when goo is short.
		/// </summary>
		public void OnReinforcePointerClick()
		{
			CampaignInfo instance = CampaignInfo.Instance;
			// The old count is kept so that only the troops actually added are recorded: at 900
			// troops the new count is min(1100, 999) = 999, so 99 is added to
			// reinforcementsOrdered and reinforce then turns Unavailable.
			int troopCount = this.selectedNode.nodeData.troopCount;
			this.selectedNode.nodeData.troopCount = Mathf.Min(this.selectedNode.nodeData.troopCount + 200, 999);
			instance.Goo -= 500;
			instance.gooSpent += 500;
			this.selectedNode.PlaySmallBlipPing();
			base.StartCoroutine(this.selectedNode.PlayNodeAnimation(NodeAnimationType.FortReinforce, false));
			int reinforcements = this.selectedNode.nodeData.troopCount - troopCount;
			instance.reinforcementsOrdered += reinforcements;
			this.selectedNode.UpdateNodeImage();
			this.UpdateText();
			this.CheckActionStatus();
			this.OnReinforcePointerEnter();
		}

		public void OnTrapPointerEnter()
		{
			if (this.trapStatus == ActionStatus.Unavailable)
			{
				this.titleText.text = "Set Trap";
				this.descriptionText.text = "Trap prepared!";
				this.titleText.gameObject.SetActive(true);
				this.costText.gameObject.SetActive(false);
				this.descriptionText.gameObject.SetActive(true);
			}
			else
			{
				this.titleText.text = "Set Trap";
				this.costText.text = 2000.ToString() + " goo";
				this.descriptionText.text = "Prevents hive creation at this location.";
				this.costText.color = ((this.trapStatus != ActionStatus.NotEnoughGoo) ? Color.yellow : Color.red);
				this.titleText.gameObject.SetActive(true);
				this.costText.gameObject.SetActive(true);
				this.descriptionText.gameObject.SetActive(true);
			}
		}

		public void OnTrapPointerExit()
		{
			this.titleText.gameObject.SetActive(false);
			this.costText.gameObject.SetActive(false);
			this.descriptionText.gameObject.SetActive(false);
		}

		public void OnTrapPointerClick()
		{
			CampaignInfo instance = CampaignInfo.Instance;
			this.selectedNode.PlaySmallBlipPing();
			base.StartCoroutine(this.selectedNode.PlayNodeAnimation(NodeAnimationType.Trap, false));
			// The flag is set before CheckActionStatus so the trap turns Unavailable and the
			// re-entered tooltip reads "Trap prepared!".
			this.selectedNode.nodeData.isTrapped = true;
			// The goo is deducted before CheckActionStatus, so the other actions are graded
			// against the new balance.
			instance.Goo -= 2000;
			instance.gooSpent += 2000;
			this.UpdateText();
			this.CheckActionStatus();
			this.OnTrapPointerEnter();
		}

		public void OnMechPointerEnter()
		{
			if (this.mechStatus == ActionStatus.Unavailable)
			{
				this.titleText.text = "Mech Guardian";
				this.descriptionText.text = "Guardian mech online!";
				this.titleText.gameObject.SetActive(true);
				this.costText.gameObject.SetActive(false);
				this.descriptionText.gameObject.SetActive(true);
			}
			else
			{
				this.titleText.text = "Mech Guardian";
				this.costText.text = 5000.ToString() + " goo";
				this.descriptionText.text = "Power up guardian mech for one turn.";
				this.costText.color = ((this.mechStatus != ActionStatus.NotEnoughGoo) ? Color.yellow : Color.red);
				this.titleText.gameObject.SetActive(true);
				this.costText.gameObject.SetActive(true);
				this.descriptionText.gameObject.SetActive(true);
			}
		}

		public void OnMechPointerExit()
		{
			this.titleText.gameObject.SetActive(false);
			this.costText.gameObject.SetActive(false);
			this.descriptionText.gameObject.SetActive(false);
		}

		public void OnMechPointerClick()
		{
			CampaignInfo instance = CampaignInfo.Instance;
			this.selectedNode.PlaySmallBlipPing();
			base.StartCoroutine(this.selectedNode.PlayNodeAnimation(NodeAnimationType.Mech, false));
			// Setting isMechOnline makes the next CheckActionStatus mark the mech Unavailable, so
			// the re-entered tooltip reads "Guardian mech online!".
			this.selectedNode.nodeData.isMechOnline = true;
			instance.Goo -= 5000;
			instance.gooSpent += 5000;
			this.UpdateText();
			this.CheckActionStatus();
			this.OnMechPointerEnter();
		}
	}
}
