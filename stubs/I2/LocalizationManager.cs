// Stand-in for I2 Localization (I2.Loc.LocalizationManager): the current language and term lookups over the
// language sources. The first source is a built-in in-memory table (GlobalSource, languages: English) that a test
// or the game's data fills with LanguageSource.AddTerm; the second is the game's own table, the LanguageSource of
// the Resources prefab "I2Languages", when there is one. A term without a translation reads as the term itself.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static readonly List<LanguageSource> sources = new List<LanguageSource>();
        static LanguageSource globalSource;
        static string currentLanguage = "English";

        internal static readonly List<RegisterGlobalParameters> ParamManagers = new List<RegisterGlobalParameters>();

        /// <summary>Test hook: the built-in term table, always the first of Sources.</summary>
        public static LanguageSource GlobalSource
        {
            get
            {
                EnsureGlobalSource();
                return globalSource;
            }
        }

        public static List<LanguageSource> Sources
        {
            get
            {
                EnsureGlobalSource();
                return sources;
            }
        }

        /// <summary>Setting a language no source has is ignored; a change relocalizes every Localize.</summary>
        public static string CurrentLanguage
        {
            get { return currentLanguage; }
            set
            {
                if (value != currentLanguage && HasLanguage(value))
                {
                    currentLanguage = value;
                    LocalizeAll();
                }
            }
        }

        public static bool HasLanguage(string Language)
        {
            return Sources.Any(s => s.Languages.Contains(Language));
        }

        public static List<string> GetAllLanguages()
        {
            return Sources.SelectMany(s => s.Languages).Distinct().ToList();
        }

        public static string GetTermTranslation(string Term, bool FixForRTL = true)
        {
            if (string.IsNullOrEmpty(Term))
            {
                return Term;
            }
            foreach (var source in Sources)
            {
                if (source.TryGetTranslation(Term, currentLanguage, out var translation))
                {
                    return translation;
                }
            }
            return Term;
        }

        public static void AddSource(LanguageSource Source)
        {
            if (Source != null && !Sources.Contains(Source))
            {
                sources.Add(Source);
            }
        }

        public static void RemoveSource(LanguageSource Source)
        {
            if (Source != globalSource)
            {
                sources.Remove(Source);
            }
        }

        static void EnsureGlobalSource()
        {
            sources.RemoveAll(s => s == null);
            if (globalSource == null)
            {
                var go = new GameObject("I2Languages");
                go.hideFlags = HideFlags.HideAndDontSave;
                Object.DontDestroyOnLoad(go);
                globalSource = go.AddComponent<LanguageSource>();
                globalSource.Languages.Add("English");
                sources.Insert(0, globalSource);
                var gameSource = Resources.Load<LanguageSource>("I2Languages");
                if (gameSource != null && !sources.Contains(gameSource))
                {
                    sources.Insert(1, gameSource);
                }
            }
        }

        public static void LocalizeAll()
        {
            foreach (var localize in Object.FindObjectsOfType<Localize>())
            {
                localize.OnLocalize(true);
            }
        }
    }
}
