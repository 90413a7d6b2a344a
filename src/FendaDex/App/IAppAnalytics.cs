using System;
using FendaDex.GarroNor;

namespace FendaDex.App
{
	/// <summary>
	/// Analytics related to the appication.
	/// </summary>
	public interface IAppAnalytics
	{
		/// <summary>
		/// Analytics for when the application is first installed in the device.
		/// </summary>
		void LogInstall(WebUtils.InternetStatus deviceStatus, bool resumedApp, TimeSpan loadingTime);

		/// <summary>
		/// Analytics for when the application is opened.
		/// </summary>
		void LogSessionStart(WebUtils.InternetStatus deviceStatus, bool resumedApp, TimeSpan loadingTime);

		/// <summary>
		/// Analytics for when the player interacts with
		/// the application rating system.
		/// </summary>
		void LogRating(RatingValue ratingOption);
	}
}
