using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Loadout state where the player picks their jumper and skin. "Finished" moves on to the next
/// loadout step and "Back" returns to the profile step.
/// </summary>
public class LoadoutJumperSelect : State
{
    [SerializeField]
    LoadoutSharedData loadoutSharedData;
    
    LoadoutUIController loadoutUI;

    #region State Interface
    public override List<string> SetupTransitionKeys()
    {
        List<string> keys = new List<string>();
        keys.Add("Finished");
        keys.Add("Back");
        return keys;
    }

    /// <summary>
    /// The UI controller must sit on the same GameObject, because every other method here
    /// dereferences it without a null check.
    /// </summary>
    public override void Initialize() 
    {
        base.Initialize();

        loadoutUI = GetComponent<LoadoutUIController>();
    }

    /// <summary>
    /// The callbacks are assigned on enable and cleared on disable, so the shared omni UI only ever
    /// reports to the state that is currently active.
    /// </summary>
    public override void DoEnable() 
    {
        // Set up ui controller
        loadoutUI.omniUI.ReturnCallback = ReturnToPreviousState;
        loadoutUI.omniUI.FinishedCallback = ProceedToNextState;
        
        // Opening a menu requires a reset because it sets both menus to theshould both be open /closed states, by setting it to anything but theshould both be open - nothing will be open and the user wont be able to interact
        loadoutUI.omniUI.openedSection = -1;
        
        // Return to the main matching screen if we came from there, otherwise set up normally
        if (loadoutUI.ReturningToMenu)
        {
            // When coming back from a later step, the already chosen customization is shown again
            // and unlocked, without recomputing the skin.
            loadoutUI.omniUI.ShowMenu(MODE_TYPE.customization, "Set");
            loadoutUI.omniUI.UnlockMenu();
        }
        else 
        {
            // Camera stuff
            loadoutUI.omniUI.ShowMenu(MODE_TYPE.customization, "Display");
            
            //Grab skin and description
            PlayerPalette skin = null;
            // Both outputs are filled from the profile. The skin is used without a null check
            // below, so the supplier has to return one.
            Sprite jumper = null;
            loadoutUI.SharedData.SkinSupplier.GetProfileCustomizations(loadoutUI.omniUI.PlayerDescription.Profile, out jumper, out skin);
            
            // Display the Customization
            loadoutUI.omniUI.UpdatePlayerDescription(skin, jumper);

            // Palette it all up
            PlayerPaletteController palCon = loadoutUI.omniUI.PlayerDescription.Player.GetComponent<PlayerPaletteController>();
            palCon.SwapPalette(skin, jumper);
        
            loadoutUI.omniUI.ColorBackground(skin.primaryColor);
            
            // This turns the preview character to face a fixed direction while it idles.
            loadoutUI.omniUI.PlayerDescription.PlayerSharedData.IdleInDirection(2, true, true, false);
        }

        // The flag is cleared on every enable so that it applies to a single return only.
        loadoutUI.ReturningToMenu = false;
    }

    void ReturnToPreviousState()
    {
        // Online players and player 0 cannot step back to the profile screen, so they get the
        // leave prompt instead.
        if (draterex.Status.isOnline || loadoutUI.PlayerNumber == 0)
        {
            loadoutSharedData.OpenMenu(loadoutSharedData.LoadoutUI.LeaveMenu);
        }
        else
        {
            loadoutUI.ReturningToMenu = true;
            loadoutUI.omniUI.DisableCurrentMenu();
            parentStateMachine.ReceiveMessage("Back");
        }
    }

    /// <summary>
    /// The profile is saved and sent to the network before the transition, so the next state sees
    /// the committed loadout.
    /// </summary>
    void ProceedToNextState()
    {
        GameInfoManager.Instance.SavePlayerProfile(loadoutUI.omniUI.PlayerDescription);
        NetMsg.SendLoadoutInfo(loadoutUI.omniUI.PlayerDescription);
        
        loadoutUI.ReturningToMenu = false;
        parentStateMachine.ReceiveMessage("Finished");
    }

    public override void DoDisable() 
    {
        // Set up ui controller
        loadoutUI.omniUI.ReturnCallback = null;
        loadoutUI.omniUI.FinishedCallback = null;
    }
    #endregion
}
