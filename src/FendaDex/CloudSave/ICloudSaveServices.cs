using RSG;

namespace FendaDex.CloudSave
{
    /// <summary>
    /// An interface for a class that manages all the
    /// Cloud Save operations.
    /// </summary>
    public interface ICloudSaveServices
    {
        /// <summary>
        /// A flag indicating whether the Cloud Save
        /// module is enabled or not.
        /// </summary>
        bool ServicesAreEnabled { get; }

        /// <summary>
        /// A flag indicating whether the Cloud Save
        /// module is set to automatically save
        /// the game progress in a given interval.
        /// </summary>
        bool IsAutoSaveEnabled { get; }

        /// <summary>
        /// Enables the Cloud Save and enables syncing
        /// after every game session.
        /// </summary>
        void EnableServices();

        /// <summary>
        /// Disables the Cloud Save and disables syncing
        /// after every game session.
        /// </summary>
        void DisableServices();

        /// <summary>
        /// Sets the device user id.
        /// </summary>
        /// <param name="userId">The user id.</param>
        void SetUserId(string userId);

        /// <summary>
        /// Enables syncing after every game
        /// session and sets the auto save interval
        /// in seconds.
        /// </summary>
        /// <param name="autoSaveIntervalInSeconds">
        /// The auto save interval in seconds.
        /// </param>
        void EnableAutoSave(int autoSaveIntervalInSeconds);

        /// <summary>
        /// Disables syncing after every game
        /// session and disables the auto save interval.
        /// </summary>
        void DisableAutoSave();

        /// <summary>
        /// Uploads the game progress to the cloud
        /// from the cache.
        /// </summary>
        /// <remarks>
        /// This API is asynchronous, so a Promise is returned. Use it
        /// to check when the operation completes, and to check its outcome.
        /// </remarks>
        /// <returns>A Promise object.</returns>
        IPromise Upload(bool autoTrigger = false);

        /// <summary>
        /// Syncs the game progress between the cache
        /// and the cloud data.
        /// </summary>
        /// <remarks>
        /// This API is asynchronous, so a Promise is returned. Use it
        /// to check when the operation completes, and to check its outcome.
        /// </remarks>
        /// <returns>A Promise object.</returns>
        IPromise Sync(bool autoTrigger = false);
    }
}
