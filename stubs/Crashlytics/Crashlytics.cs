// Stand-in for Fabric Crashlytics (Fabric.Crashlytics): records each reported exception; test hook RecordedExceptions.
using System.Collections.Generic;

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        /// <summary>Test hook: every custom exception reported, in order.</summary>
        public static readonly List<CrashlyticsReport> RecordedExceptions = new List<CrashlyticsReport>();

        public static void RecordCustomException(string name, string reason, string stackTrace)
        {
            RecordedExceptions.Add(new CrashlyticsReport(name, reason, stackTrace));
        }
    }

    /// <summary>Test record: one custom exception given to Crashlytics.</summary>
    public sealed class CrashlyticsReport
    {
        public CrashlyticsReport(string name, string reason, string stackTrace)
        {
            Name = name;
            Reason = reason;
            StackTrace = stackTrace;
        }

        public string Name { get; private set; }
        public string Reason { get; private set; }
        public string StackTrace { get; private set; }
    }
}
