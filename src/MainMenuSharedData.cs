/*
 * Keeps the main menu's scene references and drives navigation between its menus. LoadMenu
 * searches the top-level menus by MenuName, and LoadSubMenu searches the current menu's submenus.
 * Both hand off to ProcessLoadingMenu, which hides the current menu, highlights the new menu's
 * interactable buttons, shows it and reopens input. LoadParentMenu steps back through ParentMenu
 * or closes the menu. The canInput flag is dropped during each switch and set again 0.25 seconds
 * later by DelayedActivation, and ProcessSceneChange acts only while it is true.
 */
using FMODUnity;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;



public class MainMenuSharedData : MonoBehaviour
{
    #region Editor Members...
    //-------------------------------------------------------------
    [SerializeField]
    Animator interfaceAnimator;
    [SerializeField]
    ProfileEditorData editorData;

    [SerializeField]
    [Header("UI")]
    Menu[] menus;
    [SerializeField]
    Canvas mainCanvas;
    [SerializeField]
    LeaderboardsUIController leaderboardsUI;
    [Header("Suppliers")]
    [SerializeField]
    SkinSupplier skinSupplier;
    [SerializeField]
    WeaponSupplier weaponSupplier;
    [SerializeField]
    UtilitySupplier utilitySupplier;

    [SerializeField]
    [Header("FMOD Events")]
    [EventRef]
    string startSoundName;
    //-------------------------------------------------------------
    #endregion



    #region Members...
    //-------------------------------------------------------------
    Menu currentMenu;
    
    /// <summary>
    /// Cleared at once by EnableInput(false), LoadParentMenu and ProcessSceneChange; within this
    /// class only DelayedActivation and the CanInput setter set it back to true.
    /// </summary>
    bool canInput;
    bool loggedOut;
    /// <summary>
    /// True from the moment a menu is loaded until CloseMenu runs; LoadParentMenu leaves it
    /// unchanged.
    /// </summary>
    bool dialogOpen;
    //-------------------------------------------------------------
    #endregion



    #region Properties...
    //-------------------------------------------------------------
    public Animator InterfaceAnimator
    {
        get{ return interfaceAnimator; }
    }

    public LeaderboardsUIController LeaderboardsUI
    {
        get{ return leaderboardsUI; }
    }

    public ProfileEditorData ProfileEditorData
    {
        get{ return editorData; }
    }
    
    public Canvas MainCanvas
    {
        get{ return mainCanvas; }
    }

    public SkinSupplier SkinSupplier
    {
        get{ return skinSupplier; }
    }

    public WeaponSupplier WeaponSupplier
    {
        get{ return weaponSupplier; }
    }

    public UtilitySupplier UtilitySupplier
    {
        get{ return utilitySupplier; }
    }

    public bool LoggedOut
    {
        get{ return loggedOut; }
        set{ loggedOut = value; }
    }
    
    public bool CanInput
    {
        get{ return canInput; }
        set{ canInput = value; }
    }

    public Menu MainMenu
    {
        // The first entry in the menus array is treated as the main menu.
        get{ return menus[ 0 ]; }
    }

    public Menu CurrentMenu
    {
        get{ return currentMenu; }
        set{ currentMenu = value; }
    }

    public bool DialogOpen
    {
        get{ return dialogOpen; }
    }
    //-------------------------------------------------------------
    #endregion



    #region Methods...
    //-------------------------------------------------------------
    public void LoadMenu( string aMenuName = null )
    {
        // Array.Find gives null when no menu has that name, and ProcessLoadingMenu then changes
        // nothing.
        Menu menu = Array.Find( menus, m => m.MenuName == aMenuName );

        ProcessLoadingMenu( menu, false );
    }

    public void LoadSubMenu( string aMenuName = null )
    {
        // currentMenu must already be set; only its own SubMenus are searched.
        Menu menu = Array.Find( currentMenu.SubMenus, m => m.MenuName == aMenuName );

        ProcessLoadingMenu( menu, true );
    }

