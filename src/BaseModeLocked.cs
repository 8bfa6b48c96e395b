/*
 * Holds a panel in a locked state until a release of the mBack button or a call to Unlock sends
 * the Unlock message to the parent state machine. DoEnable turns player input on, hides the input
 * prompts and sets the locked flag, and DoDisable shows the prompts again and clears the flag.
 * DisplayUnlockPrompt lets callers pass an int to show or hide the unlock prompt. The prompt can
 * appear only in offline play, for a local player slot, or in the Loadout scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

/// <summary>
/// Base Locked mode for equipment, tools, gear and goo locked states
/// </summary>
public class BaseModeLocked : State
{
    [SerializeField]
    OmniUIController omniUI;
    [SerializeField]
    GameObject inputPromptsContainer;
    [SerializeField]
    PromptContainer unlockPrompt;
    [SerializeField]
    [Tooltip("If Requires Unlock is true this state will not be able to unlock itself.")]
    bool requiresUnlock = false;

    /// <summary>
    /// Manual locked flag for filtering out input during off frames
    /// </summary>
    bool locked;
    
    public bool Locked { get { return locked; } }

    #region State Interface
    public override List<string> SetupTransitionKeys()
    {
        List<string> keys = new List<string>();
        keys.Add("Unlock");
        return keys;
    }

    public override void DoEnable() 
    {
        omniUI.PlayerDescription.CanInput = true;

        if (inputPromptsContainer != null)
            inputPromptsContainer.SetActive(false);
        
        locked = true;
    }

    public override void DoAction()
    {
        // A state with requiresUnlock set ignores mBack here, so it can be left through Unlock but
        // not by this input.
        if (omniUI.Input == null || !omniUI.PlayerDescription.CanInput || requiresUnlock)
            return;

        if (omniUI.Input.GetButtonUp("mBack"))
        {
            // A player who has voted re-votes with false for its player number before the state
            // changes.
            if (omniUI.HasVoted)
                PlayerVotingManager.Instance.Vote(omniUI.PlayerDescription.playerNumber, false, true);

            parentStateMachine.ReceiveMessage("Unlock");
        }
    }
    #endregion

    public void Unlock()
    {
        parentStateMachine.ReceiveMessage("Unlock");
    }
    
    public void DisplayUnlockPrompt(int aDisplay)
    {
        // Convert.ToBoolean maps 0 to false and any other value to true, so 1 or -1 both request
        // display.
        ProcessUnlockPromptDisplaying(Convert.ToBoolean(aDisplay));
    }
    
    void ProcessUnlockPromptDisplaying(bool aDisplay)
    {
        if (unlockPrompt != null)
        {
            if (aDisplay)
            {
                if (!draterex.Status.isOnline || draterex.Slot.isLocal(omniUI.PlayerDescription.playerNumber) || GameInfoManager.Instance.ActiveScene.name == "Loadout")
                {
                    unlockPrompt.gameObject.SetActive(true);
                }
                else
                {
                    unlockPrompt.gameObject.SetActive(false);
                }
            }
            else
            {
                unlockPrompt.gameObject.SetActive(false);
            }
        }
    }
    
    public override void DoDisable()
    {
        base.DoDisable();

        if (inputPromptsContainer != null)
            inputPromptsContainer.SetActive(true);
        
        locked = false;
    }
}
