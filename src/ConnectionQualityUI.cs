/*
 * Shows a connection-quality icon by swapping the sprite of the Image on the same GameObject, and
 * hides it through alpha instead of deactivating it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConnectionQualityUI : MonoBehaviour
{
    [SerializeField]
    private Sprite good;
    [SerializeField]
    private Sprite okay;
    [SerializeField]
    private Sprite poor;

    private Image image { get { return gameObject.GetComponent<Image>(); } }

    public void SetQuality(int quality) {
        if (image == null) {
            Debug.LogError("ConnectionQualityUI: image is null.");
            return;
        }

        // 1 shows good, 2 okay and 3 poor; any other value, such as 0 or 4, makes the icon fully
        // transparent.
        if (quality > 0 && quality < 4) {
            // if currently transparent, make visible
            Color c = image.color;
            if (c.a != 1f) {
                // Becoming visible also resets the tint to opaque white.
                image.color = new Color(1f, 1f, 1f, 1f);
            }

            switch (quality) {
                case 1:
                    image.sprite = good;
                    break;
                case 2:
                    image.sprite = okay;
                    break;
                default:
                    image.sprite = poor;
                    break;
            }
        } else {
            // make transparent
            if (image.color.a != 0f) {
                image.color = new Color(1f, 1f, 1f, 0f);
            }
        }
    }

    /// <summary>
    /// These setters change only the sprite, so an icon made transparent by SetQuality stays
    /// invisible.
    /// </summary>
    public void SetQualityGood()
    {
        image.sprite = good;
    }

    public void SetQualityOkay()
    {
        image.sprite = okay;
    }

    public void SetQualityPoor()
    {
        image.sprite = poor;
    }
}
