using JetBrains.Annotations;

namespace FendaDex.Ads.Config.Json.Parse
{
    /// <summary>
    /// Interface responsible for parsing a configuration JSON, and then extracting 
    /// its information into an <see cref="AdsConfig"/> object.
    /// </summary>
    internal interface IAdsConfigParser
    {
        /// <summary>
        /// Tries to extract the information from the <paramref name="json"/> string into an 
        /// <see cref="AdsConfig"/> object.
        /// </summary>
        /// <param name="json">The JSON string.</param>
        /// <returns>The <see cref="AdsConfig"/> data.</returns>
        AdsConfig Parse([CanBeNull] string json);
    }
}
