/*
 * Colours a connector line by the factions of the two territories it joins. It is established when
 * both are Human, active when exactly one is, and inactive when neither is.
 */
using UnityEngine;
using UnityEngine.UI;

public class CampaignNodeConnector : MonoBehaviour {
    /// <summary>
    /// Index 0 is read as the incoming node and index 1 as the outgoing node; both must be assigned
    /// before UpdateConnector runs.
    /// </summary>
    public CampaignTerritoryNode[] connectedTerritoryNodes = new CampaignTerritoryNode[2];

    Image image;


    public void UpdateConnector()
    {
        CampaignTerritoryNode incomingNode = connectedTerritoryNodes[0];
        CampaignTerritoryNode outgoingNode = connectedTerritoryNodes[1];

        // The Image is fetched lazily, so connectors can be updated before this component has run
        // any start-up code.
        if(image == null)
        {
            image = GetComponent<Image>();
        }

        switch(incomingNode.data.faction)
        {
            case CampaignTerritoryNode.FACTION.Human:
                image.color = outgoingNode.data.faction == CampaignTerritoryNode.FACTION.Human ? CampaignManager.establishedConnection : CampaignManager.activeConnection;
                break;
            case CampaignTerritoryNode.FACTION.Alien:
                // The Alien and Unoccupied cases use the same rule: active only when the other end
                // is Human.
                image.color = outgoingNode.data.faction != CampaignTerritoryNode.FACTION.Human ? CampaignManager.inactiveConnection : CampaignManager.activeConnection;
                break;
            case CampaignTerritoryNode.FACTION.Unoccupied:
                image.color = outgoingNode.data.faction != CampaignTerritoryNode.FACTION.Human ? CampaignManager.inactiveConnection : CampaignManager.activeConnection;
                break;
        }            
    }
}
