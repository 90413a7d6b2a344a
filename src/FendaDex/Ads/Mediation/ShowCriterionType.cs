namespace FendaDex.Ads.Mediation
{
	/// <summary>
	/// Keys the result map of LogAdImpressionDenied; each member names one rule that can block a
	/// show.
	/// </summary>
	public enum ShowCriterionType
	{
		/// <summary>
		/// Criterion denying all impressions blocked by the game.
		/// </summary>
		GameCriteria,
		
		/// <summary>
		/// Criterion denying impressions in the first X seconds of a session.
		/// </summary>
		TimeToFirstAd,

		/// <summary>
		/// Criterion denying impressions that have an impression interval smaller than X seconds.
		/// </summary>
		CutOffInSeconds,

		/// <summary>
		/// Criterion denying impressions that happen X times per Y minutes.
		/// </summary>
		Cap
	}
}
