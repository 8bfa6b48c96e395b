/*
 * Runs the side panel for an unoccupied campaign node, which offers recon, trap, quick build and
 * attack. ActivatePane must be called first: it stores the node, caches whether each paid action
 * is possible given the node's state and the current goo, and fills in the node's text.
 * Pointer-enter handlers show a cost tooltip based on those cached statuses, and pointer-exit
 * handlers hide it. Recon and trap clicks spend goo, change the node's data and then recompute
 * status and text. Quick build and attack hand the node to the human side through CampaignInfo.
 */
using UnityEngine;
using UnityEngine.UI;

namespace HiveJump.Campaign {
    public class UnoccupiedInfoPane : MonoBehaviour {
        #region Variables

        // UI Components
        public Button reconButton;
        public Button trapButton;
        public Button quickBuildButton;
        public Button attackButton;
        public Text titleText;
        public Text costText;
        public Text descriptionText;
        public Text gooText;
        public Text nodeNameText;
        public Text lastOwnerText;
        public Text trapStatusText;

        /// <summary>
        /// Set only by ActivatePane and dereferenced by every other handler, so the pane must be
        /// activated before any button event arrives.
        /// </summary>
        private CampaignNode selectedNode;

        // Actions
        private ActionStatus reconStatus;
        /// <summary>
        /// These cached statuses are recomputed only by CheckActionStatus, which runs on activation
        /// and after recon or trap clicks. Tooltips and button states read them as they were at
        /// that moment.
        /// </summary>
        private ActionStatus trapStatus;
        private ActionStatus quickBuildStatus;
        #endregion

        #region UI Methods

        public void ActivatePane(CampaignNode campaignNode) {
            CampaignInfo campaignInfo = CampaignInfo.Instance;

            // Update attacked node
            selectedNode = campaignNode;

            // Check action status
            CheckActionStatus();

            // If attack already used, disable button
            attackButton.gameObject.SetActive(!campaignInfo.attackedThisTurn);

            // Disable text elements
            titleText.gameObject.SetActive(false);
            costText.gameObject.SetActive(false);
            descriptionText.gameObject.SetActive(false);

            // Update node text
            UpdateText();

            // Display this upon updated information
            this.gameObject.SetActive(true);
        }

        /// <summary>
        /// Ranks each action in this order: Unavailable when already done, then NotEnoughGoo when
        /// below cost, otherwise Available. Costs are compared with less-than, so exactly 500 goo
        /// allows recon. Quick build has no done state, so it is only ever NotEnoughGoo or
        /// Available. A button is interactable only when its action is Available.
        /// </summary>
        private void CheckActionStatus() {
            CampaignNodeData nodeData = selectedNode.nodeData;
            CampaignInfo campaignInfo = CampaignInfo.Instance;
            int gooAmount = campaignInfo.Goo;

            // Check recon
            if(nodeData.connectionsKnown) {
                reconStatus = ActionStatus.Unavailable;
            }
            else if(gooAmount < 500) {
                reconStatus = ActionStatus.NotEnoughGoo;
            }
            else {
                reconStatus = ActionStatus.Available;
            }

            // Check trap
            if(nodeData.isTrapped) {
                trapStatus = ActionStatus.Unavailable;
            }
            else if(gooAmount < 2000) {
                trapStatus = ActionStatus.NotEnoughGoo;
            }
            else {
                trapStatus = ActionStatus.Available;
            }

            // Check quick build
            if(gooAmount < 4000) {
                quickBuildStatus = ActionStatus.NotEnoughGoo;
            }
            else {
                quickBuildStatus = ActionStatus.Available;
            }

            // Update button status
            reconButton.interactable = (reconStatus == ActionStatus.Available);
            trapButton.interactable = (trapStatus == ActionStatus.Available);
            quickBuildButton.interactable = (quickBuildStatus == ActionStatus.Available);
        }

