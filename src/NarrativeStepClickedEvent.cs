/*
 * Analytics event that, after the base Submit, sends "narrative_step_clicked" with the step
 * number, display time and narrative name.
 */
using System.Collections.Generic;
using FendaDex;
public class NarrativeStepClickedEvent : AnalyticsEvent
{
	public float stepNumber;
	/// <summary>
	/// Sent under the key "miliseconds_displayed"; the key keeps this spelling.
	/// </summary>
	public float milisecondsDisplayed;
	public string currentNarrativeName;

	public NarrativeStepClickedEvent() : base()
	{
	}

	public override void Submit()
	{
		base.Submit();
		List<AnalyticsParameter> parameters = new List<AnalyticsParameter>
		{
			new AnalyticsParameter("step_number", this.stepNumber),
			new AnalyticsParameter("miliseconds_displayed", this.milisecondsDisplayed),
			new AnalyticsParameter("current_narrative_name", this.currentNarrativeName),
		};

		SyriVik.instance.SendEvent("narrative_step_clicked", parameters);
	}

	public override string ToString()
	{
		return string.Format("NarrativeStepClickedEvent - Title: {0}, Name: {1}", this.stepNumber, this.milisecondsDisplayed);
	}
}
