/*
 * Runs the title screen state. Initialize shows the standard press-start text, initializes
 * GameInfoManager and attaches the camera to the main canvas. DoEnable blocks input, skips ahead
 * with Finished when player descriptions already exist, and starts FinishEnable; a frame later
 * that re-enables input and, unless the player just logged out, preloads a scene, starts title
 * music and plays the intro animation. Otherwise DoAction waits for any player's button release,
 * creates a first description for that player if none exists, and sends ProfileSelect. DoDisable
 * clears the logged-out flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Rewired;

public class MainMenuIntro : State
{
    [SerializeField]
    GameObject pressStartTextBlock;
    [SerializeField]
    GameObject pressStartTextBlockWiiU;

    GameObject currentTextBlock;

    MainMenuSharedData sharedData;
    
    NetPlayer activeInputDevice;

    #region State Interface
    public override List<string> SetupTransitionKeys()
    {
        List<string> keys = new List<string>();
        keys.Add("Finished");
        return keys;
    }

    public override void Initialize() 
    {
        base.Initialize();

        // Both press-start blocks are hidden before the standard one is chosen and shown, so the
        // Wii U block stays hidden.
        pressStartTextBlock.SetActive(false);
        pressStartTextBlockWiiU.SetActive(false);

        currentTextBlock = pressStartTextBlock;
        currentTextBlock.SetActive(true);

        GameInfoManager.Instance.Initialize();

        sharedData = GetComponent<MainMenuSharedData>();

        CameraUtilities.AttachCameraToCanvas(sharedData.MainCanvas);
    }

    public override void DoEnable() 
    {
        sharedData.CanInput = false;

        sharedData.MainMenu.Container.SetActive(false);

        bool profileCreated = (GameInfoManager.Instance.PlayerDescriptionCount != 0);

        sharedData.InterfaceAnimator.SetBool("ProfileExists", profileCreated);

        currentTextBlock.gameObject.SetActive(true);

        if (GameInfoManager.Instance.PlayerDescriptionCount != 0)
        {
            foreach (PlayerDescription description in GameInfoManager.Instance.AllPlayerDescriptions)
            {
                // Profiles with inconsistent data get their cached components restored and are
                // saved again before the state moves on.
                if (description.Profile.HasDataInconsistencies)
                {
                    description.Profile.RestoreCachedComponents();

                    GameInfoManager.Instance.SavePlayerProfile(description);
                }
            }

            ChangeState(true);
        }

        // FinishEnable still runs even when ChangeState has already sent Finished above.
        StartCoroutine(FinishEnable());
    }

    IEnumerator FinishEnable()
    {
        // Waiting until the end of the frame lets the rest of this frame run before input is
        // enabled or any scene is preloaded.
        yield return new WaitForEndOfFrame();

        if (!sharedData.LoggedOut)
        {
            // Any saved profile means Loadout is preloaded; with none, Hive is preloaded.
            string sceneToBackgroundLoad = SaveLoadUtilities.profiles.Count > 0 ? "Loadout" : "Hive";

            SceneContainer mainMenuScene = GameInfoManager.Instance.FindSceneContainer("MainMenu");
            
            // When the MainMenu scene needs a completion event, input is enabled only in that
            // event's callback.
            if (mainMenuScene != null && mainMenuScene.RequiresCompletionEvent)
            {
                GameInfoManager.Instance.TriggerCompleteEvent(null, EnableInput);
            }
            else
            {
                EnableInput();
            }

            GameInfoManager.Instance.PreloadScene(sceneToBackgroundLoad);

            // The title track starts unless Title or MissionComplete is already playing.
            if (AudioController.currentTrack != AudioController.MusicTrackList.Title && AudioController.currentTrack != AudioController.MusicTrackList.MissionComplete)
                AudioController.PlayTrack(AudioController.MusicTrackList.Title);

            if (sharedData.InterfaceAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Intro") == false)
            {
                sharedData.InterfaceAnimator.SetTrigger("TransitionTo-Intro");
            }
        }
        else
        {
            EnableInput();
        }
    }

    void EnableInput()
    {
        sharedData.EnableInput(true);
    }

    public override void DoAction()
    {
        if (sharedData.CanInput)
        {
            foreach (NetPlayer player in NetPlayer.Players)
            {
                if (player.GetAnyButtonUp())
                {
                    Debug.Log(player.deviceGUID);
                    
                    sharedData.CanInput = false;

                    if (GameInfoManager.Instance.PlayerDescriptionCount == 0)
                    {
                        // A new description is created only when the list is empty: it goes at
                        // index 0, bound to the pressing player with the default skin. The break
                        // stops at the first player found.
                        PlayerDescription description = new PlayerDescription(0, player);
                        description.SetSkin(sharedData.SkinSupplier.defaultPalette, sharedData.SkinSupplier.defaultIcon);

                        GameInfoManager.Instance.SetPlayerDescription(description);
                    }

                    ChangeState(false);
                    break;
                }
            }
        }
    }

    void ChangeState(bool aSkipProfileSelect) 
    {
        currentTextBlock.SetActive(false);

        GameInfoManager.Instance.HostDescription.SetActiveControllerMap("Menu");

        if (aSkipProfileSelect) 
        {
            parentStateMachine.ReceiveMessage("Finished");
        }
        else
        {
            parentStateMachine.ReceiveMessage("ProfileSelect");
        }
    }

    public override void DoDisable() 
    {
        base.DoDisable();

        sharedData.LoggedOut = false;
    }
    #endregion
}
