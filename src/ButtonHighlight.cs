/*
 * Swaps a button between a normal and a highlighted look by setting its image's override sprite
 * and recoloring its child Text components. HighlightSelf acts on the Button on this same object,
 * while HighlightButton applies the same configured sprite and colors to any button passed in.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonHighlight : MonoBehaviour
{
    [SerializeField]
    private Color defaultTextColor = default(Color);
    public Color DefaultTextColor { get { return defaultTextColor; } }

    [SerializeField]
    private Color highlightTextColor = default(Color);
    public Color HighlightTextColor { get { return highlightTextColor; } }

    [SerializeField]
    private Sprite defaultButtonImage = default(Sprite);
    public Sprite DefaultButtonImage { get { return defaultButtonImage; } }

    [SerializeField]
    private Sprite highlightButtonImage = default(Sprite);
    public Sprite HighlightButtonImage { get { return highlightButtonImage; } }
    
    public void HighlightSelf(bool aDoHighlight)
    {
        var button = GetComponent<Button>();

        // Searches the button object and its children; with this default overload, inactive
        // children are not included.
        Text[] texts = button.GetComponentsInChildren<Text>();

        if (aDoHighlight)
        {
            button.image.overrideSprite = highlightButtonImage;

            foreach (Text tempText in texts)
            {
                // Only Text components with rich text enabled are recolored; all others keep their
                // current color.
                if (tempText.supportRichText)
                    tempText.color = highlightTextColor;
            }
        }
        else
        {
            // A null override makes the Image show its own assigned sprite again, so undoing the
            // highlight needs no stored default sprite.
            button.image.overrideSprite = null;

            foreach (Text tempText in texts)
            {
                if (tempText.supportRichText)
                    tempText.color = defaultTextColor;
            }
        }
    }

    public void HighlightButton(Button aButton, bool aDoHighlight)
    {
        Text[] texts = aButton.GetComponentsInChildren<Text>();

        if (aDoHighlight)
        {
            aButton.image.overrideSprite = highlightButtonImage;

            foreach (Text tempText in texts)
            {
                if (tempText.supportRichText)
                    tempText.color = highlightTextColor;
            }
        }
        else
        {
            aButton.image.overrideSprite = null;

            foreach (Text tempText in texts)
            {
                if (tempText.supportRichText)
                    tempText.color = defaultTextColor;
            }
        }
    }
}
