/*
 * Analytics event that, after the base Submit, sends "user_setup" with the title and name strings
 * as parameters.
 */
using System.Collections.Generic;
using FendaDex;
public class UserSetupEvent : AnalyticsEvent
{
	public string title;
	public string name;

	public UserSetupEvent() : base()
	{
	}

	public override void Submit()
	{
		base.Submit();
		List<AnalyticsParameter> parameters = new List<AnalyticsParameter>
		{
			new AnalyticsParameter("title", this.title),
			new AnalyticsParameter("name", this.name),
		};

		SyriVik.instance.SendEvent("user_setup", parameters);
	}

	public override string ToString()
	{
		return string.Format("UserSetupEvent - Title: {0}, Name: {1}", this.title, this.name);
	}
}
