/*
 * Prepares the campaign map scene. It wires the campaign UI and node mapping into CampaignManager,
 * then either seeds the profile's saved campaign data from the map's current territories or
 * restores each territory's faction and level from that data. It then refreshes the node
 * connectors and sends "Finished". Initialize runs first so GameInfoManager is set up and the
 * camera is attached to the canvas.
 */
using UnityEngine;
using System.Collections.Generic;

public class CampaignInitialization : State
{
    [SerializeField]
    private Canvas sceneCanvas;

    private CampaignData campaignData;

    public GameObject campaignUI;
    public GameObject cursor;

    public override List<string> SetupTransitionKeys()
    {
        List<string> transitionMessages = new List<string>();

        transitionMessages.Add("Finished");

        return transitionMessages;
    }

    public override void Initialize()
    {
        base.Initialize();
        Singleton<GameInfoManager>.Instance.Initialize();
        CameraUtilities.AttachCameraToCanvas(sceneCanvas);
    }

    public override void DoEnable()
    {
        // Without a mouse, the system cursor is hidden and the on-screen cursor object that the
        // player turn drives is shown instead.
        if (!Singleton<GameInfoManager>.Instance.HostDescription.InputDevice.hasMouse)
        {
            Cursor.visible = false;
            cursor.SetActive(true);
        }

        CampaignManager.CampaignDetailsUI = campaignUI.GetComponent<CampaignUI>();
        CampaignManager.CampaignDetailsUI.SetupUI();
        CampaignManager.SetupNodeMapping();

        // Expects oldCampaignData to be non-null, as CampaignSelect.LoadCampaign creates it. A
        // null or empty node list is treated as a new campaign.
        campaignData = Singleton<GameInfoManager>.Instance.HostDescription.Profile.oldCampaignData;

        if (campaignData.nodes == null || campaignData.nodes.Count == 0)
        {
            SetupCampaignData();
        }
        else
        {
            LoadCampaignData();
        }

        CampaignManager.UpdateNodeConnectors();
        parentStateMachine.ReceiveMessage("Finished");
    }

    public override void DoAction()
    {

    }

    private void SetupCampaignData()
    {
        if (campaignData.nodes == null)
        {
            campaignData.nodes = new List<CampaignNodeData>();
        }
        // Every territory on the map contributes its data entry to the saved node list.
        foreach (CampaignTerritoryNode territoryNode in CampaignManager.territoryNodes.Values)
        {
            campaignData.nodes.Add(territoryNode.data);
        }
       
    }

    private void LoadCampaignData()
    {
        // Each saved entry is looked up by its key in territoryNodes. Faction and level are set
        // before LoadTerritoryState so the node shows the restored values, and the difficulty is
        // restored after all nodes.
        foreach (CampaignNodeData nodeData in campaignData.nodes)
        {
            CampaignManager.territoryNodes[nodeData.key].data.faction = nodeData.faction;          
            CampaignManager.territoryNodes[nodeData.key].data.level = nodeData.level;
            CampaignManager.territoryNodes[nodeData.key].LoadTerritoryState();
        }

        CampaignManager.Difficulty = campaignData.difficulty;
    }
}
