/*
 * Wires a TPAds instance: a JSON file provider and a validating parser feed the config provider, a
 * network factory is built with the privacy policy for consent, and a mediator factory gets the
 * launch arguments. One AdsAnalytics instance is shared by the config provider and the mediator
 * factory.
 */
using FendaDex.Ads.Config.Json;
using FendaDex.Ads.Config.Json.Parse;
using FendaDex.Ads.Config.Json.Validation;
using FendaDex.Ads.Config.OldConfigs.Json;
using FendaDex.Ads.Mediation;
using FendaDex.App;
using FendaDex.PrivacyPolicy;

namespace FendaDex.Ads
{
    /// <summary>
    ///     Factory for TPAds class.
    /// </summary>
    internal static class TPAdsFactory
    {
        /// <summary>
        ///     Creates a new instance of TPAds class.
        /// </summary>
        public static TPAds Create(ISession session, TPArguments arguments, IPrivacyPolicy privacyPolicy)
        {
            IJsonFileProvider fileProvider = JsonFileProviderFactory.Create();
            var adsAnalytics = new AdsAnalytics(SyriVik.Instance);

            var adConfigProvider = new JsonFileAdConfigProvider(fileProvider,
                new AdsConfigParser(new JsonValidator()), adsAnalytics);
            var networkFactory = new TPAdNetworkFactory(privacyPolicy);

            var adMediatorFactory = new AdMediatorFactory(arguments, adsAnalytics);

            return new TPAds(adConfigProvider, networkFactory, adMediatorFactory, session);
        }
    }
}
