/*
 * Holds the persisted settings with their defaults and pushes them into Unity's engine state.
 * LoadSettings first repairs missing data: an unset resolution takes the monitor's current one,
 * and a language outside GameInfoManager's list falls back to the system language or English. It
 * then sets vsync, frame rate, cursor lock, screen mode and cameras. CopySettings and Equals cover
 * the same ten fields, so a caller can keep a snapshot and detect edits.
 */
using UnityEngine;

// Data model for game settings
[System.Serializable]
public class GameSettingsData : SaveData
{
    /// <summary>
    /// -1 means no resolution has been chosen yet, and LoadSettings replaces it.
    /// </summary>
    public int resolutionWidth = -1;
    public int resolutionHeight = -1;

    public bool isFullscreen = true;
    public bool lightingEnabled = true;
    public bool particlesEnabled = true;
    public bool vSyncEnabled = true;
    public bool cursorLocked = false;

    public int soundVolume = 100;
    public int musicVolume = 100;

    public string language = "English";

    public void LoadSettings()
    {
        QualitySettings.vSyncCount = (vSyncEnabled) ? 2 : 0;
        Application.targetFrameRate = 72;

        Cursor.lockState = (cursorLocked) ? CursorLockMode.Locked : CursorLockMode.None;

        // If either dimension is unset, both are replaced together; width 1920 with height -1
        // becomes the monitor's full current resolution.
        if (resolutionHeight == -1 || resolutionWidth == -1)
        {
            resolutionHeight = Screen.currentResolution.height;
            resolutionWidth = Screen.currentResolution.width;
        }
        // A saved language is kept only if it is listed. For example, an unlisted saved value on a
        // system set to a listed "French" becomes "French", and otherwise it becomes "English".
        if (string.IsNullOrEmpty(language) || System.Array.Find(GameInfoManager.Instance.Languages, l => l == language) == null)
        {
            language = (System.Array.Find(GameInfoManager.Instance.Languages, l => l == Application.systemLanguage.ToString()) == null) ? "English" : Application.systemLanguage.ToString();
        }

        // Setup the screen and camera
        Screen.SetResolution(resolutionWidth, resolutionHeight, isFullscreen);
        // Runs after the screen resolution is set, then attaches the main camera to the dialogue
        // canvas and the universal canvas.
        CameraUtilities.SetupCamera(GameInfoManager.Instance.MainCamera, true);
        CameraUtilities.AttachCameraToCanvas(GameInfoManager.Instance.DialogueUI.DialogueCanvas);
        CameraUtilities.AttachCameraToCanvas(GameInfoManager.Instance.UniversalCanvas);
    }

    public void CopySettings(GameSettingsData aOther)
    {
        resolutionWidth = aOther.resolutionWidth;
        resolutionHeight = aOther.resolutionHeight;
        isFullscreen = aOther.isFullscreen;
        lightingEnabled = aOther.lightingEnabled;
        particlesEnabled = aOther.particlesEnabled;
        vSyncEnabled = aOther.vSyncEnabled;
        soundVolume = aOther.soundVolume;
        musicVolume = aOther.musicVolume;
        cursorLocked = aOther.cursorLocked;
        language = aOther.language;
    }

    /// <summary>
    /// Compares every field that CopySettings copies. aOther must not be null, since its fields are
    /// read directly.
    /// </summary>
    public bool Equals(GameSettingsData aOther)
    {
        if (resolutionWidth != aOther.resolutionWidth ||
            resolutionHeight != aOther.resolutionHeight ||

            isFullscreen != aOther.isFullscreen ||
            lightingEnabled != aOther.lightingEnabled ||
            particlesEnabled != aOther.particlesEnabled ||
            vSyncEnabled != aOther.vSyncEnabled ||

            soundVolume != aOther.soundVolume ||
            musicVolume != aOther.musicVolume ||

            language != aOther.language ||

            cursorLocked != aOther.cursorLocked)
        {
            return false;
        }

        return true;
    }
}
