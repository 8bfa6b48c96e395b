/*
 * Holds the widgets and localization keys a loadout screen uses to describe a daily or weekly
 * challenge. The key properties look their text up through LanguageManager on every read, so they
 * follow the current language.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class LoadoutChallengeUI : MonoBehaviour {

    [SerializeField]
    private GameObject container;
    [SerializeField]
    private Text title;
    [SerializeField]
    private Text description;

    /// <summary>
    /// Localization keys rather than display text, resolved by the getters below.
    /// </summary>
    [SerializeField]
    private string dailyChallengeHeader;
    [SerializeField]
    private string weeklyChallengeHeader;
    [SerializeField]
    private string dailyChallengeDescription;
    [SerializeField]
    private string weeklyChallengeDescription;

    public GameObject Container {
        get {
            return container;
        }
    }
    public Text Title {
        get {
            return title;
        }
    }
    public Text Description {
        get {
            return description;
        }
    }
    public string DailyChallengeHeader {
        get {
            return LanguageManager.Instance.GetTextValue(dailyChallengeHeader);
        }
    }
    public string WeeklyChallengeHeader {
        get {
            return LanguageManager.Instance.GetTextValue(weeklyChallengeHeader);
        }
    }
    public string DailyChallengeDescription {
        get {
            return LanguageManager.Instance.GetTextValue(dailyChallengeDescription);
        }
    }
    public string WeeklyChallengeDescription {
        get {
            return LanguageManager.Instance.GetTextValue(weeklyChallengeDescription);
        }
    }
}
