/*
 * Public banner contract: show at a game location and screen edge, or hide.
 */
using FendaDex.Ads.Mediation;

namespace FendaDex.Ads.AdBanner
{
	public interface IBannerAds
	{
		void ShowAd(AdLocation gameLocation, BannerPosition position);
		void HideAd();
	}
}
