using System.Collections.Generic;
using UnityEngine;



/// <summary>
/// Holds campaign state in statics, so it persists across scenes until ClearVariables is called.
/// </summary>
public class CampaignManager : Singleton<CampaignManager>
{
    #region Members...
    //-------------------------------------------------------------
    public enum VICTORY_STATE
    {
        playerWon,
        playerLost,
        ongoing
    }

    public Sprite[] friendlyBasesNS;
    public Sprite[] enemyBasesNS;
    public Sprite[] unoccupiedBasesNS;

    public Color establishedConnectionNS;
    public Color activeConnectionNS;
    public Color inactiveConnectionNS;

    public static Sprite[] friendlyBases;
    public static Sprite[] enemyBases;
    public static Sprite[] unoccupiedBases;

    /// <summary>
    /// Maps node key to node. It stays null until SetupNodeMapping runs.
    /// </summary>
    public static Dictionary<string, CampaignTerritoryNode> territoryNodes;
    
    public static Color establishedConnection;
    public static Color activeConnection;
    public static Color inactiveConnection;

    static string activeTerritoryNodeKey = string.Empty;
    static CampaignUI campaignUI;
    static bool canInput = false;
    
    // Tracks whether the player has used an action that incurs loss of the territory they selected...
    static bool primaryActionUsed = false;

    public static VICTORY_STATE currentVictoryState = VICTORY_STATE.ongoing;

    static DIFFICULTY campaignDifficulty;
    //-------------------------------------------------------------
    #endregion
    
    
    
    #region Class Overrides...
    //-------------------------------------------------------------
    void Awake()
    {
        // Serialized inspector fields are copied into statics so static methods can read them.
        friendlyBases = friendlyBasesNS;
        enemyBases = enemyBasesNS;
        unoccupiedBases = unoccupiedBasesNS;

        establishedConnection = establishedConnectionNS;
        activeConnection = activeConnectionNS;
        inactiveConnection = inactiveConnectionNS;
    }

    /// <summary>
    /// This does not reset the connection colours, the active key, input, primaryActionUsed,
    /// victory state or difficulty.
    /// </summary>
    public static void ClearVariables()
    {
        friendlyBases = null;
        enemyBases = null;
        unoccupiedBases = null;
        campaignUI = null;
        territoryNodes = null;
    }
    //-------------------------------------------------------------
    #endregion



    #region Properties...
    //-------------------------------------------------------------

    public static string ActiveTerritoryNodeKey
    {
        get { return activeTerritoryNodeKey; }
        set { activeTerritoryNodeKey = value; }
    }

    public static CampaignUI CampaignDetailsUI
    {
        get { return campaignUI; }
        set { campaignUI = value; }
    }

    public static bool InputState
    {
        get { return canInput; }
        set { canInput = value; }
    }

    public static bool PrimaryActionUsed
    {
        get{ return primaryActionUsed; }
        set{ primaryActionUsed = value; }
    }

    public static DIFFICULTY Difficulty
    {
        get{ return campaignDifficulty; }
        set{ campaignDifficulty = value; }
    }
    //-------------------------------------------------------------
    #endregion



    #region Class Methods...
    //-------------------------------------------------------------
    public static void SetupNodeMapping()
    {
        // Needs campaignUI to be set first. A duplicate node key makes Add throw.
        territoryNodes = new Dictionary<string, CampaignTerritoryNode>();
        
        foreach( GameObject obj in campaignUI.territoryNodes )
        {
            CampaignTerritoryNode node = obj.GetComponent<CampaignTerritoryNode>();
            territoryNodes.Add( node.data.key, node );
        }
    }

    public static CampaignTerritoryNode GetTerritoryNode( string key )
    {
        // An unknown key throws KeyNotFoundException instead of returning null.
        return territoryNodes[ key ];
    }

    public static CampaignTerritoryNode GetActiveTerritoryNode()
    {
        // Returns null when no campaign UI has been assigned.
        return ( campaignUI != null ) ? campaignUI.GetTerritoryNode( activeTerritoryNodeKey ) : null;
    }

    /// <summary>
    /// Goes through the territory nodes to check if the player has won the campaign.
    /// Ommited check for units because the general assumption is that when the player loses
    /// all planets, theyll also lose all units.
    /// </summary>
    /// <returns></returns>
    public static bool HasPlayerWonCampaign()
    {
        // The player wins once no territory still belongs to the Alien faction. Neutral nodes do
        // not stop the win.
        foreach( GameObject obj in campaignUI.territoryNodes )
        {
            CampaignTerritoryNode node = obj.GetComponent<CampaignTerritoryNode>();

            // Campaign won't be over until all aliens are wiped out...
            if( node.data.faction == CampaignTerritoryNode.FACTION.Alien )
            {
                return false;
            }
        }
        
        return true;
    }

    /// <summary>
    /// Goes through the territory nodes to check if the player has lost the campaign.
    /// </summary>
    /// <returns>True if the player has lost, false otherwise.</returns>
    public static bool HasPlayerLostCampaign()
    {
        // The player loses only when no territory belongs to the Player faction.
        foreach( GameObject obj in campaignUI.territoryNodes )
        {
            CampaignTerritoryNode node = obj.GetComponent<CampaignTerritoryNode>();
            
            // As long as a terrritory is friendly, campaign can go on...
            if( node.data.faction == CampaignTerritoryNode.FACTION.Human )
            {
                return false;
            }
        }
        
        return true;
    }

    public static void UpdateNodeConnectors()
    {
        CampaignNodeConnector connType;
        foreach( GameObject obj in campaignUI.nodeConnectors )
        {
            connType = obj.GetComponent<CampaignNodeConnector>();
            connType.UpdateConnector();
        }
    }

    /// <summary>
    /// Saves the status of the territory nodes and passes it on to game info manager
    /// </summary>
    public static void SaveCampaign()
    {
        // Only nodes already in the saved profile are updated. Any saved key that has no live node
        // throws.
        foreach( CampaignNodeData node in Singleton<GameInfoManager>.Instance.HostDescription.Profile.oldCampaignData.nodes )
        {
            node.faction = territoryNodes[ node.key ].data.faction;
            node.level = territoryNodes[ node.key ].data.level;
        }

        Singleton<GameInfoManager>.Instance.HostDescription.Profile.oldCampaignData.primaryActionUsed = primaryActionUsed;
        Singleton<GameInfoManager>.Instance.HostDescription.Profile.oldCampaignData.difficulty = campaignDifficulty;
        // The node states are written to the profile before this save, so it stores the current
        // faction and level.
        Singleton<GameInfoManager>.Instance.SavePlayerProfile( Singleton<GameInfoManager>.Instance.HostDescription );
    }

    /// <summary>
    /// This function saves the campaign, and then goes back to the campaign selecti menu, to be used for ending the level
    /// </summary>
    public static void ExitCampaign()
    {
        // The save comes before the scene load, because loading may destroy the UI the nodes
        // belong to.
        SaveCampaign();
        Singleton<GameInfoManager>.Instance.LoadScene("CampaignSelect", false);
    }

    public static void DisplayAlert(string text)
    {
        campaignUI.DisplayAlert(text);
    }

    public static void HideAlert()
    {
        campaignUI.HideAlert();
    }
    //-------------------------------------------------------------
    #endregion
}
