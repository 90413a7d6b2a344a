using System;
using JetBrains.Annotations;

namespace FendaDex.Ads.Config.Json
{
    /// <summary>
    /// Interface for interacting with the provider of the JSON file.
    /// </summary>
    public interface IJsonFileProvider
    {
        /// <summary>
        /// Tries to gets the JSON content from the provider.
        /// </summary>
        /// <param name="callback">
        /// <para>
        /// A callback that receives the string fetched from the <b>JSON file</b>.
        /// </para>
        /// <para>
        /// If there's any errors during the process, this callback receives a <see langword="null"/>, 
        /// or an <see cref="string.Empty"/> value.
        /// </para>
        /// </param>
        void GetJsonContent([NotNull] Action<string> callback);
    }
}
