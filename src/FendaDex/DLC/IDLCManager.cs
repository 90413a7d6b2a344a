using System;
using JetBrains.Annotations;
using UnityEngine;

namespace FendaDex.DLC
{
    /// <summary>
    /// Interface for a class that manages the download process
    /// of Downloadable Contents, commonly called DLCs.
    /// </summary>
    public interface IDLCManager
    {
        /// <summary>
        /// Fetches a specific DLC using its name.
        /// </summary>
        /// <param name="dlcName">The DLC's name.</param>
        /// <param name="variant">The DLC's variant.</param>
        /// <param name="callback">Callback</param>
        /// <returns>
        /// A <see cref="DLCRequest"/> object representing the request made by the <see cref="Fetch"/> method.
        /// </returns>
        DLCRequest Fetch(string dlcName, [CanBeNull] string variant, Action<AssetBundle> callback);

        /// <summary>
        /// Fetches a specific DLC using its name.
        /// </summary>
        /// <param name="dlcName">The DLC's name.</param>
        /// <param name="callback">Callback</param>
        /// <returns>
        /// A <see cref="DLCRequest"/> object representing the request made by the <see cref="Fetch"/> method.
        /// </returns>
        DLCRequest Fetch(string dlcName, Action<AssetBundle> callback);

        /// <summary>
        /// Deletes both the DLC content and metadata files and removes them from the registry.
        /// </summary>
        /// <remarks>
        /// This method returns immediately, and the DLC import will succeed before the operation is done.
        /// </remarks>
        /// <param name="dlcName">The name of the DLC to be deleted.</param>
        /// <param name="variant">The variant of the DLC to be deleted.</param>
        /// <param name="callback">A callback that runs after the operation is completed.</param>
        void DeleteFromCache(string dlcName, [CanBeNull] string variant, [CanBeNull] Action callback = null);

        /// <summary>
        /// Deletes both the DLC content and metadata files and removes them from the registry.
        /// </summary>
        /// <remarks>
        /// This method returns immediately, and the DLC import will succeed before the operation is done.
        /// </remarks>
        /// <param name="dlcName">The name of the DLC to be deleted.</param>
        /// <param name="callback">A callback that runs after the operation is completed.</param>
        void DeleteFromCache(string dlcName, [CanBeNull] Action callback = null);
    }
}
