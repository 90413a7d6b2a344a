/*
 * Show criterion that enforces a minimum gap, per actual location, since the most recent ad of any
 * of the given ad types in the current session. A location without an entry always passes. The
 * time since the last ad is the smallest of the per-type times, ignoring types with no ad yet in
 * the session; if no type has one, the ad is allowed. For example, with a 30000 ms cut-off and two
 * types last seen 45 s and 20 s ago, the smaller value of 20000 ms does not exceed 30000, so the
 * ad is refused.
 */
namespace FendaDex.Ads.Mediation.Criteria
{
    using Info;
    using JetBrains.Annotations;
    using System;
    using System.Collections.Generic;

    internal class CutOffCriterion : IShowAdCriterion
    {
        /// <summary>
        /// Minimum amount of milliseconds the player will have to wait until the next ad.
        /// </summary>
        private Dictionary<AdLocation, int> cutOffInMilliseconds;
        
        /// <summary>
        /// Which ADS trigger a time reset
        /// </summary>
        private AdType[] adTypes;

        /// <summary>
        /// At least one ad type is required, or an ArgumentException is thrown. The dictionary is
        /// kept by reference, so later changes to it affect the checks.
        /// </summary>
        public CutOffCriterion(Dictionary<AdLocation, int> cutOffInMilliseconds, params AdType[] adTypes)
        {
            cutOffInMilliseconds.ThrowIfNull("cutOffInMilliseconds");
            adTypes.ThrowIfNull("adTypes");

            if (adTypes.Length == 0)
            {
                throw new ArgumentException("No adTypes provided.");
            }

            this.cutOffInMilliseconds = cutOffInMilliseconds;
            this.adTypes = adTypes;
        }

        public ShowCriterionType Type
        {
            get
            {
                return ShowCriterionType.CutOffInSeconds;
            }
        }

        public Dictionary<AdLocation, int> CutOffInMilliseconds
        {
            get
            {
                return this.cutOffInMilliseconds;
            }
        }

        public AdType[] AdTypes
        {
            get
            {
                return this.adTypes;
            }
        }

        /// <summary>
        ///     Check if enough time has passed since last ad.
        /// </summary>
        public bool CanShowAd(
            AdLocation gameLocation,
            AdLocation actualLocation,
            [NotNull] IReadOnlyMediatorInfoState mediatorInfoState)
        {
            mediatorInfoState.ThrowIfNull("mediatorInfoState");

            int cutOffInMilliseconds;
            // A location without a cut-off entry (no cut-off or ignoreCutOff) has no gap to keep.
            if (!this.cutOffInMilliseconds.TryGetValue(actualLocation, out cutOffInMilliseconds))
            {
                return true;
            }

            TimeSpan? minTimeSinceLastAd = this.GetMinTimeSinceLastAd(mediatorInfoState);

            // The comparison is strict: an elapsed time exactly equal to the cut-off still blocks
            // the ad.
            bool shouldShow = minTimeSinceLastAd == null || minTimeSinceLastAd.Value.TotalMilliseconds > cutOffInMilliseconds;

            return shouldShow;
        }

        private TimeSpan? GetMinTimeSinceLastAd(IReadOnlyMediatorInfoState mediatorInfoState)
        {
            // TimeSpan.MaxValue acts as the "nothing found" sentinel, which is turned into null
            // below.
            TimeSpan min = TimeSpan.MaxValue;

            foreach (AdType adType in this.adTypes)
            {
                TimeSpan? currentAdTime = mediatorInfoState.GetTimeSinceLastAdInSession(adType);
                if (currentAdTime == null)
                {
                    continue;
                }

                TimeSpan value = currentAdTime.Value;
                if (value.TotalMilliseconds < min.TotalMilliseconds)
                {
                    min = value;
                }
            }

            if (min == TimeSpan.MaxValue)
            {
                return null;
            }

            return min;
        }
    }
}
