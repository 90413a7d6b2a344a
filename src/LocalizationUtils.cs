/*
 * Joins a pronoun and a name in the order the current I2 Localization language needs. For the
 * listed languages the name comes first with no space; for every other language the pronoun comes
 * first, then a space, then the name.
 */
using I2.Loc;
using System.Collections.Generic;

public class LocalizationUtils
{
    static List<string> _knownOrientalLanguages = new List<string>()
    {
        "Korean",
        "Chinese (Traditional)"
    };

    public static string LocalizedConcatenatePronoun(string pronoun, string name)
    {
        string currentLanguage = LocalizationManager.CurrentLanguage;

        if (_knownOrientalLanguages.Contains(currentLanguage))
        {
            return string.Format("{0}{1}",name, pronoun);
        }

        return string.Format("{0} {1}", pronoun, name);
    }
}
