// Stand-in for I2 Localization (I2.Loc.LanguageSource): a component holding a term table (languages, and per term
// one translation per language). AddTerm fills it from code or tests.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public class LanguageSource : MonoBehaviour
    {
        public List<string> Languages = new List<string>();
        public List<TermData> Terms = new List<TermData>();

        /// <summary>Sets the translation of term in language, adding the language and the term as needed.</summary>
        public void AddTerm(string term, string language, string translation)
        {
            var index = Languages.IndexOf(language);
            if (index < 0)
            {
                Languages.Add(language);
                index = Languages.Count - 1;
            }
            var data = Terms.Find(t => t.Term == term);
            if (data == null)
            {
                data = new TermData { Term = term };
                Terms.Add(data);
            }
            while (data.Translations.Count <= index)
            {
                data.Translations.Add(null);
            }
            data.Translations[index] = translation;
        }

        internal bool TryGetTranslation(string term, string language, out string translation)
        {
            translation = null;
            var index = Languages.IndexOf(language);
            var data = index < 0 ? null : Terms.Find(t => t.Term == term);
            if (data != null && index < data.Translations.Count && !string.IsNullOrEmpty(data.Translations[index]))
            {
                translation = data.Translations[index];
                return true;
            }
            return false;
        }
    }

    /// <summary>A term and its translations, in the order of the source's Languages.</summary>
    [Serializable]
    public class TermData
    {
        public string Term;
        public List<string> Translations = new List<string>();
    }
}
