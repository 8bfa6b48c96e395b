/*
 * Serializable inspector data pairing a target object with the UI icon shown for it, plus a
 * runtime key that Unity does not serialize.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class OffscreenMarkerIndicator {
    [SerializeField] [Tooltip("Object that the indicator will point to. This is separated so where the UI icon appears doesn't overlay the real object")]
    private GameObject target;
    [SerializeField] private Image icon;

    private string key;

    public GameObject Target {
        get { return target; }
    }

    public Image Icon {
        get { return icon; }
    }

    public string Key {
        get { return key; }
        set { key = value; }
    }
}
