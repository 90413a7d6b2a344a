using System;
using JetBrains.Annotations;

namespace FendaDex.Ads.Mediation
{
    /// <summary>
    /// Tracks one rewarded request through StandBy, Ready, Showing, Invalidated and Finished.
    /// TryChangeStateToInvalidated relies on that enum order when it uses the greater-than
    /// comparison.
    /// </summary>
    internal class RewardedAdRequest : IRewardedObject, IRewardedAdRequest
    {
        /// <summary>
        /// Dummy ad request object that does nothing.
        /// </summary>
        [NotNull]
        public static readonly RewardedAdRequest DummyAdRequest = new RewardedAdRequest(AdLocation.Default,
            AdLocation.Default, _ => {}, () => {}, () => {});

        public string ImpressionId { get; private set; }
        
        public RequestState CurrentState { get; private set; }
        
        public AdLocation GameLocation { get; private set; }
        public AdLocation ActualLocation { get; private set; }
        public AdNetworkId NetworkId { get; private set; }
        public int BackfillIndex { get; private set; }
        
        public EventHandler<AdRewarded.ShowAdRequestedEventArgs> ShowAdRequestedEvent;
        
        [NotNull] private readonly Action<IRewardedObject> whenReady;
        [NotNull] private readonly Action whenInvalidated;
        [NotNull] private readonly Action whenFinished;

        public RewardedAdRequest(AdLocation gameLocation, AdLocation actualLocation, 
                                 [NotNull] Action<IRewardedObject> whenReady, 
                                 [NotNull] Action whenInvalidated,
                                 [NotNull] Action whenFinished)
        {
            whenReady.ThrowIfNull("whenReady");
            whenInvalidated.ThrowIfNull("whenInvalidated");
            whenFinished.ThrowIfNull("whenFinished");
            
            this.whenReady = whenReady;
            this.whenInvalidated = whenInvalidated;
            this.whenFinished = whenFinished;

            GameLocation = gameLocation;
            ActualLocation = actualLocation;
            CurrentState = RequestState.StandBy;
            // Each request gets its own impression id when it is created, so events can be tied to
            // this one request.
            ImpressionId = SyriVik.GenerateUniqueString();
        }

        /// <summary>
        /// Finishes the life of this request and marks it as destroyed
        /// </summary>
        public void Shutdown()
        {
            if (CurrentState == RequestState.Finished)
            {
                this.LogError("Tried to SHUTDOWN a finished request. Location: {0}", ActualLocation);
                return;
            }

            ChangeStateToFinish();
        }

        /// <summary>
        /// Cancels this request and marks it as finished
        /// </summary>
        void IRewardedAdRequest.Cancel()
        {
            // Finishing twice does nothing, so cancelling an already finished request is silent.
            ChangeStateToFinish();
        }

        /// <summary>
        /// When this request is ready to be shown, you can show it by calling Show.
        /// The "callback" function is called only if there is an error in showing the ad.
        /// <remarks>Only requests marked ready can be shown.</remarks>
        /// </summary>
        void IRewardedObject.ShowAd([CanBeNull] Action<bool> callback)
        {
            if (CurrentState != RequestState.Ready)
            {
                this.LogError("Tried to SHOW a not ready ad. Current state: {0}, Location: {1}", 
                              CurrentState, ActualLocation);
                return;
            }

            // The showing state is entered before the event is raised, so handlers see Showing.
            // Finish runs right after the event returns, whatever the ad's own result turns out to
            // be.
            ChangeStateToShowing();
            ShowAdRequestedEvent?.Invoke(this, new AdRewarded.ShowAdRequestedEventArgs(callback));
            ChangeStateToFinish();
            // This request is done, after showing it!
        }

        public bool CanChangeToReady()
        {
            return CurrentState == RequestState.StandBy;
        }
        
        /// <summary>
        /// Changes the state of this request to READY and stores the network that got called for
        /// the AdShow function.
        /// </summary>
        public void ChangeStateToReady(AdNetworkId networkId, int backfillIndex)
        {
            // Only a StandBy request can become ready, so a second ready signal cannot overwrite
            // the network or fire whenReady twice.
            if (!CanChangeToReady())
            {
                this.LogWarning("Unexpected state transition: From {0} to READY for Location {1}",
                                CurrentState.ToString(), ActualLocation);
                
                return;
            }
                
            CurrentState = RequestState.Ready;

            SetNetworkToRequest(networkId, backfillIndex);
            whenReady(this);
        }

        /// <summary>
        /// Tries to change the state of this request to INVALIDATED. Invalidation is allowed only if
        /// this already request reached READY state before.
        /// </summary>
        /// <returns>True if change to INVALIDATED happened. False if it was not possible. Tells if the request is
        /// invalidated or not.</returns>
        public bool TryChangeStateToInvalidated()
        {
            // Anything past Ready, such as Showing or Finished, counts as unexpected. StandBy
            // simply returns false with no warning.
            if (CurrentState > RequestState.Ready)
            {
                this.LogWarning("Unexpected state transition: From {0} to INVALIDATED for Location {1}",
                                CurrentState.ToString(), ActualLocation);
                
                return false;
            }
            
            if (CurrentState != RequestState.Ready)
            {
                return false;
            }
            
            CurrentState = RequestState.Invalidated;
            // whenInvalidated runs before whenFinished, so listeners see the invalidation first.
            whenInvalidated();
            ChangeStateToFinish();
            return true;
        }

        private void ChangeStateToFinish()
        {
            // This guard makes sure whenFinished fires at most once per request.
            if (CurrentState == RequestState.Finished)
            {
                return;
            }

            CurrentState = RequestState.Finished;
            whenFinished();
        }

        private void ChangeStateToShowing()
        {
            if (CurrentState != RequestState.Ready)
            {
                this.LogWarning("Unexpected state transition: From {0} to SHOWING for Location {1}",
                                CurrentState.ToString(), ActualLocation);
                
                return;
            }

            CurrentState = RequestState.Showing;
        }

        private void SetNetworkToRequest(AdNetworkId networkId, int backfillIndex)
        {
            NetworkId = networkId;
            BackfillIndex = backfillIndex;
        }
    }
}
