// Stand-in for Lean Localization (phrase lookup and localized text with arguments): not the package itself; only the members this project calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using TMPro;
using UnityEngine;

namespace Lean.Localization
{
    /// <summary>
    /// Phrases per language from plain text files: `PhrasesFolder/&lt;Language&gt;.txt`, one `Key = Phrase`
    /// a line (split at the first " = "); blank lines and lines starting with "//" are skipped.
    /// Host-settable: PhrasesFolder (default Data/Localization under the program folder), CurrentLanguage.
    /// </summary>
    public class LeanLocalization : MonoBehaviour
    {
        private static string phrasesFolder = Path.Combine(AppContext.BaseDirectory, "Data", "Localization");
        private static readonly Dictionary<string, Dictionary<string, string>> languages = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>Folder holding one phrase file per language; setting it drops the loaded phrases.</summary>
        public static string PhrasesFolder
        {
            get { return phrasesFolder; }
            set
            {
                phrasesFolder = value;
                languages.Clear();
            }
        }

        public static string CurrentLanguage { get; set; } = "English";

        /// <summary>The phrase for `name` in the current language, or null (the fallback) when there is none.</summary>
        public static string GetTranslationText(string name)
        {
            if (name == null || CurrentLanguage == null)
            {
                return null;
            }
            string phrase;
            return Phrases(CurrentLanguage).TryGetValue(name, out phrase) ? phrase : null;
        }

        private static Dictionary<string, string> Phrases(string language)
        {
            Dictionary<string, string> phrases;
            if (languages.TryGetValue(language, out phrases))
            {
                return phrases;
            }
            phrases = new Dictionary<string, string>();
            string file = Path.Combine(phrasesFolder, language + ".txt");
            if (File.Exists(file))
            {
                foreach (string line in File.ReadAllLines(file))
                {
                    if (line.Trim().Length == 0 || line.TrimStart().StartsWith("//", StringComparison.Ordinal))
                    {
                        continue;
                    }
                    int split = line.IndexOf(" = ", StringComparison.Ordinal);
                    if (split < 0)
                    {
                        continue;
                    }
                    phrases[line.Substring(0, split).Trim()] = line.Substring(split + 3);
                }
            }
            languages[language] = phrases;
            return phrases;
        }
    }

    /// <summary>
    /// Localized text with arguments: the phrase of TranslationName with {0}, {1}, ... replaced by the
    /// arguments, written to the TMP text on the same GameObject.
    /// </summary>
    public class LeanLocalizedTextArgs : MonoBehaviour
    {
        /// <summary>Key of the phrase (set in the Inspector).</summary>
        public string TranslationName;

        private readonly List<string> args = new List<string>();

        public void SetArg(float value, int index)
        {
            while (args.Count <= index)
            {
                args.Add(string.Empty);
            }
            args[index] = value.ToString(CultureInfo.InvariantCulture);
            UpdateLocalization();
        }

        private void UpdateLocalization()
        {
            TMP_Text label = GetComponent<TMP_Text>();
            if (label == null)
            {
                return;
            }
            string phrase = LeanLocalization.GetTranslationText(TranslationName);
            if (phrase == null)
            {
                // No phrase in the current language: the label keeps its text.
                return;
            }
            try
            {
                label.text = string.Format(CultureInfo.InvariantCulture, phrase, args.ToArray());
            }
            catch (FormatException)
            {
                // A phrase naming an argument that was not given yet keeps its placeholders.
                label.text = phrase;
            }
        }
    }
}
