using System;
using FendaDex.Install;
using FendaDex.Rating;

namespace FendaDex.App
{
    /// <summary>
    /// Sends the app's own events tp_install, tp_session_start and tp_rating, built by
    /// TPInstallAnalytics, TPSessionStartAnalytics and TPRatingAnalytics.
    /// </summary>
    public class AppAnalytics : IAppAnalytics
    {
        private readonly IAnalytics analytics;

        public AppAnalytics(IAnalytics analytics)
        {
            analytics.ThrowIfNull("analytics");
            this.analytics = analytics;
        }

        /// <summary>
        /// The loading time goes out in whole milliseconds.
        /// </summary>
        public void LogInstall(WebUtils.InternetStatus deviceStatus, bool resumedApp, TimeSpan loadingTime)
        {
            Send(new TPInstallAnalytics(deviceStatus.ToString(), resumedApp, (int)loadingTime.TotalMilliseconds));
        }

        public void LogSessionStart(WebUtils.InternetStatus deviceStatus, bool resumedApp, TimeSpan loadingTime)
        {
            Send(new TPSessionStartAnalytics(deviceStatus.ToString(), resumedApp, (int)loadingTime.TotalMilliseconds));
        }

        /// <summary>
        /// The option goes out lowercase: rate, later or never.
        /// </summary>
        public void LogRating(RatingValue ratingOption)
        {
            Send(new TPRatingAnalytics(ratingOption.ToString().ToLowerInvariant()));
        }

        private void Send(SyriVikEvent analyticsEvent)
        {
            analytics.SendEvent(analyticsEvent.Name, analyticsEvent.Parameters);
        }
    }
}