        public void UpdateText() {
            CampaignInfo campaignInfo = CampaignInfo.Instance;

            // Update goo text
            gooText.text = campaignInfo.Goo.ToString();

            // Update node name
            nodeNameText.text = "Unoccupied Territory";

            // Update last owner
            switch(selectedNode.nodeData.lastOwner) {
                // Any faction value not listed in this switch leaves the previous last-owner text
                // in place.
                case Faction.Unoccupied:
                    lastOwnerText.text = "Last Owner: Unknown";
                    break;
                case Faction.Human:
                    lastOwnerText.text = "Last Owner: Humans";
                    break;
                case Faction.Alien:
                    lastOwnerText.text = "Last Owner: Ordovicians";
                    break;
            }

            // Update trap
            if(selectedNode.nodeData.isTrapped) {
                trapStatusText.text = "Trap: Set";
            }
            else {
                trapStatusText.text = "Trap: Not Set";
            }
        }

        /// <summary>
        /// For an action already done, the tooltip shows only the title and description. Otherwise
        /// the cost is shown in red when unaffordable and yellow when affordable.
        /// </summary>
        public void OnReconPointerEnter() {
            // If recon has already been performed
            if(reconStatus == ActionStatus.Unavailable) {
                titleText.text = "Recon";
                descriptionText.text = "Recon performed!";

                // Enable text elements
                titleText.gameObject.SetActive(true);
                costText.gameObject.SetActive(false);
                descriptionText.gameObject.SetActive(true);
            }
            else {
                titleText.text = "Recon";
                // The displayed 500 has to match the threshold in CheckActionStatus and the
                // deduction in OnReconPointerClick, because each writes the number separately.
                costText.text = 500.ToString() + " goo";
                descriptionText.text = "Reveal connected nodes.";

                // Set text color and status based on resources
                if(reconStatus == ActionStatus.NotEnoughGoo) {
                    costText.color = Color.red;
                }
                else {
                    costText.color = Color.yellow;
                }

                // Enable text elements
                titleText.gameObject.SetActive(true);
                costText.gameObject.SetActive(true);
                descriptionText.gameObject.SetActive(true);
            }
        }

        public void OnReconPointerExit() {
            // Disable text elements
            titleText.gameObject.SetActive(false);
            costText.gameObject.SetActive(false);
            descriptionText.gameObject.SetActive(false);
        }

        /// <summary>
        /// The handler does not check reconStatus or the goo balance itself. CheckActionStatus
        /// leaves the button non-interactable unless recon is Available.
        /// </summary>
        public void OnReconPointerClick() {
            CampaignInfo campaignInfo = CampaignInfo.Instance;

            // Subtract goo amount
            campaignInfo.Goo -= 500;
            campaignInfo.gooSpent += 500;

            // Play blip sound
            selectedNode.PlaySmallBlipPing();

            // Play recon animation
            StartCoroutine(selectedNode.PlayNodeAnimation(NodeAnimationType.Recon, false));

            // Reveal all nodes
            selectedNode.nodeData.connectionsKnown = true;

            // Marks every node linked to this one as visible, then asks CampaignInfo to apply the
            // new visibility.
            foreach(CampaignNode connectedNode in selectedNode.connectedNodes) {
                connectedNode.nodeData.isVisible = true;
            }

            campaignInfo.UpdateNodeVisibility();

            // Update node text & action status
            UpdateText();
            // Recomputing status after the flags change turns recon to Unavailable. Re-running the
            // hover handler then swaps the tooltip to the performed message while the pointer is
            // still over the button.
            CheckActionStatus();

            // Refresh pointer enter
            OnReconPointerEnter();
        }

        public void OnTrapPointerEnter() {
            // If node has already been trapped
            if(trapStatus == ActionStatus.Unavailable) {
                titleText.text = "Set Trap";
                descriptionText.text = "Trap prepared!";

                // Enable text elements
                titleText.gameObject.SetActive(true);
                costText.gameObject.SetActive(false);
                descriptionText.gameObject.SetActive(true);
            }
            else {
                titleText.text = "Set Trap";
                costText.text = 2000.ToString() + " goo";
                // The 2000 here has to stay in step with the check in CheckActionStatus and the
                // deduction in OnTrapPointerClick.
                descriptionText.text = "Prevents hive creation at this location.";

                // Set text color and status based on resources
                if(trapStatus == ActionStatus.NotEnoughGoo) {
                    costText.color = Color.red;
                }
                else {
                    costText.color = Color.yellow;
                }

                // Enable text elements
                titleText.gameObject.SetActive(true);
                costText.gameObject.SetActive(true);
                descriptionText.gameObject.SetActive(true);
            }
        }

