/*
 * Builds the load and show criteria lists for interstitial and rewarded mediation. It draws on the
 * game-supplied criteria in TPArguments and the per-location settings of an AdTypeMediationConfig.
 * Each list starts with the game's own criterion when one is set, followed by criteria derived
 * from the config: caps for loading, and for interstitial showing also time to first ad and
 * cutoff. The two interfaces are implemented explicitly, so each CreateLoadCriteria and
 * CreateShowCriteria pair is reachable only through IInterstitialCriteriaFactory or
 * IRewardedCriteriaFactory. Each call builds new criterion instances.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using FendaDex.Ads.AdInterstitial;
using FendaDex.Ads.AdRewarded;
using FendaDex;
using FendaDex.Ads.Config;
using FendaDex.GarroNor.Time;

namespace FendaDex.Ads.Mediation.Criteria
{
    internal class AdCriteriaFactory : IInterstitialCriteriaFactory, IRewardedCriteriaFactory
    {
        private readonly TPArguments arguments;
        private readonly ITimeService timeService;

        public AdCriteriaFactory([NotNull] TPArguments arguments, [NotNull] ITimeService timeService)
        {
            timeService.ThrowIfNull(nameof(timeService));
            arguments.ThrowIfNull(nameof(arguments));
            // Any game-supplied criterion whose Type is not GameCriteria rejects the whole
            // argument set with ArgumentException.
            if (!AreArgumentsValid(arguments))
            {
                throw new ArgumentException("Every game-made criterion should be of GameCriteria type.");
            }

            this.arguments = arguments;
            this.timeService = timeService;
        }

        IList<ILoadAdCriterion> IInterstitialCriteriaFactory.CreateLoadCriteria(AdTypeMediationConfig config)
        {
            var criteria = new List<ILoadAdCriterion>();
            // The game's criterion is placed first, so it precedes any config-derived cap
            // criterion in the list.
            if (arguments.InterstitialLoadAdCriterion != null)
            {
                criteria.Add(arguments.InterstitialLoadAdCriterion);
            }
            // Adds a cap criterion when any location has a cap; a separate cap instance is made
            // for the show list.
            AddConfiguredLoadCriteria(config, criteria, AdType.Interstitial);
            return criteria;
        }

        IList<ILoadAdCriterion> IRewardedCriteriaFactory.CreateLoadCriteria(AdTypeMediationConfig config)
        {
            var criteria = new List<ILoadAdCriterion>();
            if (arguments.RewardedLoadAdCriterion != null)
            {
                criteria.Add(arguments.RewardedLoadAdCriterion);
            }
            AddConfiguredLoadCriteria(config, criteria, AdType.Rewarded);
            return criteria;
        }

        IList<IShowAdCriterion> IInterstitialCriteriaFactory.CreateShowCriteria(AdTypeMediationConfig config)
        {
            var criteria = new List<IShowAdCriterion>();

            if (arguments.InterstitialShowAdCriterion != null)
            {
                criteria.Add(arguments.InterstitialShowAdCriterion);
            }

            TimeToFirstAdCriterion timeToFirstAdCriterion = TryCreateTimeToFirstAdCriterion(config);
            if (timeToFirstAdCriterion != null)
            {
                criteria.Add(timeToFirstAdCriterion);
            }

            CutOffCriterion cutOffCriterion = TryCreateCutOffCriterion(config);
            if (cutOffCriterion != null)
            {
                criteria.Add(cutOffCriterion);
            }

            CapCriterion capCriterion = TryCreateCapCriterion(config, AdType.Interstitial);
            if (capCriterion != null)
            {
                criteria.Add(capCriterion);
            }

            return criteria;
        }

        /// <summary>
        /// The rewarded show list holds expirable criteria, so only the game criterion and a cap
        /// criterion are added. Time to first ad and cutoff settings only produce an error log.
        /// </summary>
        IList<IExpirableShowAdCriterion> IRewardedCriteriaFactory.CreateShowCriteria(AdTypeMediationConfig config)
        {
            var criteria = new List<IExpirableShowAdCriterion>();
            if (arguments.RewardedShowAdCriterion != null)
            {
                criteria.Add(arguments.RewardedShowAdCriterion);
            }


            TimeToFirstAdCriterion timeToFirstAdCriterion = TryCreateTimeToFirstAdCriterion(config);
            if (timeToFirstAdCriterion != null)
            {
                this.LogError("TimeToFirstAd not supported for Rewarded");
            }

            CutOffCriterion cutOffCriterion = TryCreateCutOffCriterion(config);
            if (cutOffCriterion != null)
            {
                this.LogError("CutOff not supported for Rewarded");

            }

            CapCriterion capCriterion = TryCreateCapCriterion(config, AdType.Rewarded);
            if (capCriterion != null)
            {
                criteria.Add(capCriterion);
            }

            return criteria;
        }

        private void AddConfiguredLoadCriteria(AdTypeMediationConfig config, List<ILoadAdCriterion> criteria, AdType type)
        {
            CapCriterion capCriterion = TryCreateCapCriterion(config, type);
            if (capCriterion != null)
            {
                criteria.Add(capCriterion);
            }
        }

        /// <summary>
        /// Gathers the cap of every location that has one into a new map keyed by location. Returns
        /// null when LocationsConfig is null or no location has a cap. config itself must not be
        /// null.
        /// </summary>
        private CapCriterion TryCreateCapCriterion(AdTypeMediationConfig config, AdType type)
        {
            if (config.LocationsConfig == null)
            {
                return null;
            }

            CapCriterion capCriterion = null;
            var capConfig = new Dictionary<AdLocation, AdCapParameters>();
            foreach (var locationConfig in config.LocationsConfig)
            {
                if (locationConfig.Value.Cap.HasValue)
                {
                    capConfig[locationConfig.Key] = locationConfig.Value.Cap.Value;
                }
            }

            if (capConfig.Count > 0)
            {
                // The ad type passed in is handed to the criterion along with the caps and the
                // time service.
                capCriterion = new CapCriterion(capConfig, type, timeService);
            }
            return capCriterion;
        }

        /// <summary>
        /// True when each of the four game criteria is either absent or of GameCriteria type. For
        /// example, a null interstitial load criterion and a GameCriteria rewarded show criterion
        /// pass.
        /// </summary>
        private static bool AreArgumentsValid(TPArguments arguments)
        {
            return (arguments.InterstitialLoadAdCriterion == null || arguments.InterstitialLoadAdCriterion.Type == LoadCriterionType.GameCriteria)
                   && (arguments.InterstitialShowAdCriterion == null || arguments.InterstitialShowAdCriterion.Type == ShowCriterionType.GameCriteria)
                   && (arguments.RewardedLoadAdCriterion == null || arguments.RewardedLoadAdCriterion.Type == LoadCriterionType.GameCriteria)
                   && (arguments.RewardedShowAdCriterion == null || arguments.RewardedShowAdCriterion.Type == ShowCriterionType.GameCriteria);
        }

        private static  TimeToFirstAdCriterion TryCreateTimeToFirstAdCriterion(AdTypeMediationConfig config)
        {
            TimeToFirstAdCriterion timeToFirstAdCriterion = null;
            
            // A zero TimeToFirstAd disables the criterion; otherwise the span is passed in
            // milliseconds, so 30 seconds becomes 30000.
            if (!config.TimeToFirstAd.Equals(TimeSpan.Zero))
            {
                timeToFirstAdCriterion = new TimeToFirstAdCriterion(config.TimeToFirstAd.TotalMilliseconds);
            }
            return timeToFirstAdCriterion;
        }

        private static CutOffCriterion TryCreateCutOffCriterion(AdTypeMediationConfig config)
        {
            if (config.LocationsConfig == null)
            {
                return null;
            }

            CutOffCriterion cutOffCriterion = null;
            var cutOffConfig = new Dictionary<AdLocation, int>();
            foreach (var locationConfig in config.LocationsConfig)
            {
                // Only positive cutoffs count; zero or negative values leave the location out. 60
                // seconds becomes 60000 milliseconds, truncated to int by the cast.
                if (locationConfig.Value.CutOffInSeconds > 0)
                {
                    cutOffConfig[locationConfig.Key] = (int)TimeSpan.FromSeconds(locationConfig.Value.CutOffInSeconds).TotalMilliseconds;
                }
            }

            if (cutOffConfig.Count > 0)
            {
                // The cutoff criterion is always built for both interstitial and rewarded types,
                // whichever factory method asked for it.
                cutOffCriterion = new CutOffCriterion(cutOffConfig, new[] {AdType.Interstitial, AdType.Rewarded});
            }
            return cutOffCriterion;
        }
    }
}
