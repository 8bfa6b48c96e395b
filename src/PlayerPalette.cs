using UnityEngine;

/// <summary>
/// Knows all the properties of a specific palette. The goo UI will calculate its position and when one is selected,
/// will push the palette up to the PlayerDescription.
/// </summary>

public class PlayerPalette : MonoBehaviour
{
    public enum JUMPER_TYPE
    { Human, HumanMale, HumanFemale, Robot }

    /// <summary>
    /// Drives RandomizeSex, and from it the generated name.
    /// </summary>
    public JUMPER_TYPE jumperType = JUMPER_TYPE.Human;
    public string statKey;

    // Colors
    public Color highlightColor;
    public Color primaryColor;
    public Color lowlightColor;
    public Sprite colorIcon;

    // Sprite Sheets
    public Sprite torsoSprite;
    public RuntimeAnimatorController torsoAnimator;
    public Material torsoMaterial;

    public Sprite legSprite;
    public RuntimeAnimatorController legAnimator;
    public Material legMaterial;

    // Special Colorized Effects
    public Material colorizedEffects;
    public Color colorizedLights;
}
