/*
 * Handle returned for a rewarded ad request; Cancel lets the caller withdraw it.
 */
namespace FendaDex.Ads.Mediation
{
	public interface IRewardedAdRequest
	{
		void Cancel();
	}
}
