// Stand-in for I2 Localization: LocalizationManager over the terms file the game ships
// (Resources/I2Languages.json: its languages with their codes, and each term's translations in
// that order). The chosen language is kept in PlayerPrefs.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        [Serializable]
        class Language { public string name; public string code; }

        [Serializable]
        class Term { public string term; public string[] translations; }

        [Serializable]
        class Source { public List<Language> languages; public List<Term> terms; }

        const string Key = "I2 Language";

        static Source Terms { get { return JsonUtility.FromJson<Source>(Resources.Load<TextAsset>("I2Languages").text); } }

        public static List<string> GetAllLanguages() { return Terms.languages.Select(l => l.name).ToList(); }

        /// <summary>
        /// allowRegions and skipDisabled are ignored here, so every language's code comes back; I2
        /// Localization can instead leave out region codes and disabled languages.
        /// </summary>
        public static List<string> GetAllLanguagesCode(bool allowRegions = true, bool skipDisabled = true)
        {
            return Terms.languages.Select(l => l.code).ToList();
        }

        public static string GetLanguageCode(string language)
        {
            return Terms.languages.FirstOrDefault(l => l.name == language)?.code;
        }

        public static string GetLanguageFromCode(string code, bool exactMatch = true)
        {
            return Terms.languages.FirstOrDefault(l => l.code == code || !exactMatch && l.code.Split('-')[0] == code.Split('-')[0])?.name;
        }

        static string current;

        static LocalizationManager() { StandIn.Player.Restarted += () => current = null; }

        public static string CurrentLanguage
        {
            get
            {
                string saved = PlayerPrefs.GetString(Key, "");
                return current ?? (GetAllLanguages().Contains(saved) ? saved : GetAllLanguages()[0]);
            }
        }

        public static string CurrentLanguageCode { get { return GetLanguageCode(CurrentLanguage); } }

        public static void SetLanguageAndCode(string language, string code, bool rememberLanguage = true, bool force = false)
        {
            if (GetLanguageCode(language) != code) return;
            current = language;
            if (rememberLanguage) PlayerPrefs.SetString(Key, language);
        }

        public static string GetTranslation(string term)
        {
            Source source = Terms;
            int index = source.languages.FindIndex(l => l.name == CurrentLanguage);
            return source.terms.FirstOrDefault(t => t.term == term)?.translations[index];
        }
    }
}
