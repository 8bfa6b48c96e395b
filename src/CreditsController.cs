/*
 * Runs the credits scene: input is ignored until GameInfoManager's complete event calls Activate,
 * then any button press shows the input prompts and a back press returns to the main menu. Each
 * press restarts a timer that fades the prompts out after promptVisibilityTime, so they stay
 * visible while the player keeps pressing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class CreditsController : MonoBehaviour
{
    [SerializeField]
    private Canvas creditsCanvas;

    [SerializeField]
    private FadeUI promptContainer;
    
    [SerializeField]
    private PromptContainer[] inputPrompts;
    
    [SerializeField]
    private float promptVisibilityTime;
    
    private bool active;
    
    private void Start()
    {
        Singleton<GameInfoManager>.Instance.TriggerCompleteEvent(null, this.Activate);

        CameraUtilities.AttachCameraToCanvas(this.creditsCanvas);
        
        AudioController.PlayTrack(AudioController.MusicTrackList.Lore);

        // Prompt sprites follow the host's device, mouse or not.
        foreach (PromptContainer prompt in this.inputPrompts)
        {
            InputPromptManager.SetPromptSprite(Singleton<GameInfoManager>.Instance.HostDescription, prompt, Singleton<GameInfoManager>.Instance.HostDescription.InputDevice.hasMouse);
        }
    }

    private void Activate()
    {
        this.active = true;
    }
    
    private void Update()
    {
        if (!this.active || !Singleton<GameInfoManager>.Instance.HostDescription.InputDevice.GetAnyButtonUp())
        {
            return;
        }
        
        if (Singleton<GameInfoManager>.Instance.HostDescription.InputDevice.GetButtonUp("mBack"))
        {
            this.ExitCredits();
            return;
        }
        
        // Cancels a pending fade-out so each press restarts the visibility timer.
        this.StopAllCoroutines();
        
        if (!this.promptContainer.IsFadedIn)
        {
            // While a fade-in is running nothing new starts; its callback begins the timer when it
            // ends.
            if (!this.promptContainer.FadeInProgress)
            {
                this.promptContainer.FadeIn(this.StartPromptFadeOut);
            }
        }
        else
        {
            this.StartPromptFadeOut();
        }
    }

    private void StartPromptFadeOut()
    {
        this.StartCoroutine(this.ProcessPromptFadeOut());
    }
    
    private IEnumerator ProcessPromptFadeOut()
    {
        yield return NetWaitFor.Seconds(this, this.promptVisibilityTime);
    
        this.promptContainer.FadeOut();
    }
    
    public void ExitCredits()
    {
        Singleton<GameInfoManager>.Instance.LoadScene("MainMenu", false);

        // Cleared so presses during the scene load do nothing.
        active = false;
    }
}
