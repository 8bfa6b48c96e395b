// Stand-in for SmartLocalization, not the library.
using System.Collections.Generic;
using UnityEngine;

namespace SmartLocalization
{
    public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);

    // Language files are Resources text assets "SmartLocalizationLanguage/Language.<code>" holding key=value lines.
    public class LanguageManager
    {
        public const string ResourceFolder = "SmartLocalizationLanguage/";
        public const string DefaultLanguage = "en";

        static LanguageManager instance;
        readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        public event ChangeLanguageEventHandler OnChangeLanguage;

        public static bool HasInstance { get { return instance != null; } }

        static LanguageManager() { EngineHost.Resetting += () => instance = null; }

        public static LanguageManager Instance
        {
            get {
                if (instance == null) {
                    instance = new LanguageManager();
                    instance.Load(DefaultLanguage);
                }
                return instance;
            }
        }

        bool Load(string code)
        {
            TextAsset file = Resources.Load<TextAsset>(ResourceFolder + "Language." + code);
            if (file == null) {
                Debug.LogError("SmartLocalization: no language file for \"" + code + "\"");
                return false;
            }
            texts.Clear();
            // Lines are read as plain key=value pairs, with # starting a comment;
            // SmartLocalization's own language files are resx XML.
            foreach (string raw in file.text.Split('\n')) {
                string line = raw.TrimEnd('\r');
                int eq = line.IndexOf('=');
                if (eq <= 0 || line.StartsWith("#")) continue;
                texts[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Replace("\\n", "\n");
            }
            return true;
        }

        public void ChangeLanguage(string languageCode)
        {
            if (Load(languageCode) && OnChangeLanguage != null) OnChangeLanguage(this);
        }

        public string GetTextValue(string key)
        {
            string value;
            if (key != null && texts.TryGetValue(key, out value)) return value;
            Debug.LogError("Could not get key: " + key + " for current language");
            return null;
        }
    }
}
