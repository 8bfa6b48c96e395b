/*
 * Runs the main menu's root selection. Entering plays the scene-select transition, sets input
 * prompt icons from the host's controller mapping, shows the profile name and loads the Root menu.
 * Each frame, DoAction routes the host device's input to the current menu, and the public methods
 * handle leaderboards, logout, quitting, game type and difficulty. Leaving closes the menu and
 * resets the current menu to the main one.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Rewired;

public class MainMenuSelect : State
{
    public GameObject profileField;

    public PromptContainer[] inputPrompts;

    PlayerDescription host;

    MainMenuSharedData sharedData;

    bool isLoadingScene;

    #region State Interface
    public override List<string> SetupTransitionKeys()
    {
        List<string> keys = new List<string>();
        keys.Add("ProfileSelect");
        return keys;
    }

    public override void Initialize() 
    {
        base.Initialize();

        sharedData = GetComponent<MainMenuSharedData>();
    }

    public override void DoEnable() 
    {
        // Input stays off through the transition and prompt setup until EnableInput(true) at the
        // end.
        sharedData.CanInput = false;

        sharedData.InterfaceAnimator.SetTrigger("TransitionTo-SceneSelect");

        host = GameInfoManager.Instance.HostDescription;

        if (inputPrompts != null)
        {
            foreach (PromptContainer prompt in inputPrompts)
            {

                ActionElementMap actionMaps = host.InputDevice.source.controllers.maps.GetFirstElementMapWithAction(prompt.ActionKey, true);

                // A prompt whose action has no mapped element keeps its current icon.
                if (actionMaps != null)
                {
                    Sprite icon = InputPromptManager.GetPromptSprite(host.InputDevice.deviceGUID, actionMaps.elementIdentifierName);
                    
                    prompt.Icon.sprite = icon;
                }
            }
        }

        profileField.transform.FindChild("Profile Name").GetComponent<Text>().text = GameInfoManager.Instance.HostDescription.Profile.name;

        profileField.SetActive(true);

        sharedData.LoadMenu("Root");
        sharedData.EnableInput(true);
    }

    public override void DoAction()
    {
        if (!sharedData.CanInput)
            return;

        // Only one input is handled per frame, in the order accept, back, interact, then
        // navigation. Exceptions are logged so that a failing frame does not stop later frames.
        try
        {
            if (host.InputDevice.GetButtonUp("mAccept"))
            {
                sharedData.CurrentMenu.CurrentButton.onClick.Invoke();
            }
            else if (host.InputDevice.GetButtonUp("mBack"))
            {
                // Back on a menu with no parent menu does nothing.
                if (sharedData.CurrentMenu.ParentMenu != null)
                {
                    sharedData.LoadParentMenu();
                }
            }
            else if (host.InputDevice.GetButtonUp("mInteract"))
            {
                Logout();
            }
            else
            {
                sharedData.CurrentMenu.ProcessMenuNavigation(host.InputDevice);
            }
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogErrorFormat("MainMenuSelect failed: {0}", e.ToString());
        }
    }

    public void OpenLeaderboards()
    {
        sharedData.EnableInput(false);
        // The leaderboard opened here is for the first entry of Challenges, and input stays off
        // until OnLeaderboardsClose.
        sharedData.OpenLeaderboards(GameInfoManager.Instance.Challenges[0], OnLeaderboardsClose);
    }

    public void Logout()
    {
        // Logout clears profiles with true, and LoggedOut makes MainMenuIntro skip its preload,
        // music and intro animation.
        GameInfoManager.Instance.ClearProfiles(true);
        
        sharedData.LoggedOut = true;

        parentStateMachine.ReceiveMessage("Intro");
    }

    public void ExitGame()
    {
        // isLoadingScene lets Application.Quit be requested once; nothing in this class resets it.
        if (!isLoadingScene)
        {
            isLoadingScene = true;
            Application.Quit();
        }
    }

    public void SetGameType(string aGameType)
    {
        // The string must match a GAME_TYPE member name exactly, or Enum.Parse throws.
        GameInfoManager.Instance.GameType = (GAME_TYPE)Enum.Parse(typeof(GAME_TYPE), aGameType);
    }

    public void SetArcadeDifficulty(string aDifficulty)
    {
        // The debug strings set depth 2 with a queen and return before Difficulty is parsed,
        // leaving it unchanged.
        if (aDifficulty == "debug_queen")
        {
            HiveManager.Instance.HiveDepth = 2;
            HiveManager.Instance.HasQueen = true;
            return;
        }
        if (aDifficulty == "debug_queen_delphi")
        {
            HiveManager.Instance.HiveDepth = 2;
            HiveManager.Instance.HasQueen = true;
            HiveManager.Instance.HasDelphi = true;
            return;
        }

        HiveManager.Instance.Difficulty = (DIFFICULTY)Enum.Parse(typeof(DIFFICULTY), aDifficulty);

        // Each difficulty sets a depth and a queen flag; for example, "hard" parses to
        // DIFFICULTY.hard and gives depth 9 with no queen.
        switch (HiveManager.Instance.Difficulty)
        {
            case DIFFICULTY.easy:
                HiveManager.Instance.HiveDepth = 3;
                HiveManager.Instance.HasQueen = false;
                break;
            case DIFFICULTY.medium:
                HiveManager.Instance.HiveDepth = 6;
                HiveManager.Instance.HasQueen = false;
                break;
            case DIFFICULTY.hard:
                HiveManager.Instance.HiveDepth = 9;
                HiveManager.Instance.HasQueen = false;
                break;
            case DIFFICULTY.insane:
                HiveManager.Instance.HiveDepth = 12;
                HiveManager.Instance.HasQueen = true;
                break;
        }
    }

    void OnLeaderboardsClose()
    {
        sharedData.EnableInput(true);
    }

    public override void DoDisable() 
    {
        sharedData.CloseMenu();
        sharedData.CurrentMenu = sharedData.MainMenu;

        profileField.SetActive(false);
    }
    #endregion
}
