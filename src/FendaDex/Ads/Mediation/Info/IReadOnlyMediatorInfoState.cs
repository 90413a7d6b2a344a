using System;
using System.Collections.Generic;

namespace FendaDex.Ads.Mediation.Info
{
    /// <summary>
    /// Read-only method to <see cref="IMediatorInfoState"/>.
    /// </summary>
    public interface IReadOnlyMediatorInfoState
    {
        /// <summary>
        /// Returns time since last ad was shown in the session.
        /// </summary>
        /// <param name="adType">Specifies the <see cref="AdType"/> desired. Returns time for all types when null.</param>
        TimeSpan? GetTimeSinceLastAdInSession(AdType? adType = null);

        /// <summary>
        /// Gets the time since the session started.
        /// </summary>
        TimeSpan GetTimeSinceSessionStarted();

        /// <summary>
        /// Gets the amount of ads requested for a specific ad type and location.
        /// If <param name="location"/> is null, the total amount is returned.
        /// </summary>
        /// <param name="adType">Specifies the <see cref="AdType"/> desired.</param>
        /// <param name="location">Specifies the <see cref="AdLocation"/> desired. Returns for all when null.</param>
        int GetAdsCountInSession(AdType adType, AdLocation? location = null);
        
        
        /// <summary>
        /// Gets the amount of ads requested for a specific ad type and location in the lifetime of this install.
        /// If <param name="location"/> is null, the total amount is returned.
        /// </summary>
        /// <param name="adType">Specifies the <see cref="AdType"/> desired.</param>
        /// <param name="location">Specifies the <see cref="AdLocation"/> desired. Returns for all when null.</param>
        int GetAdsCountInLifetime(AdType adType, AdLocation? location = null);

        /// <summary>
        /// Gets the timestamps of when ads were requested for a specific ad type, in a given time window.
        /// </summary>
        /// <param name="adType">Specifies the <see cref="AdType"/> desired.</param>
        /// <param name="location">Specifies the <see cref="AdLocation"/> desired.</param>
        /// <param name="timeWindow">Timestamps will only be retrieved if they
        /// happened in the last <param name="timeWindow"/> timespan window.</param>
        IList<DateTime> GetAdsTimestampsInInterval(AdType adType,
            AdLocation location, TimeSpan timeWindow);
    }
}