    void ProcessLoadingMenu( Menu aMenu, bool aLoadAsSubMenu )
    {
        if( aMenu != null )
        {
            Singleton<GameInfoManager>.Instance.GameType = GAME_TYPE.Arcade;
            dialogOpen = true;

            EnableInput( false );

            if( currentMenu != null )
            {
                currentMenu.Display( false, false );
            }

            currentMenu = aMenu;

            foreach( Button butt in currentMenu.Buttons )
            {
                if( butt.interactable == true )
                {
                    currentMenu.Highlight.HighlightButton( butt, false, false );
                }
            }
            
            // The submenu flag is passed on to Display; LoadParentMenu later checks
            // LoadedAsSubMenu to choose between stepping back and closing.
            currentMenu.Display( true, aLoadAsSubMenu );

            // Input returns only after DelayedActivation's 0.25-second wait, not at this call.
            EnableInput( true );
        }
    }

    public void LoadParentMenu()
    {
        canInput = false;
        Singleton<GameInfoManager>.Instance.GameType = GAME_TYPE.Arcade;

        // For example, from a submenu B whose parent A is top-level, B is hidden and A is shown
        // with false, since A has no ParentMenu.
        if( currentMenu.LoadedAsSubMenu == true )
        {
            foreach( Button butt in currentMenu.Buttons )
            {
                if( butt.interactable == true )
                {
                    currentMenu.Highlight.HighlightButton( butt, false, false );
                }
            }

            currentMenu.Display( false, false );
            currentMenu = currentMenu.ParentMenu;
            currentMenu.Display( true, currentMenu.ParentMenu != null );

            EnableInput( true );
        }

        else
        {
            // A top-level menu is closed instead of stepped back from.
            CloseMenu();
        }
    }
    
    public void CloseMenu()
    {
        // currentMenu keeps pointing at the hidden menu, so a later ProcessLoadingMenu hides it
        // again before showing the next one.
        currentMenu.Display( false, false );
        dialogOpen = false;
        
        EnableInput( true );
    }

    public void ProcessSceneChange( string aSceneName )
	{
		// canInput stays false after this, so further calls are ignored while the scene loads.
		if( canInput == true )
		{
			canInput = false;

            // Tutorial runs first clear the profiles, then cache the host profile's equipment and
            // active equipment indices, then reset its equipment, in that order.
            if( Singleton<GameInfoManager>.Instance.GameType == GAME_TYPE.Tutorial )
			{
                // Reset the active profile...
				Singleton<GameInfoManager>.Instance.ClearProfiles( false );
                Singleton<GameInfoManager>.Instance.HostDescription.Profile.CacheComponents( PROFILE_COMPONENT.Equipment, PROFILE_COMPONENT.ActiveEquipmentIndices );
                Singleton<GameInfoManager>.Instance.HostDescription.Profile.ResetEquipment();
			}

            AudioController.PlayOneShot( startSoundName, this.transform.position );
			Singleton<GameInfoManager>.Instance.LoadScene( aSceneName, false );
		}
	}

    /// <summary>
    /// Open the leaderboards menu with a potential challenge.
    /// </summary>
    /// <param name="aChallengeKey"> The key of a challenge to load the leaderboard of.</param>
    /// <param name="aClosingCallback"> A callback to be executed when the user closes this leaderboards menu.</param>
    public void OpenLeaderboards( string aChallengeKey, Action aClosingCallback = null )
    {
        // Resolves the key to a Challenge through GameInfoManager and opens the same leaderboard
        // view as the overload below.
        OpenLeaderboards( Singleton<GameInfoManager>.Instance.FindChallenge( aChallengeKey ), aClosingCallback );
    }

    /// <summary>
    /// Open the leaderboards menu with a potential challenge.
    /// </summary>
    /// <param name="aChallenge"> A challenge to load the leaderboard of.</param>
    /// <param name="aClosingCallback"> A callback to be executed when the user closes this leaderboards menu.</param>
	public void OpenLeaderboards( Challenge aChallenge, Action aClosingCallback = null )
    {
        leaderboardsUI.Open( aChallenge, 0, aClosingCallback );
    }

    public void CloseLeaderboards()
    {
        leaderboardsUI.Close();
    }

    /// <summary>
    /// Disabling takes effect at once, while enabling is delayed; an enable still pending sets
    /// canInput true even if EnableInput(false) is called during its wait.
    /// </summary>
    public void EnableInput( bool aEnable )
    {
        if( aEnable == true )
        {
            StartCoroutine( DelayedActivation() );
        }
        
        else
        {
            canInput = false;
        }
    }

    /// <summary>
    /// Waits for a short duration before reactivating input.
    /// </summary>
    IEnumerator DelayedActivation()
    {
        yield return NetWaitFor.Seconds( this, 0.25f );
        canInput = true;
    }
	//-------------------------------------------------------------
	#endregion
}
