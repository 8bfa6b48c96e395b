/*
 * Stores one campaign territory's faction and upgrade level, and shows the base sprite that
 * matches them. Capturing, reinforcing and damaging all change data and then pass through
 * UpdateNodeData. That method clamps the level to the sprite array for the faction, sets the
 * sprite, and asks CampaignManager to recolour every connector.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class CampaignTerritoryNode : MonoBehaviour {

    public enum FACTION
    {
        Human, Unoccupied, Alien
    }

    public CampaignNodeData data;
    public GameObject[] adjacentNodes;
    public LineRenderer connectorPrefab;

    private Image nodeImage;
    private Dictionary<GameObject, LineRenderer> connectors;

#region Initialization
    void Start()
    {
        nodeImage = GetComponent<Image>();
    }

#endregion

    public void UpdateTerritoryDetails()
    {
        CampaignManager.CampaignDetailsUI.UpdateDetailPane(gameObject);
    }
    
    public void UpdateTerritory(FACTION incomingFaction)
    {
        // The same faction raises the level by one, and a different faction resets it to 0. A
        // Human node at level 2 goes to 3 when Human again, and to Alien level 0 when Alien takes
        // it.
        data.level = data.faction == incomingFaction ? data.level + 1 : 0;
        data.faction = incomingFaction;
        UpdateNodeData();
    }

    public bool IsMaxLevel()
    {
        switch(data.faction)
        {
            case FACTION.Human:
                // Max level is the last index of the faction's base sprite array; with 4 friendly
                // sprites that is level 3.
                return data.level == CampaignManager.friendlyBases.Length - 1;
            case FACTION.Alien:
                return data.level == CampaignManager.enemyBases.Length - 1;
            case FACTION.Unoccupied:
                return data.level == CampaignManager.unoccupiedBases.Length - 1;
        }

        return false;
    }

    public void DamageTerritory()
    {
        // The faction stays the same; at level 0 the decrement gives -1, which UpdateNodeData
        // clamps back to 0.
        data.level--;
        UpdateNodeData();
    }

    public void LoadTerritoryState()
    {
        UpdateNodeData();
    }

    private void UpdateNodeData()
    {
        // Fetched again here because UpdateNodeData can be reached before Start has cached the
        // Image.
        if(nodeImage == null)
        {
            nodeImage = GetComponent<Image>();
        }
        switch (data.faction)
        {
            case FACTION.Human:
                // Clamping keeps the level a valid index, so raising a node already at max level
                // leaves it at max instead of going out of range.
                data.level = Mathf.Clamp(data.level, 0, CampaignManager.friendlyBases.Length - 1);
                nodeImage.sprite = CampaignManager.friendlyBases[data.level];
                break;
            case FACTION.Alien:
                data.level = Mathf.Clamp(data.level, 0, CampaignManager.enemyBases.Length - 1);
                nodeImage.sprite = CampaignManager.enemyBases[data.level];
                break;
            case FACTION.Unoccupied:
                data.level = Mathf.Clamp(data.level, 0, CampaignManager.unoccupiedBases.Length - 1);
                nodeImage.sprite = CampaignManager.unoccupiedBases[data.level];
                break;
        }

        CampaignManager.UpdateNodeConnectors();
    }
}
