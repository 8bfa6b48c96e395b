using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Loadout state that makes sure a profile is selected. If one is already set and this is not a
/// return trip, the selection is skipped.
/// </summary>
public class LoadoutProfileSelect : State
{
    [SerializeField]
    GameObject profileDialog;

    LoadoutUIController loadoutUI;

    #region State Interface
    public override List<string> SetupTransitionKeys()
    {
        List<string> keys = new List<string>();
        keys.Add("Finished");
        keys.Add("Back");
        return keys;
    }

    public override void Initialize() 
    {
        base.Initialize();

        loadoutUI = GetComponent<LoadoutUIController>();
    }

    /// <summary>
    /// The UI is reset before anything else so that stale panels from a previous visit are not
    /// shown.
    /// </summary>
    public override void DoEnable() 
    {
        loadoutUI.ResetUI();
        // Check if we have created a profile before
        if (loadoutUI.PlayerDescription.Profile == null || loadoutUI.ReturningToMenu)
        {
            // Free data changed - we need to force one selection         
            if (loadoutUI.PlayerDescription.Profile != null)
            {
                // The old profile is written back before the reference is cleared, so its changes
                // are not lost when the player is forced to pick again.
                SaveLoadUtilities.UpdateProfiles(loadoutUI.PlayerDescription.Profile);
            
                loadoutUI.PlayerDescription.Profile = null;
            }

            loadoutUI.ProfileEditorData.Initialize(loadoutUI.PlayerDescription, loadoutUI.SharedData.WeaponSupplier, loadoutUI.SharedData.UtilitySupplier);

            // Open the profile selection menu
            loadoutUI.ProfileEditorData.StartEditting(ProfileSelected, QuitMenu, loadoutUI, null);
        }
        else
        {
            CompleteSection(loadoutUI.PlayerDescription);

            loadoutUI.OpenDoor();
        }

        loadoutUI.ReturningToMenu = false;
    }

    void ProfileSelected()
    {
        CompleteSection(loadoutUI.ProfileEditorData.PlayerDescription);
    }

    /// <summary>
    /// Copies the chosen profile into both the omni UI and this controller's description, so the
    /// two always refer to the same profile.
    /// </summary>
    void CompleteSection(PlayerDescription aPlayerDescription)
    {
        loadoutUI.omniUI.PlayerDescription = aPlayerDescription;
        loadoutUI.PlayerDescription.Profile = aPlayerDescription.Profile;

        SkinSupplier skinSupplier = loadoutUI.SharedData.SkinSupplier;
     
        // Set the skin based on what color it is  
        PlayerPalette palette = null;
        Sprite jumper = null;

        // Have to set its gamedata here instead of in profileselect menu due to timing issues in event propagation
        loadoutUI.SharedData.SkinSupplier.GetProfileCustomizations(loadoutUI.PlayerDescription.Profile, out jumper, out palette);

        // The skin and insignia are stored by name on the profile, so they must match names the
        // skin supplier can resolve later; a locked saved look is stored as the default one.
        loadoutUI.PlayerDescription.Profile.skin = skinSupplier.GetSkin(palette).name;
        loadoutUI.PlayerDescription.Profile.icon = jumper.name;
        loadoutUI.PlayerDescription.palette = palette;

        loadoutUI.ReturningToMenu = false;

        // This data is dependent on the maximum values in the slot collection, so we need to re refresh
        loadoutUI.omniUI.equipmentLoaded = false;

        // Clearing equipmentLoaded before the transition makes the next step rebuild its slot data
        // from the new profile.
        parentStateMachine.ReceiveMessage("Finished");
    }

    void QuitMenu()
    {
        loadoutUI.ReturningToMenu = true;
        parentStateMachine.ReceiveMessage("Back");
    }

    /// <summary>
    /// The door is closed only when backing out. On "Finished" it stays open for the next step.
    /// </summary>
    public override void DoDisable() 
    {
        if (loadoutUI.ReturningToMenu)
            loadoutUI.OpenDoor(false);
    }
    #endregion
}
