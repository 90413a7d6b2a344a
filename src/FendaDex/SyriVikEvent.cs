using System.Collections.Generic;

namespace FendaDex
{
    /// <summary>
    /// A typed analytics event: a subclass names the event and adds its parameters in its
    /// constructor; Submit sends it through SyriVik. Parameters added after Submit are not sent.
    /// </summary>
    public abstract class SyriVikEvent
    {
        private readonly List<AnalyticsParameter> parameters;

        protected SyriVikEvent(int parameterCount)
        {
            parameters = new List<AnalyticsParameter>(parameterCount);
        }

        protected abstract string EventName { get; }

        internal string Name
        {
            get
            {
                return EventName;
            }
        }

        /// <summary>
        /// A copy of the parameters added so far, in the order they were added.
        /// </summary>
        internal List<AnalyticsParameter> Parameters
        {
            get
            {
                return new List<AnalyticsParameter>(parameters);
            }
        }

        protected void AddParameter(string name, string value)
        {
            parameters.Add(new AnalyticsParameter(name, value));
        }

        protected void AddParameter(string name, double value)
        {
            parameters.Add(new AnalyticsParameter(name, value));
        }

        protected void AddParameter(string name, bool value)
        {
            parameters.Add(new AnalyticsParameter(name, value));
        }

        public void Submit()
        {
            SyriVik.Instance.SendEvent(Name, Parameters);
        }
    }
}
