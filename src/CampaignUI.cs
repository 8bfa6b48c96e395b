/*
 * Drives the campaign map interface. It shows the detail pane and main action button for the
 * selected territory, and turns button presses into campaign moves. SetupUI must run first,
 * because it builds the action-to-button lookup and the pane array that the other methods index.
 * Moves either change territories directly through CampaignTerritoryNode, or hand off to other
 * systems: the campaign controller's state machine for ending the turn, and a scene load for a
 * jump. The money display is refreshed after most operations.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CampaignUI : MonoBehaviour {
    public enum TEXT_TYPE
    {
        playerTurn, enemyTurn, baseLost, baseTaken, campaignLost, campaignWon
    }

    public GameObject[] detailPaneObjects;
    public CampaignActionButton[] actionButtons;
    public GameObject[] territoryNodes;
    public GameObject[] nodeConnectors;
    public GameObject alertBox;
    public FadeUI fadeUI;

    public Text alertText;
    public Text moneyText;

    public GameObject campaignController;

    private CampaignTerritoryNode activeTerritoryNode;
    StateMachine campaignStateMachine;

    private Dictionary<CampaignActionButton.CAMPAIGN_ACTION, CampaignActionButton> actionButtonMapping;
    private ProfileData playerData;
    GameObject activeDetailPane;
    StateMachine campaignUIStateMachine;
    /// <summary>
    /// Indices 0, 1 and 2 hold the Human, Alien and Unoccupied panes, and match the same positions
    /// in detailPaneObjects.
    /// </summary>
    DetailPane[] detailPanes;

    public void SetupUI()
    {
        actionButtonMapping = new Dictionary<CampaignActionButton.CAMPAIGN_ACTION, CampaignActionButton>();
        // The array size comes from detailPaneObjects, but slots 0 to 2 are filled directly, so
        // that array needs at least three entries.
        detailPanes = new DetailPane[detailPaneObjects.Length];
        detailPanes[0] = GetComponent<DetailPaneHuman>();
        detailPanes[1] = GetComponent<DetailPaneAlien>();
        detailPanes[2] = GetComponent<DetailPaneUnoccupied>();

        foreach(CampaignActionButton button in actionButtons)
        {
            // Dictionary.Add throws if two buttons share an action, so each action may appear on
            // only one button.
            actionButtonMapping.Add(button.action, button);
        }

        if(playerData == null)
        {
            // The host profile is cached once and reused; Goo is read from and written to this
            // same object.
            playerData = Singleton<GameInfoManager>.Instance.HostDescription.Profile;
        }

        moneyText.text = playerData.Goo.ToString();

        if(campaignUIStateMachine == null)
        {
            campaignUIStateMachine = GetComponent<StateMachine>();
        }
    }

    public void UpdateDetailPane(GameObject node = null)
    {
        // A null node selects the first entry of territoryNodes.
        activeTerritoryNode = node != null ? node.GetComponent<CampaignTerritoryNode>() : territoryNodes[0].GetComponent<CampaignTerritoryNode>();
        // Jump and occupy are both hidden first, so a Human territory ends with neither one shown.
        actionButtonMapping[CampaignActionButton.CAMPAIGN_ACTION.jump].gameObject.SetActive(false);
        actionButtonMapping[CampaignActionButton.CAMPAIGN_ACTION.occupy].gameObject.SetActive(false);

        CampaignActionButton mainButton = null;

        switch(activeTerritoryNode.data.faction)
        {
            case CampaignTerritoryNode.FACTION.Human:
                //this ensures that if you get skirmished you'll automatically see the correct pane
                if(!detailPaneObjects[0].activeSelf)
                {
                    campaignUIStateMachine.ReceiveMessage("toHuman");
                }

                detailPanes[0].UpdateNodeInformation(activeTerritoryNode.data.key);
                break;
            case CampaignTerritoryNode.FACTION.Alien:
                if(!detailPaneObjects[1].activeSelf)
                {
                    campaignUIStateMachine.ReceiveMessage("toAlien");
                }
                detailPanes[1].UpdateNodeInformation(activeTerritoryNode.data.key);
                actionButtonMapping[CampaignActionButton.CAMPAIGN_ACTION.jump].gameObject.SetActive(true);
                mainButton = actionButtonMapping[CampaignActionButton.CAMPAIGN_ACTION.jump];

                break;
            case CampaignTerritoryNode.FACTION.Unoccupied:
                if (!detailPaneObjects[2].activeSelf)
                {
                    campaignUIStateMachine.ReceiveMessage("toUnoccupied");
                }
                detailPanes[2].UpdateNodeInformation(activeTerritoryNode.data.key);
                actionButtonMapping[CampaignActionButton.CAMPAIGN_ACTION.occupy].gameObject.SetActive(true);
                mainButton = actionButtonMapping[CampaignActionButton.CAMPAIGN_ACTION.occupy];
                break;
        }

        // The main button is usable only if at least one neighbour is Human. For example, an Alien
        // node next to one Human node shows an active jump button.
        if (mainButton != null)
        {
            mainButton.IsActive = false;
            foreach (GameObject adjacentNode in activeTerritoryNode.adjacentNodes)
            {
                CampaignTerritoryNode tempNode = adjacentNode.GetComponent<CampaignTerritoryNode>();
                if (tempNode.data.faction == CampaignTerritoryNode.FACTION.Human)
                {
                    mainButton.IsActive = true;
                    break;
                }
            }
        }

        moneyText.text = playerData.Goo.ToString();
    }
    
    public void ProcessButtonAction(GameObject button)
    {
        // While input is locked, presses are ignored entirely, including the money refresh at the
        // end.
        if(!CampaignManager.InputState)
        {
            return;
        }

        if(campaignStateMachine == null)
        {
            campaignStateMachine = campaignController.GetComponent<StateMachine>();
        }

        CampaignActionButton campaignButton = button.GetComponent<CampaignActionButton>();

        if (campaignButton != null)
        {
            switch (campaignButton.action)
            {
                case CampaignActionButton.CAMPAIGN_ACTION.jump:
                    // A jump locks input and records the target key before leaving for the Loadout
                    // scene; it does not set PrimaryActionUsed.
                    if (campaignButton.IsActive && !CampaignManager.PrimaryActionUsed)
                    {
                        CampaignManager.InputState = false;
                        CampaignManager.ActiveTerritoryNodeKey = activeTerritoryNode.data.key;
                        Singleton<GameInfoManager>.Instance.LoadScene("Loadout", false);
                    }
                    break;
                case CampaignActionButton.CAMPAIGN_ACTION.occupy:
                    if (campaignButton.IsActive && !CampaignManager.PrimaryActionUsed)
                    {
                        // Occupying uses up the turn's primary action. It turns the node Human at
                        // level 0 and rebuilds the pane, so the occupy button gives way to the
                        // Human view.
                        CampaignManager.PrimaryActionUsed = true;
                        activeTerritoryNode.UpdateTerritory(CampaignTerritoryNode.FACTION.Human);
                        UpdateDetailPane(activeTerritoryNode.gameObject);
                        
                    }
                    break;
                case CampaignActionButton.CAMPAIGN_ACTION.reinforce:
                    // Reinforce needs a node below max level and enough Goo; with cost 50 and 120
                    // Goo the balance drops to 70. UpdateTerritory with Human raises the level
                    // only on a Human node and resets it to 0 on any other.
                    if(!activeTerritoryNode.IsMaxLevel() && campaignButton.cost <= playerData.Goo)
                    {
                        playerData.Goo -= campaignButton.cost;
                        activeTerritoryNode.UpdateTerritory(CampaignTerritoryNode.FACTION.Human);
                    }
                    break;
                case CampaignActionButton.CAMPAIGN_ACTION.endTurn:
                    // Ending the turn locks input, resets the primary action for the next turn,
                    // and hides End Turn and Quit until EnablePlayerButtons shows them again.
                    CampaignManager.InputState = false;
                    CampaignManager.PrimaryActionUsed = false;
                    actionButtonMapping[CampaignActionButton.CAMPAIGN_ACTION.endTurn].gameObject.SetActive(false);
                    actionButtonMapping[CampaignActionButton.CAMPAIGN_ACTION.quit].gameObject.SetActive(false);
                    campaignStateMachine.ReceiveMessage("Finished");
                    break;
                case CampaignActionButton.CAMPAIGN_ACTION.quit:
                    CampaignManager.ExitCampaign();
                    break;
            }
        }
        else
        {
            Debug.Log("Nah");
        }
        moneyText.text = playerData.Goo.ToString();
    }

    public CampaignTerritoryNode GetTerritoryNode(string key)
    {
        // A linear search by key that returns the first match, or null when no node has that key.
        CampaignTerritoryNode node = null;
        foreach(GameObject territory in territoryNodes)
        {
            node = territory.GetComponent<CampaignTerritoryNode>();
            if(key == node.data.key)
            {
                return node;
            }
        }
        return null;
    }

    public void EnablePlayerButtons()
    {
        actionButtonMapping[CampaignActionButton.CAMPAIGN_ACTION.endTurn].gameObject.SetActive(true);
        actionButtonMapping[CampaignActionButton.CAMPAIGN_ACTION.quit].gameObject.SetActive(true);
    }

    public void DisplayAlert(string text)
    {
        alertText.text = text;
        alertBox.SetActive(true);
    }

    public void HideAlert()
    {
        alertBox.SetActive(false);
    }
}
