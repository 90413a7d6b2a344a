/*
 * Builds a TPSocial instance wired to the given social analytics.
 */
namespace FendaDex.Social
{
    internal class TPSocialFactory
    {
        public static TPSocial Create(ISocialAnalytics socialAnalytics)
        {
            return new TPSocial(socialAnalytics);
        }
    }
}
