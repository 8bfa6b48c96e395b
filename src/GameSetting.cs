/*
 * Drives one row of an options menu. It holds a key, a list of candidate value strings and a
 * current index, and writes the chosen value into a Text label. SetValue (absolute) and
 * UpdateValue (relative step) wrap the index into range and then share UpdateValueField to refresh
 * the label. LocalizeTextFields rewrites both the description and the value from the localization
 * table, so it needs to run again after the language changes. The indicator objects are shown and
 * hidden as a group, and the arrow buttons are read from indicator slots 1 and 2.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class GameSetting : MonoBehaviour
{
    [SerializeField]
    private string key;

    [SerializeField]
    private TYPE type;

    [SerializeField]
    private List<string> values;
    [SerializeField]
    private bool localizeValueField;

    [Header("UI")]

    [SerializeField]
    private Text description;

    [SerializeField]
    private Text value;

    [SerializeField]
    private Button button;

    [SerializeField]
    private GameObject[] indicators;

    /// <summary>
    /// Starts at 0 until SetValue or UpdateValue moves it, so LocalizeTextFields shows the first
    /// entry on a fresh row.
    /// </summary>
    private int valueIndex;

    public string Key
    {
        get { return key; }
    }

    public List<string> Values
    {
        get { return values; }
        set { values = value; }
    }
    public int ValueIndex
    {
        get { return valueIndex; }
    }

    public Text Description
    {
        get { return description; }
    }

    public Text ValueTextField
    {
        get { return value; }
    }

    public string Value
    {
        get { return value.text; }
    }
    public string UnformatedValue
    {
        // Removes the percent sign that UpdateValueField adds for audio rows, so "80%" reads back
        // as "80".
        get { return value.text.Replace("%", string.Empty); }
    }

    public Button Button
    {
        get { return button; }
    }

    public GameObject[] Indicators
    {
        get { return indicators; }
    }
    public Button LeftArrow
    {
        // Needs at least two indicators, with a Button on slot 1; RightArrow likewise needs a
        // third indicator.
        get { return indicators[1].GetComponent<Button>(); }
    }

    public Button RightArrow
    {
        get { return indicators[2].GetComponent<Button>(); }
    }

    public TYPE Type
    {
        get { return type; }
    }

    public void SetValue(int aIndex)
    {
        // Mathf.Repeat wraps any integer, negatives included, into 0..Count-1: with three values,
        // SetValue(-1) gives index 2 and SetValue(4) gives 1. The list must hold at least one
        // entry for the lookup that follows.
        valueIndex = (int)Mathf.Repeat(aIndex, values.Count);
        UpdateValueField(values[valueIndex]);
    }

    public void UpdateValue(int aIndexOffset)
    {
        // Steps relative to the current index and wraps at both ends: at index 0 with three
        // values, an offset of -1 lands on 2.
        valueIndex = (int)Mathf.Repeat(valueIndex + aIndexOffset, values.Count);
        UpdateValueField(values[valueIndex]);
    }

    private void UpdateValueField(string aValueText)
    {
        // Localized values return early, so an audio row with this flag set gets no percent sign.
        if (localizeValueField)
        {
            value.text = SmartLocalization.LanguageManager.Instance.GetTextValue("UI-Options_" + aValueText);
            return;
        }

        switch (type)
        {
            case TYPE.audio:
                value.text = string.Format("{0}%", aValueText);
                break;

            case TYPE.game:
            default:
                value.text = aValueText;
                break;
        }
    }

    public void LocalizeTextFields()
    {
        description.text = SmartLocalization.LanguageManager.Instance.GetTextValue("UI-Options_" + key);
        UpdateValueField(values[valueIndex]);
    }

    public void DisplayIndicators(bool aDisplay)
    {
        foreach (GameObject g in indicators)
        {
            g.SetActive(aDisplay);
        }
    }
   
    public enum TYPE
    {
        audio,
        game,
        graphics,
        button
    }
}
