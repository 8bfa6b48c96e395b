/*
 * Drives the options screen. It fills each GameSetting row from the stored GameSettingsData held
 * by GameInfoManager, moves a single highlight between rows, and steps the highlighted row's value
 * left or right. Each step is compared with the stored or baseline values and recorded as bits in
 * settingsFlags (any pending change) and restartFlags (changes that need a restart). SaveChanges
 * writes every row back, applies and saves the settings, then refreshes the baseline.
 * RevertChanges copies the baseline back and rebuilds the rows. Initialize must run first, since
 * it sets currentSettings and the first highlight.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using console = cakeslice.DebugConsole;

using System;
using System.Collections;
using System.Collections.Generic;

// Controls displaying and saving/reverting settings
public class SettingsController : MonoBehaviour 
{
    /// <summary>
    /// Each setting owns one distinct power-of-two bit, so any mix of pending changes fits in one
    /// value. SetSettingFlag can set or clear a bit without touching the others, and None (0) means
    /// nothing is pending.
    /// </summary>
    [Flags]
    private enum SETTING_FLAG
    {
        None = 0,
        Resolution = 1,
        DisplayMode = 2,
        Lighting = 4,
        Particles = 8,
        VSync = 16,
        Sound = 32,
        Music = 64,
        CursorMode = 128,
        Language = 256,
    }

    [UnityEngine.SerializeField]
    private Menu attachedMenu = null;
    [UnityEngine.SerializeField]
    private GameSetting[] settings;
    [UnityEngine.SerializeField]
    private GameSetting[] settingsWiiU;
    [UnityEngine.SerializeField]
    private GameObject containerSteam;
    [UnityEngine.SerializeField]
    private GameObject containerWiiU;

    [Header("FMOD Events")]
    [UnityEngine.SerializeField]
    [FMODUnity.EventRef]
    private string highlightSoundName;
    [UnityEngine.SerializeField]
    [FMODUnity.EventRef]
    private string selectSoundName;

    private Canvas attachedCanvas = null;
    /// <summary>
    /// -1 means no row is highlighted yet. HighlightSetting uses it to work out the search
    /// direction, and ResetArrows and the unhighlight step skip a negative index.
    /// </summary>
    private int currentSettingIndex = -1;
    private GameSetting[] currentSettings;
    /// <summary>
    /// Baseline copy of the stored settings, taken in Initialize and after each save. Sound and
    /// Music changes are compared against it, and RevertChanges copies it back.
    /// </summary>
    private GameSettingsData originalGameSettings = new GameSettingsData();
    /// <summary>
    /// Bits for pending changes that need a restart (Resolution, Lighting). settingsFlags holds
    /// every pending change, including these.
    /// </summary>
    private SETTING_FLAG restartFlags = SETTING_FLAG.None;
    private SETTING_FLAG settingsFlags = SETTING_FLAG.None;

    /// <summary>
    /// False while a Resolution or Lighting change is pending; the scene controller then shows its
    /// Restart dialog instead of saving.
    /// </summary>
    public bool CanSave
    {
        get
        {
            return restartFlags == SETTING_FLAG.None;
        }
    }

    /// <summary>
    /// True while any tracked row differs from its stored value, which makes the scene controller
    /// ask before leaving.
    /// </summary>
    public bool HasQueuedChanges
    {
        get
        {
            return settingsFlags != SETTING_FLAG.None;
        }
    }

    public void Initialize(Canvas aCanvas)
    {
        // The containers are toggled only when they are different objects. When both references
        // are the same, for example both unassigned, nothing is switched.
        if (containerSteam != containerWiiU)  {
            containerWiiU.SetActive(false);
            containerSteam.SetActive(true);
        }
        		
        currentSettings = settings;

        attachedCanvas = aCanvas;

        if (attachedMenu != null)
        {
            // Mouse
            attachedMenu.onInputAction += CycleSetting;
        }

        // The baseline must be copied before SetupSettings and any UpdateSetting call, since the
        // Sound and Music flags compare against it.
        originalGameSettings.CopySettings(Singleton<GameInfoManager>.Instance.GameSettings);

        // Setup settings
        SetupSettings();

        // Highlight first setting
        HighlightSetting(0, false);
    }

    /// <summary>
    /// Requires a highlighted row (currentSettingIndex &gt;= 0). GetPersistentEventCount counts
    /// only listeners set up in the Inspector, so a button whose handlers are all added from code
    /// returns false.
    /// </summary>
    public bool AttemptToClick()
    {
        // Check if the setting's button has any methods connected for onClick
        // If so, call invoke onClick on them
        if (currentSettings[currentSettingIndex].Button.onClick.GetPersistentEventCount() > 0)
        {
            currentSettings[currentSettingIndex].Button.onClick.Invoke();
            return true;
        }

        // Otherwise, there is nothing to click
        return false;
    }

    public void CycleSetting(int aDirection)
    {
        // Moves one row without wrapping: at row 0 with direction -1 the clamp gives 0 again, and
        // HighlightSetting ignores the unchanged index. Skipping non-interactable rows is done by
        // HighlightSetting, and that search does wrap.
        int index = Mathf.Clamp(currentSettingIndex + aDirection, 0, currentSettings.Length - 1);
        HighlightSetting(index, false);
    }

    /// <summary>
    /// Sets each row's displayed value from the stored GameSettingsData; keys not matched here keep
    /// whatever value they had. Toggle rows map false to index 0 and true to index 1.
    /// </summary>
    private void SetupSettings()
    {
        var savedGameSettings = Singleton<GameInfoManager>.Instance.GameSettings;
        for (int i = 0; i < currentSettings.Length; i++)
        {
            int valueIndex;
            switch (currentSettings[i].Key)
            {  
                case "Resolution":
                    // Resolution and Language rows get their value lists rebuilt here; other rows
                    // keep the lists already set on the GameSetting.
                    currentSettings[i].Values = GetAvailableResolutions();
                    valueIndex = currentSettings[i].Values.FindIndex(v => v == string.Format("{0}x{1}", savedGameSettings.resolutionWidth, savedGameSettings.resolutionHeight));
                    // If the stored size, for example 1920x1080, is not in the list, the last
                    // entry is selected instead.
                    if (valueIndex >= 0)
                        currentSettings[i].SetValue(valueIndex);
                    else
                        currentSettings[i].SetValue(currentSettings[i].Values.Count - 1);

                    break;
                case "DisplayMode":
                    valueIndex = (savedGameSettings.isFullscreen == false) ? 0 : 1;
                    currentSettings[i].SetValue(valueIndex);
                    break;
                case "Lighting":
                    valueIndex = (savedGameSettings.lightingEnabled == false) ? 0 : 1;
                    currentSettings[i].SetValue(valueIndex);
                    break;
                case "Particles":
                    valueIndex = (savedGameSettings.particlesEnabled == false) ? 0 : 1;
                    currentSettings[i].SetValue(valueIndex);
                    break;
                case "VSync":
                    valueIndex = (savedGameSettings.vSyncEnabled == false) ? 0 : 1;
                    currentSettings[i].SetValue(valueIndex);
                    break;
                case "Sound":
                    // The stored volume is matched by its text, e.g. 80 against "80". FindIndex
                    // yields -1 when nothing matches, and that is passed on to SetValue as is.
                    valueIndex = currentSettings[i].Values.FindIndex(v => v == savedGameSettings.soundVolume.ToString());
                    currentSettings[i].SetValue(valueIndex);
                    break;
                case "Music":
                    valueIndex = currentSettings[i].Values.FindIndex(v => v == savedGameSettings.musicVolume.ToString());
                    currentSettings[i].SetValue(valueIndex);
                    break;
                case "CursorMode":
                    valueIndex = (savedGameSettings.cursorLocked == false) ? 0 : 1;
                    currentSettings[i].SetValue(valueIndex);
                    break;
                case "Language":
                    // Find the available languages
                    currentSettings[i].Values = new List<string>(Singleton<GameInfoManager>.Instance.Languages);

                    // Select the saved language
                    valueIndex = currentSettings[i].Values.FindIndex(v => v == savedGameSettings.language);
                    currentSettings[i].SetValue(valueIndex);
                    break;
            }
        }
    }

    /// <summary>
    /// Sets the bit when aTrue and clears it otherwise. Example: with Sound|Music (96) set,
    /// clearing Sound gives 96 &amp; ~32 = 64.
    /// </summary>
    private void SetSettingFlag(ref SETTING_FLAG aSettingsFlags, SETTING_FLAG aFlag, bool aTrue)
    {
        if (aTrue == true)
            aSettingsFlags |= aFlag;
        else
            aSettingsFlags &= ~aFlag;
    }

    public void UpdateSetting(int aDirection)
    {
        // Needs a highlighted row; the value step, the flag update and the select sound all act on
        // it.
        GameSetting currentSetting = currentSettings[currentSettingIndex];

        // Animate Arrows
        // For Wii U, we've removed the Arrows entirely, so if we try to operate them,
        // the game will crash.  Protect against it like this.
        if (currentSettings[currentSettingIndex].Indicators.Length > 2)
        {
            // A positive direction presses the right arrow, while zero or negative presses the
            // left one. PressArrow clears the pressed sprite after ten frames, or ResetArrows
            // clears it earlier.
            if (aDirection > 0)
                StartCoroutine(PressArrow(currentSettings[currentSettingIndex].RightArrow));
            else
                StartCoroutine(PressArrow(currentSettings[currentSettingIndex].LeftArrow));
        }

        switch (currentSetting.Key)
        {
            // Language rows take no step here and set no flag, though the select sound below still
            // plays.
            case "Language":
                break;
            case "Sound":
            case "Music":
                currentSetting.UpdateValue(aDirection);
                if (currentSetting.Key == "Sound")
                {
                    // Volumes are written to the live settings at once, so the change is heard
                    // immediately. The flag compares against the baseline, so stepping back to the
                    // original volume clears it again.
                    Singleton<GameInfoManager>.Instance.GameSettings.soundVolume = int.Parse(currentSetting.UnformatedValue);
                    SetSettingFlag(ref settingsFlags, SETTING_FLAG.Sound, originalGameSettings.soundVolume != Singleton<GameInfoManager>.Instance.GameSettings.soundVolume);
                }
                else
                {
                    Singleton<GameInfoManager>.Instance.GameSettings.musicVolume = int.Parse(currentSetting.UnformatedValue);
                    SetSettingFlag(ref settingsFlags, SETTING_FLAG.Music, originalGameSettings.musicVolume != Singleton<GameInfoManager>.Instance.GameSettings.musicVolume);
                    // Music also pushes the new volume to the running music event; sound volume
                    // has no such call here.
                    AudioController.UpdateVolume(AudioController.MusicEvent, AudioController.AUDIO_TYPE.music);
                }
                break;
            case "Resolution":
                currentSetting.UpdateValue(aDirection);   
                // Compared with the stored resolution, which only changes on save: with 1920x1080
                // stored, stepping to 1280x720 sets both flags, and stepping back clears them.
                bool madeChanges = (currentSetting.Value != string.Format("{0}x{1}", Singleton<GameInfoManager>.Instance.GameSettings.resolutionWidth, Singleton<GameInfoManager>.Instance.GameSettings.resolutionHeight));
                SetSettingFlag(ref restartFlags, SETTING_FLAG.Resolution, madeChanges);
                SetSettingFlag(ref settingsFlags, SETTING_FLAG.Resolution, madeChanges);
                break;
            case "Lighting":
                currentSetting.UpdateValue(aDirection);
                // Index 1 means on, so the flag stays set only while the chosen state differs from
                // the stored one. Like Resolution, Lighting also marks a restart.
                bool newLightingStatus = (currentSetting.ValueIndex == 1) != Singleton<GameInfoManager>.Instance.GameSettings.lightingEnabled;
                SetSettingFlag(ref restartFlags, SETTING_FLAG.Lighting, newLightingStatus);
                SetSettingFlag(ref settingsFlags, SETTING_FLAG.Lighting, newLightingStatus);
                break;
            case "DisplayMode":
                currentSetting.UpdateValue(aDirection);
                // These toggles only mark a pending change and never a restart; their values reach
                // the settings in SaveChanges.
                SetSettingFlag(ref settingsFlags, SETTING_FLAG.DisplayMode, ((currentSetting.ValueIndex == 1) != Singleton<GameInfoManager>.Instance.GameSettings.isFullscreen));
                break;
            case "Particles":
                currentSetting.UpdateValue(aDirection);
                SetSettingFlag(ref settingsFlags, SETTING_FLAG.Particles, ((currentSetting.ValueIndex == 1) != Singleton<GameInfoManager>.Instance.GameSettings.particlesEnabled));
                break;
            case "VSync":
                currentSetting.UpdateValue(aDirection);
                SetSettingFlag(ref settingsFlags, SETTING_FLAG.VSync, ((currentSetting.ValueIndex == 1) != Singleton<GameInfoManager>.Instance.GameSettings.vSyncEnabled));
                break;
            case "CursorMode":
                currentSetting.UpdateValue(aDirection);
                SetSettingFlag(ref settingsFlags, SETTING_FLAG.CursorMode, ((currentSetting.ValueIndex == 1) != Singleton<GameInfoManager>.Instance.GameSettings.cursorLocked));
                break;
            default:
                // Any other key, including ButtonLayout, takes no step and only logs a warning.
                Debug.LogWarning("Not tracking specific setting: " + currentSetting.Key);
                break;
        }
        // Play Select Sound
        AudioController.PlayOneShot(selectSoundName, transform.position);
    }

	/// <summary>
	/// Treats the call as mouse input, so a non-interactable row is refused instead of skipped.
	/// </summary>
	public void HighlightSetting(int aIndex)
    {
        HighlightSetting(aIndex, true);
    }

	/// <summary>
	/// Does nothing when aIndex is already highlighted, so the sound never plays for an unchanged
	/// row. Controller input skips non-interactable rows, while mouse input leaves the highlight
	/// where it is.
	/// </summary>
	public void HighlightSetting(int aIndex, bool aIsMouseInput)
    {
        if (currentSettingIndex != aIndex)
        {
			// Clears the old row's pressed arrow sprites before any early return, so they cannot
			// stay stuck.
			ResetArrows();

            if (aIsMouseInput && !currentSettings[aIndex].Button.interactable)
            {
                return;
            }

            // If the setting isn't interactable...
            if(!aIsMouseInput)
            {
                // The step keeps the size and sign of the requested jump: from -1 to 0 it is +1,
                // while a jump from row 4 to row 0 steps by -4. Example with 5 rows moving from
                // row 3 to a blocked row 4: Repeat(5, 5) wraps the search to row 0.
                int direction = aIndex - currentSettingIndex;
                int steps = 0;
                while (!currentSettings[aIndex].Button.interactable)
                {
                    // Move in the correct direction by 1
                    aIndex = (int)Mathf.Repeat(aIndex + direction, currentSettings.Length);
                    // Bail-out so the search cannot keep cycling; once every row has been tried
                    // the highlight stays where it was.
                    if (++steps >= currentSettings.Length)
                    {
                        return;
                    }
                }
            }

            // Unhighlight previous
            if (currentSettingIndex >= 0)
            {
                GameSetting previousSetting = currentSettings[currentSettingIndex];
                // Button rows are highlighted through the shared menu highlight, and value rows
                // through their indicators and text colours.
                if (previousSetting.Type != GameSetting.TYPE.button) {
                    previousSetting.DisplayIndicators(false);
	                previousSetting.Description.color = Singleton<GameInfoManager>.Instance.UniversalMenuHighlight.DefaultTextColor;
	                previousSetting.ValueTextField.color = Singleton<GameInfoManager>.Instance.UniversalMenuHighlight.DefaultTextColor;
                }
                else
                {
	                Singleton<GameInfoManager>.Instance.UniversalMenuHighlight.HighlightButton(previousSetting.Button, false, false);
                }
            }

            // Highlight new
            currentSettingIndex = aIndex;
            // The index is committed only after the old row is restored, since the unhighlight
            // step reads the previous index.
            GameSetting newSetting = currentSettings[currentSettingIndex];
            if (newSetting.Type != GameSetting.TYPE.button)
            {
                newSetting.DisplayIndicators(true);
	            newSetting.Description.color = Singleton<GameInfoManager>.Instance.UniversalMenuHighlight.HighlightTextColor;
	            newSetting.ValueTextField.color = Singleton<GameInfoManager>.Instance.UniversalMenuHighlight.HighlightTextColor;
			}
            else
            {
	            Singleton<GameInfoManager>.Instance.UniversalMenuHighlight.HighlightButton(newSetting.Button, true, false);
            }
            // Play highlight sound
            AudioController.PlayOneShot(highlightSoundName, transform.position);
        }
    }

    // Save the changes to the key-value pairs
    public void SaveChanges()
    {
        // Writes every row into the shared GameSettingsData, not only the flagged ones.
        foreach (var setting in currentSettings)
        {
            switch (setting.Key)
            {
                case "Language":
                    Singleton<GameInfoManager>.Instance.GameSettings.language = setting.Value;
                    break;
                case "Sound":
                    Singleton<GameInfoManager>.Instance.GameSettings.soundVolume = int.Parse(setting.UnformatedValue);
                    break;
                case "Music":
                    Singleton<GameInfoManager>.Instance.GameSettings.musicVolume = int.Parse(setting.UnformatedValue);
                    break;
                case "Resolution":
                    // Resolution text is split on 'x', so "1920x1080" gives width 1920 and height
                    // 1080.
                    string[] resolution = setting.Value.Split(new char[] { 'x' });
                    Singleton<GameInfoManager>.Instance.GameSettings.resolutionWidth = int.Parse(resolution[0]);
                    Singleton<GameInfoManager>.Instance.GameSettings.resolutionHeight = int.Parse(resolution[1]);
                    break;
                case "Lighting":
                    // Lighting reads the displayed text and is true only for "On", while the other
                    // toggles read index 1.
                    Singleton<GameInfoManager>.Instance.GameSettings.lightingEnabled = (setting.Value == "On") ? true : false;
                    break;
                case "DisplayMode":
                    Singleton<GameInfoManager>.Instance.GameSettings.isFullscreen = setting.ValueIndex == 1 ? true : false;
                    break;
                case "Particles":
                    Singleton<GameInfoManager>.Instance.GameSettings.particlesEnabled = setting.ValueIndex == 1 ? true : false;
                    break;
                case "VSync":
                    Singleton<GameInfoManager>.Instance.GameSettings.vSyncEnabled = setting.ValueIndex == 1 ? true : false;
                    break;
                case "CursorMode":
                    Singleton<GameInfoManager>.Instance.GameSettings.cursorLocked = setting.ValueIndex == 1 ? true : false;
                    break;
                // ButtonLayout is accepted but writes nothing.
                case "ButtonLayout":
                    break;
            }
        }

        // Reset
        settingsFlags = SETTING_FLAG.None;

        // Update Camera to current window
        CameraUtilities.AttachCameraToCanvas(attachedCanvas);

        // Update settings and save
        Singleton<GameInfoManager>.Instance.GameSettings.LoadSettings();
        // The settings are applied through LoadSettings before they are saved, and the baseline is
        // refreshed afterwards so later comparisons start from the saved values. restartFlags
        // needs no reset here, because the scene controller calls this only when CanSave is true,
        // and then it is already None.
        Singleton<GameInfoManager>.Instance.SaveGameSettings();

        // Change backup
        originalGameSettings.CopySettings(Singleton<GameInfoManager>.Instance.GameSettings);
    }

    // Reverts the changes in the options menu
    public void RevertChanges()
    {
        // Set back to previous settings
        Singleton<GameInfoManager>.Instance.GameSettings.CopySettings(originalGameSettings);

        // Clear pending changes and show the stored values again
        settingsFlags = SETTING_FLAG.None;
        restartFlags = SETTING_FLAG.None;
        // Rebuilding the rows shows the restored values; the highlighted row stays where it was.
        SetupSettings();
    }

    public void UpdateAvailableResolutions()
    {
        // Searches the settings array, not currentSettings, and takes the first row keyed
        // Resolution. If the stored size is missing, it falls back to the last entry, as
        // SetupSettings does.
        GameSetting resolutionSetting = Array.Find(settings, s => s.Key == "Resolution");
        resolutionSetting.Values = GetAvailableResolutions();

        GameSettingsData savedGameSettings = Singleton<GameInfoManager>.Instance.GameSettings;
        int valueIndex = resolutionSetting.Values.FindIndex(v => v == string.Format("{0}x{1}", savedGameSettings.resolutionWidth, savedGameSettings.resolutionHeight));
        if (valueIndex >= 0)
            resolutionSetting.SetValue(valueIndex);
        else
            resolutionSetting.SetValue(resolutionSetting.Values.Count - 1);
    }

    /// <summary>
    /// Builds "WIDTHxHEIGHT" strings from Screen.resolutions in the order given. The same size can
    /// appear more than once with different refresh rates, and the FindIndex lookups then match the
    /// first of them.
    /// </summary>
    private List<string> GetAvailableResolutions()
    {
        List<string> availableResolutions = new List<string>();

        Resolution[] resolutions = Screen.resolutions;
        foreach (var resolution in resolutions)
        {
            availableResolutions.Add(resolution.width + "x" + resolution.height);
        }

        return availableResolutions;
    }

    private IEnumerator PressArrow(Button aButton)
    {
        // Shows the button's pressed sprite as an override for ten frames, then clears it so the
        // normal sprite shows again.
        aButton.image.overrideSprite = aButton.spriteState.pressedSprite;
        yield return NetWaitFor.Frames(10);
        aButton.image.overrideSprite = null;
    }

    private void ResetArrows()
    {
        // For Wii U, we're hiding the arrows, so we need to 
        // protect against attempting to reset them here.
        if (currentSettingIndex >= 0)
        {
            GameSetting currentSetting = currentSettings[currentSettingIndex];
            // Only rows with more than two indicators are treated as having arrows, matching the
            // check in UpdateSetting.
            if(currentSetting.Indicators.Length > 2)
            {
                currentSetting.LeftArrow.image.overrideSprite = null;
                currentSetting.RightArrow.image.overrideSprite = null;
            }
        }

    }

    public void Reset()
    {
        // Jumps back to row 0 as controller input. If row 0 is not interactable, the search steps
        // from it by the negative distance jumped.
        HighlightSetting(0, false);
    }
}
