/*
 * Lists the banner placements, bottom or top, passed with each banner show call.
 */
namespace FendaDex.Ads.AdBanner
{
	public enum BannerPosition
	{
		BOTTOM,
		TOP
	}

}
