/*
 * Marks a loadout player as ready. Entering sets Ready, broadcasts the loadout, saves the profile
 * and votes true; leaving votes false, clears Ready and broadcasts again. mBack sends Back unless
 * draterex.Flow is active.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoadoutReady : State
{
    LoadoutUIController loadoutUI;

    public float platformRaiseSpeed = .5f;
    public float platformLowerSpeed = .25f;

    #region State Interface
    public override List<string> SetupTransitionKeys()
    {
        List<string> keys = new List<string>();
        keys.Add("Back");
        return keys;
    }

    public override void Initialize() 
    {
        base.Initialize();

        loadoutUI = GetComponent<LoadoutUIController>();
    }

    public override void DoEnable() 
    {
        Debug.Log("LoadoutReady::DoEnable");
        loadoutUI.omniUI.PlayerDescription.Ready = true;
        NetMsg.SendLoadoutInfo(loadoutUI.omniUI.PlayerDescription);
        // Save the current profile settings 
        loadoutUI.SaveProfile();

        // Randomize suicide sugar sex
        loadoutUI.omniUI.PlayerDescription.RandomizeSex();

        // HasVoted lets BaseModeLocked re-vote false for this player when it is unlocked.
        loadoutUI.omniUI.HasVoted = true;
        PlayerVotingManager.Instance.Vote(GetSlotNumber(), true, true);
    }

    public override void DoAction()
    {
        if (!loadoutUI.PlayerDescription.CanInput)
            return;

        if (!draterex.Flow.isActive && loadoutUI.omniUI.Input.GetButtonUp("mBack"))
        {
            parentStateMachine.ReceiveMessage("Back");
            AudioController.PlayOneShot("event:/UI/BTN_Back", transform.position);
        }
    }

    int GetSlotNumber()
    {
        // Online play votes with the local slot from draterex.Slot and offline play with the
        // player number; DoDisable uses the same lookup, so both votes name the same slot.
        if (draterex.Status.isOnline)
            return draterex.Slot.findLocal();
        else
            return loadoutUI.omniUI.PlayerDescription.playerNumber;
    }

    public override void DoDisable()
    {
        PlayerVotingManager.Instance.Vote(GetSlotNumber(), false, true);

        // Leaving turns input off and sets ReturningToMenu for the state that opens next.
        loadoutUI.ReturningToMenu = true;
        loadoutUI.PlayerDescription.CanInput = false;
        loadoutUI.omniUI.PlayerDescription.Ready = false;
        NetMsg.SendLoadoutInfo(loadoutUI.omniUI.PlayerDescription);
    }
    #endregion
}
