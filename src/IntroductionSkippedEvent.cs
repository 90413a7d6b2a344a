/*
 * Analytics event that, after the base Submit, sends "introduction_skipped" with
 * IntroductionWatched as its only parameter.
 */
using System.Collections.Generic;
using FendaDex;
public class IntroductionSkippedEvent : AnalyticsEvent
{
	public double IntroductionWatched;

	public IntroductionSkippedEvent() : base()
	{
	}

	public override void Submit()
	{
		base.Submit();
		List<AnalyticsParameter> parameters = new List<AnalyticsParameter>
		{
			new AnalyticsParameter("introduction_watched", this.IntroductionWatched),
		};

		SyriVik.instance.SendEvent("introduction_skipped", parameters);
	}

	public override string ToString()
	{
		return string.Format("IntroductionSkippedEvent - Title: {0}", IntroductionWatched);
	}
}
