/*
 * Holds the settings for one campaign map button. CampaignUI reads its action and cost, and it
 * sets IsActive to control whether jump and occupy presses take effect.
 */
using UnityEngine;

public class CampaignActionButton : MonoBehaviour {
    public enum CAMPAIGN_ACTION
    {
        jump, occupy, reinforce, endTurn, quit
    }

    public CAMPAIGN_ACTION action;
    public int cost;
    public string key;
    public string description;
    public bool justAction = true;

    bool active;

    #region Properties
    public bool IsActive
    {
        get { return active; }
        set { active = value; }
    }
    #endregion
}
