/*
 * Abstract base for analytics events whose default submission only logs the event.
 */
using UnityEngine;

namespace FendaDex
{
    [System.Obsolete("Use the new Analytics class SyriVikEvent")]
	public abstract class AnalyticsEvent
	{
		protected AnalyticsEvent()
		{
		}

        public virtual void Submit()
        {
            // The message text comes from the event's ToString.
            Debug.Log("Analytic Event: " + this);
        }

	}
}
