/*
 * Campaign selection screen state with no transitions of its own: on enable it caches the host's
 * input device and plays the tutorial music track. LoadCampaign creates fresh campaign data on the
 * host profile, with the given key and easy difficulty, only when none exists. If a campaign
 * already exists, it is kept and the key is ignored.
 */
using UnityEngine;
using System.Collections.Generic;

public class CampaignSelect : State
{
    public GameObject[] campaignButtons;

    private NetPlayer inputDevice;

    public override List<string> SetupTransitionKeys()
    {
        List<string> transitionMessages = new List<string>();

        return transitionMessages;
    }

    public override void Initialize()
    {
        base.Initialize();
        Singleton<GameInfoManager>.Instance.Initialize();
    }

    public override void DoEnable()
    {
        inputDevice = Singleton<GameInfoManager>.Instance.HostDescription.InputDevice;
        AudioController.PlayTrack(AudioController.MusicTrackList.Tutorial);
    }

    public override void DoAction()
    {

    }

    public void LoadCampaign(string campaignKey)
    {
        if (Singleton<GameInfoManager>.Instance.HostDescription.Profile.oldCampaignData == null)
        {
            Singleton<GameInfoManager>.Instance.HostDescription.Profile.oldCampaignData = new CampaignData();
            Singleton<GameInfoManager>.Instance.HostDescription.Profile.oldCampaignData.key = campaignKey;
            Singleton<GameInfoManager>.Instance.HostDescription.Profile.oldCampaignData.difficulty = DIFFICULTY.easy;
        }
    }

    private void LoadScene(string sceneName)
    {
        Singleton<GameInfoManager>.Instance.LoadScene(sceneName, false);
    }
}
