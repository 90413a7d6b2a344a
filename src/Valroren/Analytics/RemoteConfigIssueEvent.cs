using FendaDex;

namespace Valroren.Analytics
{
    /// <summary>
    /// Logged when a remote config value cannot be used as given (e.g. a progression override that
    /// names an unknown stage); issue says what was wrong.
    /// </summary>
    public class RemoteConfigIssueEvent : SyriVikEvent
    {
        public RemoteConfigIssueEvent(string issue) : base(1)
        {
            this.AddParameter("issue", issue);
        }

        protected override string EventName
        {
            get
            {
                return "remote_config_issue";
            }
        }
    }
}
