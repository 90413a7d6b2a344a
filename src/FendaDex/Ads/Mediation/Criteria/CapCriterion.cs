namespace FendaDex.Ads.Mediation.Criteria
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using App;
    using Config;
    using Info;
    using JetBrains.Annotations;
    using GarroNor.Time;

    /// <summary>
    /// Only allows an ad to be shown if less than Cap ads were seen already on the last Period.
    /// </summary>
    internal class CapCriterion : IShowAdCriterion, ILoadAdCriterion, IExpirableShowAdCriterion
    {
        /// <summary>
        /// Parameters used to check the cap. Each location has it's own cap parameters.
        /// </summary>
        private Dictionary<AdLocation, AdCapParameters> parametersByLocation;

        private AdType adType;
        private ITimeService timeService;
        private ShowCriterionType type = ShowCriterionType.Cap;

        public CapCriterion(
            [NotNull] Dictionary<AdLocation, AdCapParameters> parametersByLocation,
            AdType adType,
            [NotNull] ITimeService timeService)
        {
            timeService.ThrowIfNull("timeService");
            parametersByLocation.ThrowIfNull("parametersByLocation");

            this.parametersByLocation = parametersByLocation;
            this.adType = adType;
            this.timeService = timeService;
        }

        LoadCriterionType ILoadAdCriterion.Type
        {
            get
            {
                return LoadCriterionType.Cap;
            }
        }

        ShowCriterionType IShowAdCriterion.Type
        {
            get
            {
                return this.type;
            }
        }

        ShowCriterionType IExpirableShowAdCriterion.Type
        {
            get
            {
                return this.type;
            }
        }

        /// <summary>
        /// Gets the cap parametes for each location.
        /// </summary>
        public Dictionary<AdLocation, AdCapParameters> ParametersByLocation
        {
            get
            {
                return this.parametersByLocation;
            }
        }

        /// <summary>
        /// Gets the ad type.
        /// </summary>
        public AdType AdType
        {
            get
            {
                return this.adType;
            }
        }

        /// <summary>
        /// Gets the time service.
        /// </summary>
        public ITimeService TimeService
        {
            get
            {
                return this.timeService;
            }
        }

        public bool CanLoadAd(AdLocation location, IReadOnlyMediatorInfoState mediatorInfoState)
        {
            TimeSpan? unusedWaitTimeToNextAd;
            return this.HasSeenLessAdsThanCap(location, mediatorInfoState, out unusedWaitTimeToNextAd);
        }

        public bool CanShowAd(
            AdLocation gameLocation,
            AdLocation actualLocation,
            [NotNull] IReadOnlyMediatorInfoState mediatorInfoState)
        {
            TimeSpan? unusedWaitTimeToNextAd;
            return this.HasSeenLessAdsThanCap(actualLocation, mediatorInfoState, out unusedWaitTimeToNextAd);
        }

        bool IExpirableShowAdCriterion.CanShowAd(
            AdLocation gameLocation,
            AdLocation actualLocation,
            out TimeSpan? expirationTime,
            IReadOnlyMediatorInfoState mediatorInfoState)
        {
            return this.HasSeenLessAdsThanCap(actualLocation, mediatorInfoState, out expirationTime);
        }

        /// <summary>
        /// Checks if the player has seen less ads than the allowed cap for the actual location.
        /// If there are no parameters defined for this location, returns true.
        /// Side effect: If cap is reached, sets <paramref name="waitTimeToNextAd"/> amount of seconds that need to pass until the player can see the next ad.
        /// </summary>
        private bool HasSeenLessAdsThanCap(AdLocation location, IReadOnlyMediatorInfoState mediatorInfoState, out TimeSpan? waitTimeToNextAd)
        {
            mediatorInfoState.ThrowIfNull("mediatorInfoState");

            AdCapParameters locationParameters;
            // Locations without cap parameters are never capped.
            if (!this.parametersByLocation.TryGetValue(location, out locationParameters))
            {
                waitTimeToNextAd = null;
                this.Log("Non configured location {0} for cap criterion.", location);
                return true;
            }

            IList<DateTime> timestampsInCap = mediatorInfoState.GetAdsTimestampsInInterval(
                this.adType,
                location,
                locationParameters.Period);
            // Example: Amount 3 and Period of one hour; three ads within the last hour blocks the
            // fourth.
            bool canShow = timestampsInCap.Count < locationParameters.Amount;

            if (canShow)
            {
                waitTimeToNextAd = null;
            }
            else
            {
                DateTime oldestAllowedTime = FindOldestTime(timestampsInCap);
                // Time until the oldest ad in the window leaves it and frees one slot. Example:
                // oldest at 10:15 with a one hour period, now 10:50, gives 25 minutes.
                waitTimeToNextAd = (oldestAllowedTime + locationParameters.Period) - this.timeService.UtcNow();
            }
            
            return timestampsInCap.Count < locationParameters.Amount;
        }

        /// <summary>
        /// Goes through the timestamps searching for the oldest time.
        /// </summary>
        private static DateTime FindOldestTime(IEnumerable<DateTime> timestamps)
        {
            // Only called when the cap is reached, so the list is not empty and MaxValue is never
            // returned unless Amount is zero or less.
            DateTime oldestTime = DateTime.MaxValue;
            foreach (DateTime timestamp in timestamps)
            {
                if (timestamp < oldestTime)
                {
                    oldestTime = timestamp;
                }
            }

            return oldestTime;
        }
    }
}
