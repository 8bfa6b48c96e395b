/*
 * Shows a context prompt indicator with a sprite, and spawns pooled floating-text popups above it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContextSensitiveUI : MonoBehaviour
{
    [SerializeField]
    GameObject indicatorUI;
    [SerializeField]
    Image promptImage;
    [SerializeField]
    bool hasPopup;
    public bool HasPopup { get { return hasPopup; } }
    private ObjectPool popupPool;

    public void DisplayUI(bool status, Sprite sprite = null)
    {
        promptImage.sprite = sprite;
        // The prompt takes the parent's scale when there is a parent, otherwise this object's own
        // scale.
        promptImage.transform.localScale = (transform.parent != null) ? transform.parent.localScale : transform.localScale;
        indicatorUI.SetActive(status);
    }

    public void DisplayPopup(string aText, Color aColor)
    {
        // The pool is looked up once and then reused.
        if (popupPool == null)
        {
            popupPool = HiveManager.Instance.GetPool("TextFloater");
        }

        var floater = popupPool.GetObjectComponent<FloatingText>();

        // Places the popup half a unit above the indicator.
        floater.transform.position = indicatorUI.transform.position + Vector3.up / 2;
        floater.TextField.text = aText;
        floater.TextField.color = aColor;

        floater.Activate();
    }
}
