/*
 * Holds one player's session data: number, palette and icon, generated jumper name, profile,
 * spawned GameObject, and the ready and input flags. The device passed to the constructor is kept
 * as the local device, while the active device can be swapped with SetInputDevice and restored
 * with RevertToLocalInputDevice. Every input query and map switch reads the active device.
 * UpdateJumperName needs the palette to be set first, because it rerolls sex from the palette's
 * jumper type before it asks for a name.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class PlayerDescription
{
    #region API Fields
    public int playerNumber;

    // The sex of this player, chosen from the palette's jumper type
    public int sex;

    // Determines color scheme and jumper sprites
    public PlayerPalette palette;

    // This character's icon
    public Sprite icon;
    #endregion

    #region Private Fields
    // This will reference back to the PlayerSharedData component
    private PlayerSharedData playerSharedData;

    [SerializeField]
    private ProfileData profile;

    [SerializeField]
    [ReadOnly]
    private NetPlayer inputDevice;

    // This variable should always be the player using the game; only set from constructor call
    private NetPlayer cachedInputDevice;

    [SerializeField]
    [ReadOnly]
    private GameObject player;

    private bool canInput = false;
    private bool ready = false;
    private string jumperName = "Big McLargeHuge";
    private bool canInputChat = true;
    #endregion

    #region API Functions/Properties
    #region Constructors
    public PlayerDescription()
    {

    }

    /// <summary>
    /// Both device fields start from the same argument, and cachedInputDevice is written nowhere
    /// else. With the parameterless constructor the cache stays null, so RevertToLocalInputDevice
    /// would then clear the active device.
    /// </summary>
    public PlayerDescription(int aPlayerNumber, NetPlayer aInputDevice)
    {
        playerNumber = aPlayerNumber;
        inputDevice = aInputDevice;
        cachedInputDevice = aInputDevice;

        if (inputDevice.deviceGUID == "00000000-0000-0000-0000-000000000000")
        {
            inputDevice.RegenerateDeviceGUID();
        }
    }
    #endregion

    #region Properties
    public NetPlayer InputDevice
    {
        get { return inputDevice; }
    }

    public NetPlayer LocalInputDevice
    {
        get { return cachedInputDevice; }
    }

    public string JumperName
    {
        get { return jumperName; }
    }

    public bool CanInput
    {
        set { canInput = value; }
        get { return canInput; }
    }

    public bool CanInputChat
    {
        set { canInputChat = value; }

        get { return canInputChat; }
    }

    public PlayerSharedData PlayerSharedData
    {
        set { playerSharedData = value; }

        get { return playerSharedData; }
    }

    public ProfileData Profile
    {
        set { profile = value; }

        get { return profile; }
    }

    public bool Ready
    {
        set { ready = value; }

        get { return ready; }
    }

    public GameObject Player
    {
        get { return player; }
        set { player = value; }
    }
    #endregion

    public void SetInputDevice(NetPlayer aInputDevice)
    {
        inputDevice = aInputDevice;
    }

    public void RevertToLocalInputDevice()
    {
        inputDevice = cachedInputDevice;
    }

    /// <summary>
    /// Writes the flag on the device that is active right now only, so it has to be set again after
    /// the active device is switched.
    /// </summary>
    public void InvertInputDevice(bool aInvert)
    {
        inputDevice.inverted = aInvert;
    }

    public bool IsPauseButtonPressed(string aStartButton, string aEscapeButton)
    {
        // && binds tighter than ||, so mouse devices are checked on the escape button and all
        // others on the start button. GetButtonUp fires when the button is released, not while it
        // is held.
        if (!inputDevice.hasMouse && inputDevice.GetButtonUp(aStartButton) ||
            inputDevice.hasMouse && inputDevice.GetButtonUp(aEscapeButton))
        {
            return true;
        }

        return false;
    }

    public void UpdateJumperName()
    {
        // Without LevelSharedData nothing changes and sex and name keep their old values. Sex is
        // rerolled first so the generated name matches it.
        if (HiveManager.Instance.LevelSharedData != null)
        {
            RandomizeSex();

            jumperName = HiveManager.Instance.LevelSharedData.NameGenerator.GetRandomName(sex);
        }
    }

    /// <summary>
    /// Maps the palette's jumper type to the sex code the name generator takes: HumanFemale 0,
    /// HumanMale 1, Robot 3, and Human a random code. A null palette makes this fail.
    /// </summary>
    public void RandomizeSex()
    {
        // Using the jumper type we can determine the jumper's sex
        switch (palette.jumperType)
        {
            case PlayerPalette.JUMPER_TYPE.Human:
                // Human type randomized between male, female, and other
                sex = NetRandom.Range(0, 3);
                break;
            case PlayerPalette.JUMPER_TYPE.HumanFemale:
                sex = 0;
                break;
            case PlayerPalette.JUMPER_TYPE.HumanMale:
                sex = 1;
                break;
            case PlayerPalette.JUMPER_TYPE.Robot:
                sex = 3;
                break;
        }
    }

    public void SetSkin(PlayerPalette aPalette, Sprite aIcon)
    {
        palette = aPalette;
        icon = aIcon;
    }

    /// <summary>
    /// Convert.ToInt32 turns each held button into 1 or 0, so the result is -1, 0 or 1. With Right
    /// held alone, 1 - 0 = 1; with both held, the two cancel to 0. Passing false reads Up and Down
    /// the same way, with up positive.
    /// </summary>
    public int GetKeyboardInput(bool aHorizontal = true)
    {
        if (aHorizontal)
        {
            return Convert.ToInt32(inputDevice.GetButton("Right Horizontal")) - Convert.ToInt32(inputDevice.GetButton("Left Horizontal"));
        }

        return Convert.ToInt32(inputDevice.GetButton("Up Vertical")) - Convert.ToInt32(inputDevice.GetButton("Down Vertical"));
    }

    /// <summary>
    /// The old map set is disabled using currentMapState before that field is overwritten, and only
    /// then is the new set enabled. Passing the current state disables and then re-enables the same
    /// maps.
    /// </summary>
    public void SetActiveControllerMap(string aMapState)
    {
        inputDevice.SetMapsEnabled(false, inputDevice.currentMapState);
        inputDevice.currentMapState = aMapState;
        inputDevice.SetMapsEnabled(true, aMapState);
    }
    #endregion
}