        public void OnTrapPointerExit() {
            // Disable text elements
            titleText.gameObject.SetActive(false);
            costText.gameObject.SetActive(false);
            descriptionText.gameObject.SetActive(false);
        }

        /// <summary>
        /// Follows the same flow as recon, at 2000 goo. The trap flag is set, then
        /// CheckActionStatus makes trap Unavailable and the tooltip switches to the prepared
        /// message.
        /// </summary>
        public void OnTrapPointerClick() {
            CampaignInfo campaignInfo = CampaignInfo.Instance;

            // Play blip sound
            selectedNode.PlaySmallBlipPing();

            // Play trap animation
            StartCoroutine(selectedNode.PlayNodeAnimation(NodeAnimationType.Trap, false));

            // Set to trapped
            selectedNode.nodeData.isTrapped = true;

            // Subtract goo amount
            campaignInfo.Goo -= 2000;
            campaignInfo.gooSpent += 2000;

            // Update node text & action status
            UpdateText();
            CheckActionStatus();

            // Refresh pointer enter
            OnTrapPointerEnter();
        }

        /// <summary>
        /// Quick build has no Unavailable state, so this tooltip always shows the 4000 cost.
        /// </summary>
        public void OnQuickBuildPointerEnter() {
            titleText.text = "Quick Build";
            costText.text = 4000.ToString() + " goo";
            descriptionText.text = "Build a fort without losing a turn.";

            // Set text color and status based on resources
            if(quickBuildStatus == ActionStatus.NotEnoughGoo) {
                costText.color = Color.red;
            }
            else {
                costText.color = Color.yellow;
            }

            // Enable text elements
            titleText.gameObject.SetActive(true);
            costText.gameObject.SetActive(true);
            descriptionText.gameObject.SetActive(true);
        }

        public void OnQuickBuildPointerExit() {
            // Disable text elements
            titleText.gameObject.SetActive(false);
            costText.gameObject.SetActive(false);
            descriptionText.gameObject.SetActive(false);
        }

        /// <summary>
        /// When a foothold is required, FinishFoothold runs instead of the 4000 goo charge, so that
        /// build costs nothing. Neither attackedThisTurn nor the pane's cached statuses change
        /// here.
        /// </summary>
        public void OnQuickBuildPointerClick() {
            CampaignInfo campaignInfo = CampaignInfo.Instance;

            // If attack was occurring
            if(campaignInfo.footholdRequired) {
                campaignInfo.FinishFoothold();
            }
            else {
                // Subtract goo amount
                campaignInfo.Goo -= 4000;
                campaignInfo.gooSpent += 4000;
            }

            // Play blip sound
            selectedNode.PlaySmallBlipPing();

            // Set node to human
            campaignInfo.SetNodeToHuman(selectedNode, campaignInfo.troopsFromUnoccupiedBuild);

            // Play sound
            AudioController.PlayOneShot("event:/Campaign UI/STRAT_BUILDFORT", transform.position);
        }

        /// <summary>
        /// Converts the node using the attack troop count at no goo cost and marks the turn's
        /// attack as used, which ActivatePane reads to hide the attack button. Unlike quick build,
        /// FinishFoothold runs after the node has been converted.
        /// </summary>
        public void OnAttackNodeButtonClick() {
            CampaignInfo campaignInfo = CampaignInfo.Instance;

            // Play blip sound
            selectedNode.PlaySmallBlipPing();

            // Set node to human
            campaignInfo.SetNodeToHuman(selectedNode, campaignInfo.troopsFromUnoccupiedAttack);

            // Play sound
            AudioController.PlayOneShot("event:/Campaign UI/STRAT_BUILDFORT", transform.position);

            // Indicate that attack has been used
            campaignInfo.attackedThisTurn = true;

            // If attack was occurring
            if(campaignInfo.footholdRequired) {
                campaignInfo.FinishFoothold();
            }
        }
        #endregion
    }
}
