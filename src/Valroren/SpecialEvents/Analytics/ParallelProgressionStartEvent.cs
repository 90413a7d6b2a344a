/*
 * Records that a parallel progression event started. Submit runs the base submission, then sends
 * "event_started" through SyriVik.instance.SendEvent with the event id and duration in hours.
 */
using System.Collections.Generic;
using FendaDex;

namespace Valroren.SpecialEvents.Analytics
{
    public class ParallelProgressionStartEvent : AnalyticsEvent
    {
        public string eventId;
        public double eventDurationInHours;

        public ParallelProgressionStartEvent(string eventId, double eventDurationInHours)
        {
            this.eventId = eventId;
            this.eventDurationInHours = eventDurationInHours;
        }

        public override void Submit()
        {
            base.Submit();

            List<AnalyticsParameter> param = new List<AnalyticsParameter>();

            param.Add(new AnalyticsParameter("event_id", eventId));
            // The duration is a double, so fractional hours are kept; 90 minutes is sent as 1.5.
            param.Add(new AnalyticsParameter("event_duration_hours", eventDurationInHours));

            SyriVik.instance.SendEvent("event_started", param);
        }

        public override string ToString()
        {
            return
                $"EventStarted - EventId: {eventId}, EventDurationHours: {eventDurationInHours}, ";
        }
    }
}
