using System;
using System.Collections.Generic;

namespace FendaDex.App
{
    /// <summary>
    /// Sends the app's own events: tp_install, tp_session_start and tp_rating, with the parameters
    /// of the older TPInstallAnalytics, TPSessionStartAnalytics and TPRatingAnalytics events.
    /// </summary>
    public class AppAnalytics : IAppAnalytics
    {
        private const string INSTALL_EVENT = "tp_install";
        private const string SESSION_START_EVENT = "tp_session_start";
        private const string RATING_EVENT = "tp_rating";

        private const string DEVICE_STATUS_PARAMETER = "device_status";
        private const string RESUMED_APP_PARAMETER = "resumed_app";
        private const string LOAD_DURATION_PARAMETER = "load_duration_mili";
        private const string RATING_PARAMETER = "rating";

        private readonly IAnalytics analytics;

        public AppAnalytics(IAnalytics analytics)
        {
            analytics.ThrowIfNull("analytics");
            this.analytics = analytics;
        }

        public void LogInstall(WebUtils.InternetStatus deviceStatus, bool resumedApp, TimeSpan loadingTime)
        {
            analytics.SendEvent(INSTALL_EVENT, CreateStartParameters(deviceStatus, resumedApp, loadingTime));
        }

        public void LogSessionStart(WebUtils.InternetStatus deviceStatus, bool resumedApp, TimeSpan loadingTime)
        {
            analytics.SendEvent(SESSION_START_EVENT, CreateStartParameters(deviceStatus, resumedApp, loadingTime));
        }

        /// <summary>
        /// The option goes out lowercase: rate, later or never.
        /// </summary>
        public void LogRating(RatingValue ratingOption)
        {
            var parameters = new List<AnalyticsParameter>
            {
                new AnalyticsParameter(RATING_PARAMETER, ratingOption.ToString().ToLowerInvariant())
            };
            analytics.SendEvent(RATING_EVENT, parameters);
        }

        /// <summary>
        /// The loading time goes out in whole milliseconds.
        /// </summary>
        private static List<AnalyticsParameter> CreateStartParameters(WebUtils.InternetStatus deviceStatus,
            bool resumedApp, TimeSpan loadingTime)
        {
            return new List<AnalyticsParameter>
            {
                new AnalyticsParameter(DEVICE_STATUS_PARAMETER, deviceStatus.ToString()),
                new AnalyticsParameter(RESUMED_APP_PARAMETER, resumedApp),
                new AnalyticsParameter(LOAD_DURATION_PARAMETER, (int)loadingTime.TotalMilliseconds)
            };
        }
    }
}
