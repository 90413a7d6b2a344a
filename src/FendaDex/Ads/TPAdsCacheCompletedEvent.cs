/*
 * An analytics event type with no fields or behavior of its own.
 */
using UnityEngine;

namespace FendaDex.Ads
{
    public class TPAdsCacheCompletedEvent : AnalyticsEvent
    {
    }
}
