/*
 * Sets the language to English at startup and offers number-key shortcuts: 0 logs a Dialoguer
 * global float, and 1 to 6 switch the language to English, French, Italian, German, Spanish or
 * Russian. Start subscribes to the language manager's change event. OnDestroy unsubscribes,
 * checking HasInstance first so it only touches a manager that still exists.
 */
using UnityEngine;

using SmartLocalization;
using Rewired;

public class LocalizationManager : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        LanguageManager languageManager = LanguageManager.Instance;
        // Subscribed before ChangeLanguage, so the handler also receives the initial switch to
        // English.
        languageManager.OnChangeLanguage += OnChangeLanguage;

        languageManager.ChangeLanguage("en");
    }

    void OnChangeLanguage(LanguageManager thisLanguageManager)
    {

    }

    void Update()
    {
        // GetKeyUp fires once, on release, so holding a key does not repeat the action.
        if(Input.GetKeyUp(KeyCode.Alpha0))
        {
            float npcVariable = Dialoguer.GetGlobalFloat(0);
            Debug.Log("Player has met: " + npcVariable + " crew member(s).");
        }

        if (Input.GetKeyUp(KeyCode.Alpha1))
        {
            LanguageManager.Instance.ChangeLanguage("en");
            Debug.Log("Changing language to English");
        }
        if (Input.GetKeyUp(KeyCode.Alpha2))
        {
            LanguageManager.Instance.ChangeLanguage("fr");
            Debug.Log("Changing language to French");
        }
        if (Input.GetKeyUp(KeyCode.Alpha3))
        {
            LanguageManager.Instance.ChangeLanguage("it");
            Debug.Log("Changing language to Italian");
        }
        if (Input.GetKeyUp(KeyCode.Alpha4))
        {
            LanguageManager.Instance.ChangeLanguage("de");
            Debug.Log("Changing language to German");
        }
        if (Input.GetKeyUp(KeyCode.Alpha5))
        {
            LanguageManager.Instance.ChangeLanguage("es");
            Debug.Log("Changing language to Spanish");
        }
        if (Input.GetKeyUp(KeyCode.Alpha6))
        {
            LanguageManager.Instance.ChangeLanguage("ru");
            Debug.Log("Changing language to Russian");
        }
    }

    void OnDestroy()
    {
        if (LanguageManager.HasInstance)
        {
            LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
        }
    }
}
