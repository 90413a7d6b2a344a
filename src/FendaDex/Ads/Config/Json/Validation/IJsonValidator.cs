using System.Collections.Generic;
using JetBrains.Annotations;

namespace FendaDex.Ads.Config.Json.Validation
{
    /// <summary>
    /// Interface for validating a JSON string and 
    /// looking for validation errors in it.
    /// </summary>
    public interface IJsonValidator
    {
        /// <summary>
        /// Tries to validade the JSON string of the <paramref name="json"/> parameter.
        /// </summary>
        /// <param name="json">The string containing the JSON.</param>
        /// <returns>A collection of all existing validation errors.</returns>
        IEnumerable<string> Validate([CanBeNull] string json);
    }
}
