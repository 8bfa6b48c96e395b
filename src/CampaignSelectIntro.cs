/*
 * Entry state of the campaign select scene. Initialize sets up GameInfoManager and attaches the
 * camera to the scene canvas, and the first DoAction immediately sends "Finished" to move on.
 */
using UnityEngine;
using System.Collections.Generic;

public class CampaignSelectIntro : State
{
    [SerializeField]
    private Canvas sceneCanvas;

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
        base.DoEnable();
    }

    public override void DoAction()
    {
        parentStateMachine.ReceiveMessage("Finished");
    }

}
