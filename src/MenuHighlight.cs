/*
 * Restyles a menu button for highlighted, normal and disabled states using inspector colors,
 * choosing the method from the button's own transition mode. Color Tint and None buttons get their
 * image and first child Text recolored directly, while Sprite Swap buttons get an override sprite
 * from their own sprite state plus a text color. Any other mode is left alone. A button counts as
 * enabled when it is interactable or the caller forces it, and disabled buttons use a separate
 * pair of colors when highlighted.
 */
using FMODUnity;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class MenuHighlight : MonoBehaviour
{
    [SerializeField, Header("Text")]
    private Color defaultTextColor = default(Color);
    public Color DefaultTextColor { get { return defaultTextColor; } }

    /// <summary>
    /// Keeps values saved in scenes and prefabs under the older field name when they are loaded.
    /// </summary>
    [SerializeField, FormerlySerializedAs("disabedTextColor")]
    private Color disabledTextColor = Color.black;
    public Color DisabledTextColor { get { return disabledTextColor; } }

    [SerializeField]
    private Color highlightTextColor = default(Color);
    public Color HighlightTextColor { get { return highlightTextColor; } }

    [SerializeField, Header("Button")]
    private Color defaultButtonColor = default(Color);
    public Color DefaultButtonColor { get { return defaultButtonColor; } }

    [SerializeField]
    private Color disabledButtonColor = default(Color);
    public Color DisabledButtonColor { get { return disabledButtonColor; } }

    [SerializeField]
    private Color highlightButtonColor = default(Color);
    public Color HighlightButtonColor { get { return highlightButtonColor; } }

    [SerializeField]
    private Color disabledHighlightTextColor = Color.black;

    [SerializeField]
    private Color disabledHighlightButtonColor = Color.red;

    /// <summary>
    /// Holds an FMOD event path picked in the inspector; it is only exposed here and is not played.
    /// </summary>
    [SerializeField, EventRef]
    private string highlightSoundName;
    public string HighlightSoundName { get { return highlightSoundName; } }

    public void HighlightButton(Button aButtonField, bool aShouldHighlight, bool aOverrideInteractble = false)
    {
        // A null button is ignored.
        if (aButtonField != null)
        {
            switch (aButtonField.transition)
            {
                //Color Tint
                case Button.Transition.ColorTint:
                case Button.Transition.None:
                    if (aShouldHighlight)
                    {

                        // aOverrideInteractble makes a non-interactable button use the normal
                        // colors instead of the disabled pair.
                        if (aButtonField.interactable || aOverrideInteractble)
                        {
                            aButtonField.image.color = highlightButtonColor;
                            // GetComponentInChildren returns the first active Text found on the
                            // button object or below it, so only that one label is recolored.
                            aButtonField.GetComponentInChildren<Text>().color = highlightTextColor;
                        }
                        else
                        {
                            aButtonField.image.color = disabledHighlightButtonColor;
                            aButtonField.GetComponentInChildren<Text>().color = disabledHighlightTextColor;
                        }
                    }
                    else
                    {

                        if (aButtonField.interactable || aOverrideInteractble)
                        {
                            aButtonField.image.color = defaultButtonColor;
                            aButtonField.GetComponentInChildren<Text>().color = defaultTextColor;
                        }
                        else
                        {
                            aButtonField.image.color = disabledButtonColor;
                            aButtonField.GetComponentInChildren<Text>().color = disabledTextColor;
                        }
                    }

                    break;
                //Sprite Swap
                case Button.Transition.SpriteSwap:
                    if (aShouldHighlight)
                    {
                        if (aButtonField.interactable || aOverrideInteractble)
                        {
                            aButtonField.image.overrideSprite = aButtonField.spriteState.highlightedSprite;
                            aButtonField.GetComponentInChildren<Text>().color = highlightTextColor;
                        }
                        else
                        {
                            // The highlighted and plain disabled states share the disabled sprite
                            // here and differ only in text color.
                            aButtonField.image.overrideSprite = aButtonField.spriteState.disabledSprite;
                            aButtonField.GetComponentInChildren<Text>().color = disabledHighlightTextColor;
                        }
                    }
                    else
                    {
                        if (aButtonField.interactable || aOverrideInteractble)
                        {
                            // Clearing the override restores the Image's own sprite for the normal
                            // look.
                            aButtonField.image.overrideSprite = null;
                            aButtonField.GetComponentInChildren<Text>().color = defaultTextColor;
                        }
                        else
                        {
                            aButtonField.image.overrideSprite = aButtonField.spriteState.disabledSprite;
                            aButtonField.GetComponentInChildren<Text>().color = disabledTextColor;
                        }
                    }

                    break;
                // The Animation transition and any other mode are left untouched.
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Applies the disabled look without checking interactable, using the same per-transition
    /// choices as HighlightButton.
    /// </summary>
    public void DisplayDisabledButton(Button aButtonField)
    {
        switch (aButtonField.transition)
        {
            //Color Tint
            case Button.Transition.ColorTint:
            case Button.Transition.None:
                aButtonField.image.color = disabledButtonColor;
                aButtonField.GetComponentInChildren<Text>().color = disabledTextColor;
                break;
            //Sprite Swap
            case Button.Transition.SpriteSwap:
                aButtonField.image.overrideSprite = aButtonField.spriteState.disabledSprite;
                aButtonField.GetComponentInChildren<Text>().color = disabledTextColor;
                break;
            default:
                break;
        }
    }
}
