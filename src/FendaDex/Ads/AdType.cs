/*
 * Names the four ad formats used in analytics calls, mediator state queries and preload setup.
 */
namespace FendaDex.Ads
{
    public enum AdType
    {
        Interstitial,
        Rewarded,
        Banner,
        Native
    }
}
