/*
 * A UI state that shows its pane while enabled, hides it when disabled, and fills its texts on
 * request. UpdateButtonInfo copies a CampaignActionButton's key, cost and description unless the
 * button is marked justAction. ClearButtonInfo empties those three fields, and
 * UpdateNodeInformation sets the node name.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DetailPane : State
{
    public Text actionName;
    public Text actionCost;
    public Text actionDescription;
    public Text nodeName;
    public GameObject detailPane;

    public override List<string> SetupTransitionKeys()
    {
        List<string> transitionMessages = new List<string>();
        return transitionMessages;
    }

    public override void Initialize()
    {
        base.Initialize();
    }

    public override void DoEnable()
    {
        base.DoEnable();
        detailPane.SetActive(true);
    }

    public void UpdateButtonInfo(GameObject button)
    {
        CampaignActionButton campaignButton = button.GetComponent<CampaignActionButton>();

        // Buttons marked justAction leave the previous texts in place.
        if (!campaignButton.justAction)
        {
            actionName.text = campaignButton.key;
            actionCost.text = "Cost: " + campaignButton.cost.ToString();
            actionDescription.text = campaignButton.description;
        }
    }

    public void ClearButtonInfo()
    {
        actionName.text = string.Empty;
        actionCost.text = string.Empty;
        actionDescription.text = string.Empty;
    }

    public void UpdateNodeInformation(string nodeKey = null)
    {
        // Called with no argument, the default null is assigned to the node name.
        nodeName.text = nodeKey;
    }

    public override void DoDisable()
    {
        base.DoDisable();
        detailPane.SetActive(false);
    }
}
