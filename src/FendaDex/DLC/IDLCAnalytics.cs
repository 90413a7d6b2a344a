using System;

namespace FendaDex.DLC
{
    /// <summary>
    /// Interface for a class that controls the analytics of DLC downloads.
    /// </summary>
    public interface IDLCAnalytics
    {
        /// <summary>
        /// Logs a metadata download process event into the analytics.
        /// </summary>
        void LogMetadataDownload(string dlcName, string dlcRequestId, TimeSpan downloadTime, string errorCode, string httpStatus);
        
        /// <summary>
        /// Logs a content error event into the analytics.
        /// </summary>
        /// <param name="dlcName">The DLC name.</param>
        void LogContentError(string dlcName, string dlcRequestId, string reason);
        
        /// <summary>
        /// Logs a content download process event into the analytics.
        /// </summary>
        void LogContentDownload(string dlcName, float dlcSize, TimeSpan downloadTime, string httpStatus, float lastProgress);
    }
}
