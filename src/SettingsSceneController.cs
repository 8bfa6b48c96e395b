/*
 * Runs the options scene. Awake initializes GameInfoManager, the camera and the
 * SettingsController, and fills in the text of the Restart and Exit dialogs. Each Update polls the
 * host's input device and sends accept, back and directional input either to SettingsController
 * or, while a dialog is open, to the current Menu. canInput gates all input and is switched back
 * on by EnableInput after a short delay when the scene starts or a dialog opens or closes. Save
 * and exit requests check CanSave and HasQueuedChanges, and open a confirmation dialog when a
 * change needs a restart or would be lost.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections;
using System.Collections.Generic;

// Style note : ScreenController(Fields, Inits, Events, Buttons, HandleLogic)

public class SettingsSceneController : MonoBehaviour 
{
    [UnityEngine.SerializeField]
    private Canvas mainCanvas = null;
    [UnityEngine.SerializeField]
    private SettingsController settings;
    /// <summary>
    /// Seconds that must pass while a direction is held before the same step repeats.
    /// </summary>
    [UnityEngine.SerializeField]
    private float inputDelay = 0.0f;
    [Header("FMOD Events")]
    [UnityEngine.SerializeField]
    [FMODUnity.EventRef]
    private string highlightSoundName;
    [UnityEngine.SerializeField]
    [FMODUnity.EventRef]
    private string selectSoundName;

    [UnityEngine.SerializeField]
    private Menu[] menus;

    private bool canInput = false,
                 dialogOpen = false;
    /// <summary>
    /// Repeat timers for row changes and value changes. Both start at zero, so a direction held
    /// from the start waits inputDelay before its first step.
    /// </summary>
    private float  settingInputDelay = 0.0f,
                   settingValueInputDelay = 0.0f;
    /// <summary>
    /// Last seen value of the UnitySelectMonitor preference; Update compares against it to notice a
    /// monitor change.
    /// </summary>
    private int currentMonitorIndex = 0,
                currentSettingIndex = -1;
    private PlayerDescription host = null;

    private Coroutine arrowCoroutine = null;
    private Menu currentMenu = null;

    void Awake()
    {
        // GameInfoManager must be initialized before SettingsController reads its GameSettings.
        Singleton<GameInfoManager>.Instance.Initialize();
        CameraUtilities.AttachCameraToCanvas(mainCanvas);
        settings.Initialize(mainCanvas);

        canInput = false;

        foreach (var menu in menus)
        {
            // Fills each dialog's first Text child with localized text chosen by the menu's name;
            // other menus are left as they are.
            var menuTextRssetting = menu.GetComponentInChildren<Text>();
            switch (menu.MenuName)
            {
                case "Restart":
                    menuTextRssetting.text = SmartLocalization.LanguageManager.Instance.GetTextValue("UI-OptionsMenu_RequireRestart");
                    break;
                case "Exit":
                    menuTextRssetting.text = SmartLocalization.LanguageManager.Instance.GetTextValue("UI-OptionsMenu_LoseChanges");
                    break;
            }
        }

        currentMonitorIndex = PlayerPrefs.GetInt("UnitySelectMonitor");
    }
    
    //Awake sets game info, start resets input
    void Start()
    {
        host = Singleton<GameInfoManager>.Instance.HostDescription;

        SceneContainer container = Singleton<GameInfoManager>.Instance.FindSceneContainer("OptionsMenu");
        if (container != null && container.RequiresCompletionEvent == true)
            Singleton<GameInfoManager>.Instance.TriggerCompleteEvent(null,null);

        // Input stays blocked for 0.2 seconds after the scene starts.
        StartCoroutine(EnableInput(0.2f));
	}

    /// <summary>
    /// Only ever turns input back on; callers set canInput to false where they need it.
    /// </summary>
    private IEnumerator EnableInput(float aTime)
    {
        yield return NetWaitFor.Seconds(this, aTime);
        canInput = true;
    }

    /// <summary>
    /// Creates a local guest host bound to the first player with a mouse, registers it with
    /// GameInfoManager and loads profile data.
    /// </summary>
    private void SetupTestUser()
    {
        // Create Host
        Singleton<GameInfoManager>.Instance.NetController.Start();
        NetControllerImpl.StartLocal();

        PlayerDescription newHost = new PlayerDescription(0, NetPlayer.Players.Find(p => p.hasMouse == true));
        newHost.Profile = new ProfileData("GUEST 1");
        newHost.Profile.Type = PROFILE_TYPE.guest;
        newHost.SetActiveControllerMap("Menu");

        Singleton<GameInfoManager>.Instance.SetPlayerDescription(newHost);
        SaveLoadUtilities.LoadData(DATA_TYPE.profile);
    }

    void Update()
    {
        // Checked before the input gate, so the resolution list follows a monitor change even
        // while input is blocked.
        int monitorIndex = PlayerPrefs.GetInt("UnitySelectMonitor");
        if (currentMonitorIndex != monitorIndex)
        {
            currentMonitorIndex = monitorIndex;
            settings.UpdateAvailableResolutions();
        }

        // Return if cannot accept input
        if(!canInput)
        {
            return;
        }

        if (!dialogOpen)
        {
            // Handle button click
            if(host.InputDevice.GetButtonUp("mAccept"))
            {
                // Accept ends the frame only when the highlighted row's button had something to
                // click; otherwise directional input is still read this frame.
                if(settings.AttemptToClick())
                    return;
            }
            // Check for rvert changes
            else if(host.InputDevice.GetButtonUp("mBack"))
            {
                // Back reverts all pending changes and stays on this screen.
                settings.RevertChanges();
                return;
            }

            float input = InputUtilities.GetMenuInput(MENU_DIRECTION.horizontal, host.InputDevice);
            // Auto-repeat: a step resets the timer to 0, holding adds deltaTime until it reaches
            // inputDelay, and input of exactly 0 sets the timer to inputDelay so the next press
            // fires at once. Example with inputDelay 0.25: after a release, holding right steps at
            // once and then about every 0.25 seconds. Input within ±0.1 is ignored.
            if(settingValueInputDelay >= inputDelay)
            {
                if (input > 0.1f)
                {
                    settings.UpdateSetting(1);
                    settingValueInputDelay = 0.0f;
                }
                else if (input < -0.1f)
                {
                    settings.UpdateSetting(-1);
                    settingValueInputDelay = 0.0f;
                }
            }
            else
            {
                if (input == 0.0f)
                    settingValueInputDelay = inputDelay;
                else
                    settingValueInputDelay += NetTime.deltaTime;
            }

            input = InputUtilities.GetMenuInput(MENU_DIRECTION.vertical, host.InputDevice, true);
            if(settingInputDelay >= inputDelay)
            {
                if(input > 0.1f) 
                {
                    // Positive vertical input moves to the next row index and negative to the
                    // previous one, with the same timer rules as above.
                    settings.CycleSetting(1);
                    settingInputDelay = 0.0f;
                }
                else if(input < -0.1f) 
                {
                    settings.CycleSetting(-1);
                    settingInputDelay = 0.0f;
                }
            }
            else
            {
                if (input == 0.0f)
                    settingInputDelay = inputDelay;
                else
                    settingInputDelay += NetTime.deltaTime;
            }
        }
        // If menu is open, navigate it
        else
        {
            // While a dialog is open, input goes only to the current menu. Accept invokes its
            // current button, while escape, back, or start on a device without a mouse closes it.
            currentMenu.ProcessMenuNavigation(host.InputDevice);

            // Handle confirm
            if (host.InputDevice.GetButtonUp("mAccept"))
                currentMenu.CurrentButton.onClick.Invoke();
            // Back out of dialogue
            else if (host.InputDevice.GetButtonUp("mEscape") ||
                    host.InputDevice.GetButtonUp("mBack") ||
                    (!host.InputDevice.hasMouse && host.InputDevice.GetButtonUp("mStart")))
                CloseMenu();
        }
    }

    /// <summary>
    /// Blocks all input for half a second as the dialog appears; CloseMenu and the save and exit
    /// handlers ignore calls during that time.
    /// </summary>
    public void OpenMenu(Menu aMenu)
    {
        // Disable input during fade
        dialogOpen = true;
        canInput = false;
        DisplayMenu(true, aMenu);
        StartCoroutine(EnableInput(0.5f));
    }

    public void DisplayMenu(bool aDisplay, Menu aNewMenu = null)
    {
        if (aNewMenu != null)
            currentMenu = aNewMenu;

        // With no new menu, acts on the last one opened, so OpenMenu must have run first.
        currentMenu.Display(aDisplay, false);
    }

    public void CloseMenu()
    {
        // Ignored during the opening delay, so a dialog cannot close before it is ready.
        if (canInput == false)
            return;

        // Disable input during fade
        dialogOpen = false;
        StartCoroutine(EnableInput(0.2f));
        DisplayMenu(false);
    }

    public void AttemptToSave()
    {
        if (canInput == false)
            return;

        // Saves directly when no restart-bound change is pending; otherwise the Restart dialog is
        // shown.
        if (settings.CanSave)
            settings.SaveChanges();
        else
            OpenMenu(Array.Find<Menu>(menus, m => m.MenuName == "Restart"));
    }

    public void AttemptToExitScene()
    {
        if (canInput == false)
            return;

        // Leaves at once when nothing is pending; otherwise the Exit dialog asks first.
        if(settings.HasQueuedChanges)
            OpenMenu(Array.Find<Menu>(menus, m => m.MenuName == "Exit"));
        else
            ReturnToMainMenu();
    }

    public void ExitScene(bool aRequireRestart)
    {
        if (canInput == false)
            return;

        // A required restart is handled by quitting the application; Application.Quit does nothing
        // in the Unity editor.
        if (aRequireRestart == true)
            Application.Quit();
        else
            ReturnToMainMenu();
    }

    private void ReturnToMainMenu()
    {
        if (canInput == false)
            return;

        // Input is blocked before the load so repeated requests are ignored; nothing here turns it
        // back on.
        canInput = false;
        Singleton<GameInfoManager>.Instance.LoadScene("MainMenu", false);
    }
}
