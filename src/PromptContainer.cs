/*
 * Holds serialized references to a prompt's icon and text, plus two action key names, and exposes
 * them read-only; it has no behavior of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using FMODUnity;

public class PromptContainer : MonoBehaviour
{
    [SerializeField]
    private Image icon;
    [SerializeField]
    private Text textField;
    [SerializeField]
    private string actionKey;
    [SerializeField]
    private string alternateActionKey;

    public Image Icon
    {
        get { return icon; }
    }
    public Text TextField
    {
        get { return textField; }
    }
    public string ActionKey
    {
        get { return actionKey; }
    }
    public string AlternateActionKey
    {
        get { return alternateActionKey; }
    }
}
