// Replacement for the I2 Localization asset's LocalizationManager (I2.Loc): reads the translations
// from one tab-separated file in the game's Resources, a row a term and a column a language code.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        const string source = "I2Languages";
        static readonly string[] right2Left = { "ar", "he", "fa", "ur" };

        static string[] languages;
        static Dictionary<string, string[]> terms;
        static string current;

        static void Load()
        {
            if (terms != null) return;
            var rows = Resources.Load<TextAsset>(source).text.Split('\n').Select(r => r.TrimEnd('\r').Split('\t')).Where(r => r.Length > 1).ToList();
            languages = rows[0].Skip(1).ToArray();
            terms = rows.Skip(1).ToDictionary(r => r[0], r => r.Skip(1).ToArray());
        }

        /// <summary>Starts as the file's first language; a code the file lacks is ignored.</summary>
        public static string CurrentLanguageCode
        {
            get { Load(); return current ?? languages[0]; }
            set { Load(); if (languages.Contains(value)) current = value; }
        }

        public static bool IsRight2Left
        {
            get { return right2Left.Contains(CurrentLanguageCode.Split('-')[0]); }
        }

        /// <summary>
        /// The term's text in the current language, or null when the file lacks it. The file has no
        /// right-to-left language, so the RTL switches change nothing.
        /// </summary>
        public static string GetTermTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreNumbers = false, bool fixTags = false)
        {
            int column = Array.IndexOf(languages, CurrentLanguageCode);
            return terms.TryGetValue(Term, out var texts) && column < texts.Length && texts[column] != "" ? texts[column] : null;
        }
    }
}
