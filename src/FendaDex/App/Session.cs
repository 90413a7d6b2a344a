/*
 * Counts play sessions by timing how long the app stays in the background. Pause and lost-focus
 * notifications stamp the current UTC time. Resume and got-focus notifications compare the elapsed
 * time with the configured interval. Initialization and each qualifying return log a session start
 * to analytics, add one to a cumulative user property and raise SessionStart. They then clear the
 * stamp, so one absence is counted once.
 */
using System;
using JetBrains.Annotations;
using FendaDex.GarroNor.Time;

namespace FendaDex.App
{
    /// <summary>
    /// Tracks player sessions and submits reports upon session start.
    /// A session is started everytime a player enters the game after being inactive 
    /// for some configurable amount of time.
    /// </summary>
    public class Session : ISession, ITPSession, ITPAppComponent
    {
        // Session Interval start after this amount of seconds with the app inactive.
        DateTime? lastMarkedSessionTime;
        /// <summary>
        /// Threshold in whole seconds; the measured absence must be strictly greater than this to
        /// count as a new session.
        /// </summary>
        readonly int sessionIntervalInSeconds;

        private const string CUMULATIVE_SESSION_USER_PROPERTY = "cumulative_sessions";

        readonly ITimeService timeService;
        readonly IUserPropertyManager userPropertyManager;
        readonly IAppAnalytics appAnalytics;

        public Session(int sessionIntervalInSeconds, [NotNull] ITimeService timeService, IUserPropertyManager userPropertyManager, IAppAnalytics appAnalytics)
        {
            Extensions.ThrowIfNull(timeService, "timeService");
            Extensions.ThrowIfNull(userPropertyManager, "userPropertyManager");
            Extensions.ThrowIfNull(appAnalytics, "appAnalytics");
            
            this.sessionIntervalInSeconds = sessionIntervalInSeconds;
            this.timeService = timeService;
            this.userPropertyManager = userPropertyManager;
            this.appAnalytics = appAnalytics;
        }

        #region Events v2.0
        public event EventHandler SessionStart;
        #endregion
        
        void SetInactiveStartTime()
        {
            var utcNow = this.timeService.UtcNow();
            this.lastMarkedSessionTime = utcNow;
        }

        void VerifySessionCondition()
        {
            // A null stamp means no pause or focus loss has been recorded since the last session
            // start, so there is nothing to measure.
            if (this.lastMarkedSessionTime == null)
            {
                return;
            }
            
            var now = this.timeService.UtcNow();
            var timeSpan = now - this.lastMarkedSessionTime;
            // Elapsed time is rounded up to whole seconds before comparing. With an interval of
            // 30, an absence of 30.2 s becomes 31 and starts a session, while exactly 30.0 s
            // becomes 30 and does not.
            var timeSpentPausedInSeconds = (int) Math.Ceiling(timeSpan.Value.TotalSeconds);
 
            // When the threshold is not exceeded the stamp is kept, so a later resume or focus
            // event before the next pause still measures from the same moment.
            if (timeSpentPausedInSeconds > this.sessionIntervalInSeconds)
            {
                this.OnSessionStart();
            }
        }
        
        
        void OnSessionStart()
        {
            this.SubmitSessionAnalytics();
            // Clearing the stamp makes further resume or focus events do nothing until the next
            // pause or focus loss stamps a new time.
            this.lastMarkedSessionTime = null;

            // Event V2.0
            this.SessionStart?.Invoke(this, new EventArgs());
        }

        void SubmitSessionAnalytics()
        {
            this.appAnalytics.LogSessionStart(WebUtils.GetInternetStatus(), true, TimeSpan.Zero);
            this.userPropertyManager.IncrementUserProperty(CUMULATIVE_SESSION_USER_PROPERTY, 1);
        } 

        #region ITPAppComponent Implementation
        void ITPAppComponent.Initialize()
        {
            // The first session is counted at startup, with no pause needing to be recorded.
            this.OnSessionStart();
        }
        
        void ITPAppComponent.Shutdown()
        {
        }

        void ITPAppComponent.NotifyAppPause()
        {
            this.SetInactiveStartTime();
        }

        void ITPAppComponent.NotifyAppResume()
        {
            this.VerifySessionCondition();
        }

        void ITPAppComponent.NotifyGotFocus()
        {
            this.VerifySessionCondition();
        }

        void ITPAppComponent.NotifyLostFocus()
        {
            this.SetInactiveStartTime();
        }

        void ITPAppComponent.ForcePersist()
        {
        }

        bool ITPAppComponent.Initialized() => true;
        #endregion
    }
}
