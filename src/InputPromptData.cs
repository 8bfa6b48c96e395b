/*
 * Serializable pair of a string key and a sprite icon, both read-only.
 */
using UnityEngine;

[System.Serializable]
public class InputPromptData
{
    [SerializeField]
    private string key;

    [SerializeField]
    private Sprite icon;

    public string Key { get { return key; } }

    public Sprite Icon { get { return icon; } }
}
