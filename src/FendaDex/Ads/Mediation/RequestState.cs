/*
 * Lifecycle stages of an ad request, from StandBy to Finished.
 */
namespace FendaDex.Ads.Mediation
{
	internal enum RequestState
	{
		StandBy,
		Ready,
		Showing,
		Invalidated,
		Finished
	}
}
