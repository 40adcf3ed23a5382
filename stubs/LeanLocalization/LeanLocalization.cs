// Stand-in for Lean Localization (Lean.Localization): languages with their cultures, the current language, saved as
// Lean does, and its translations, read from Assets/Localization/<language>.csv lines "Name = Translation".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Lean.Localization
{
    public class LeanLanguage
    {
        public List<string> Cultures = new List<string>();
    }

    public class LeanLocalization : MonoBehaviour
    {
        const string saveKey = "LeanLocalization.CurrentLanguage";
        public static Dictionary<string, LeanLanguage> CurrentLanguages = new Dictionary<string, LeanLanguage>();
        public static event Action OnLocalizationChanged;
        static string currentLanguage;
        static Dictionary<string, string> translations = new Dictionary<string, string>();

        public string DefaultLanguage;

        public static string CurrentLanguage
        {
            get { return currentLanguage; }
            set
            {
                currentLanguage = value;
                PlayerPrefs.SetString(saveKey, value);
                string file = Path.Combine(Application.dataPath, "Localization", value + ".csv");
                translations = !File.Exists(file) ? new Dictionary<string, string>() : File.ReadAllLines(file)
                    .Select(l => l.Split(" = ", 2)).Where(p => p.Length == 2).ToDictionary(p => p[0].Trim(), p => p[1].Trim());
                OnLocalizationChanged?.Invoke();
            }
        }

        public void AddLanguage(string name, string[] cultures) => CurrentLanguages[name] = new LeanLanguage { Cultures = cultures.ToList() };

        public static string GetTranslationText(string name, string fallback = null) => name != null && translations.TryGetValue(name, out string text) ? text : fallback;

        void OnEnable() => CurrentLanguage = PlayerPrefs.GetString(saveKey, DefaultLanguage);
        void OnDisable() => CurrentLanguages.Clear();
    }
}
