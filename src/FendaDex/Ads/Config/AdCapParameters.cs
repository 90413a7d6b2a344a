/*
 * Pairs an ad count with a time span, the shape of an X-per-period cap.
 */
using System;

namespace FendaDex.Ads.Config
{
	public struct AdCapParameters
	{
		public int Amount;
		public TimeSpan Period;
	}
}
