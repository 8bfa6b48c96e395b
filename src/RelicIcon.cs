/*
 * Shows one relic's icon and stack count. The count lives only in the text field, so Count and
 * IncrementCount parse the displayed text on every call. Initialize must run first, because it
 * sets the text to "1" and records the RelicID as the key.
 */
using UnityEngine;
using UnityEngine.UI;

public class RelicIcon : MonoBehaviour
{
    [SerializeField, ReadOnly]
    string key;
    [SerializeField]
    Text countField;
    [SerializeField]
    Image icon;

    public string Key
    {
        get { return key; }
    }
    public Text CountField
    {
        get { return countField; }
    }
    public Image Icon
    {
        get { return icon; }
    }
    public int Count
    {
        get { return int.Parse(countField.text); }
    }

    public void Initialize(RelicData aData)
    {
        key = aData.RelicID;
        countField.text = "1";
        icon.sprite = aData.Icon;
    }
    public void IncrementCount()
    {
        int c = int.Parse(countField.text);
        c++;
        countField.text = c.ToString();
    }
}
