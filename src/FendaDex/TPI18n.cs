using I2.Loc;

namespace FendaDex
{
    /// <summary>
    /// The old text lookup, kept for TPI18nTextTranslator: a key reads as its I2 term translation in the
    /// current language (the key itself when there is none).
    /// </summary>
    public static class TPI18n
    {
        public static string GetText(string key)
        {
            return LocalizationManager.GetTermTranslation(key);
        }
    }
}
