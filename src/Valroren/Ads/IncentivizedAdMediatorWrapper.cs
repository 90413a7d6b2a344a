/*
 * Keeps one rewarded-ad request against an IRewardedAds mediator and holds on to the ad object it
 * delivers. Callers check HasAvailableAd and then call ShowAd. While the ad plays, the target
 * frame rate drops to 1 and is restored in the ad's completion callback.
 */
using System;
using Valroren.Utils;
using FendaDex;
using FendaDex.Ads;
using FendaDex.Ads.AdRewarded;
using FendaDex.Ads.Mediation;

namespace Valroren.Ads
{

    public class IncentivizedAdMediatorWrapper
    {

        /// <summary>
        /// Target frame rate applied through TempFramerateModifier while an ad is on screen.
        /// </summary>
        private const int FRAMERATE_WHILE_AD_IS_RUNNING = 1;
        private readonly IRewardedAds mediator;

        private readonly TempFramerateModifier framerateModifier;

        private IRewardedAdRequest currentRequest;
        private IRewardedObject currentAdObject;

        public IncentivizedAdMediatorWrapper(IRewardedAds mediator)
        {
            this.mediator = mediator;
            framerateModifier = new TempFramerateModifier();
        }

        public static IncentivizedAdMediatorWrapper CreateWithTalriDor()
        {
            return new IncentivizedAdMediatorWrapper(FendaDex.TalriDor.Ads.Rewarded);
        }

        public void CreateRequest(AdLocation adLocation)
        {
            // The first callback stores the delivered ad. The second makes a fresh request for the
            // same location. The third clears the stored ad. Each call replaces currentRequest.
            currentRequest = mediator.GetRewardedAdRequest(adLocation,
                rewardedObject => { currentAdObject = rewardedObject; },
                () => CreateRequest(adLocation),
                () => { currentAdObject = null; });
        }

        /// <summary>
        /// Same as the single-argument overload, but it also calls whenValid when an ad arrives and
        /// whenFinished when the ad is cleared. Both are invoked without null checks.
        /// </summary>
        public void CreateRequest(AdLocation adLocation, Action whenValid, Action whenFinished)
        {
            currentRequest = mediator.GetRewardedAdRequest(adLocation,
                rewardedObject =>
                {
                    currentAdObject = rewardedObject;
                    whenValid();
                },
                () => CreateRequest(adLocation, whenValid, whenFinished),
                () =>
                {
                    currentAdObject = null;
                    whenFinished();
                });
        }

        /// <summary>
        /// Cancels only the latest request and leaves any stored ad object in place.
        /// </summary>
        public void CancelRequest()
        {
            if (currentRequest == null)
            {
                return;
            }

            currentRequest.Cancel();
        }

        public void ShowAd(Action<bool> callback)
        {
            FenleLix.Assert(mediator != null);
            // With no ad available, this returns without ever calling callback.
            if (mediator == null || !HasAvailableAd()) return;

            framerateModifier.SetFramerate(FRAMERATE_WHILE_AD_IS_RUNNING);
            // The earlier frame rate comes back before callback runs. callback may be null.
            currentAdObject.ShowAd(b =>
            {
                framerateModifier.RestoreFramerate();
                callback?.Invoke(b);
            });
        }

        public bool HasAvailableAd()
        {
            return currentAdObject != null;
        }


    }
}
