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
            RecordedExceptions.Add(new CrashlyticsReport(name));
        }
    }

    /// <summary>Test record: one custom exception given to Crashlytics.</summary>
    public sealed class CrashlyticsReport
    {
        public CrashlyticsReport(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
