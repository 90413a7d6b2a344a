/*
 * Tracks how often ads of each type were shown at each location, both in the current session and
 * over the app's lifetime, and answers pacing queries from that record. The outer class holds one
 * per-type object for every AdType value, and each maps locations to counters, a
 * last-shown-in-session time and a capped buffer of show timestamps. On construction it loads the
 * saved list from the serializer and then resets session data; every later session start resets it
 * again. Each recorded show updates the counters and rewrites the whole saved list, which holds
 * only lifetime counts and timestamps.
 */
namespace FendaDex.Ads.Mediation.Info
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using JetBrains.Annotations;
    using FendaDex.App;
    using FendaDex.DataStructures;
    using FendaDex.GarroNor.Time;

    internal class MediatorInfoState : IMediatorInfoState, IReadOnlyMediatorInfoState
    {
        private const string MEDIATOR_INFO_STATE_DB_KEY = "_MediatorInfoState";

        /// <summary>
        /// Filled at load with an entry for every AdType value, so the indexer lookups in other
        /// methods do not miss for defined types; locations appear only after a show or a load.
        /// </summary>
        private Dictionary<AdType, MediatorInfoStateByType> infoStateByType;

        /// <summary>
        /// Set on construction and on each session start; GetTimeSinceSessionStarted measures from
        /// here.
        /// </summary>
        private DateTime sessionStartTime;

        private readonly ITimeService timeService;

        private readonly ITPObjectSerializer objectSerializer;

        public MediatorInfoState(
            int timestampCountCap,
            [NotNull] ITimeService timeService,
            [NotNull] ITPObjectSerializer objectSerializer,
            [NotNull] ISession sessionManager)
        {
            sessionManager.ThrowIfNull(nameof(sessionManager));
            objectSerializer.ThrowIfNull(nameof(objectSerializer));
            timeService.ThrowIfNull(nameof(timeService));

            this.timeService = timeService;
            this.objectSerializer = objectSerializer;

            // Loading must come first, because the session reset below walks the dictionary this
            // call builds.
            this.LoadOrCreatePersistedData(timestampCountCap);
            this.UpdateInfoForSessionStart();

            // Later session starts reset the session counters without touching lifetime data.
            sessionManager.SessionStart += this.OnSessionStart;
        }

        /// <summary>
        /// Records one show at the current time and saves at once, so the saved state includes
        /// every show up to this call; a location seen for the first time gets its entry created
        /// here.
        /// </summary>
        public void UpdateAdShowInfo(AdType adType, AdLocation location)
        {
            this.infoStateByType[adType].UpdateAdShowInfo(location, this.timeService.UtcNow());
            this.SavePersistentData();
        }

        /// <summary>
        /// Returns the elapsed time since the most recent show in this session. With a type given,
        /// only that type counts; otherwise the smallest value across all types wins, e.g. 30 s for
        /// one type and 10 s for another gives 10 s. Returns null when no show happened in the
        /// session.
        /// </summary>
        public TimeSpan? GetTimeSinceLastAdInSession(AdType? adType = null)
        {
            if (adType != null)
            {
                return this.GetTimeSinceLastAdForAdType(adType.Value);
            }

            TimeSpan? maxTimeSpan = null;
            foreach (AdType val in Enum.GetValues(typeof(AdType)))
            {
                var time = this.GetTimeSinceLastAdForAdType(val);
                // Despite its name, maxTimeSpan keeps the smallest elapsed time: a value not below
                // the current one is skipped.
                if (time == null || maxTimeSpan != null && time.Value >= maxTimeSpan.Value)
                {
                    continue;
                }

                maxTimeSpan = time;
            }

            return maxTimeSpan;
        }

        public TimeSpan GetTimeSinceSessionStarted()
            => this.timeService.UtcNow() - this.sessionStartTime;

        public int GetAdsCountInSession(AdType adType, AdLocation? location = null)
            => this.GetAdsInfo(info => info.adsInSession, adType, location);

        public int GetAdsCountInLifetime(AdType adType, AdLocation? location = null)
            => this.GetAdsInfo(info => info.adsInLifetime, adType, location);

        /// <summary>
        /// Returns the saved timestamps at this location whose age is strictly below the window:
        /// with a 60 s window, a show exactly 60 s ago is left out. Only timestamps still held in
        /// the capped buffer can be returned, and an unknown location gives an empty list.
        /// </summary>
        public IList<DateTime> GetAdsTimestampsInInterval(AdType adType, AdLocation location, TimeSpan timeWindow)
        {
            var utcNow = this.timeService.UtcNow();
            var timestamps = new List<DateTime>();
            if (this.infoStateByType[adType].InfoStateByLocation.TryGetValue(location, out var lastSeenAds))
            {
                foreach (var timestamp in lastSeenAds.LastSeenAdsLifetime)
                {
                    if (utcNow - timestamp < timeWindow)
                    {
                        timestamps.Add(timestamp);
                    }
                }
            }

            return timestamps;
        }

        /// <summary>
        /// Without saved data every type starts empty; otherwise each type picks its own records
        /// out of the same list by name, so records whose type name matches no current AdType value
        /// are dropped.
        /// </summary>
        private void LoadOrCreatePersistedData(int timestampCountCap)
        {
            var persistedData = this.objectSerializer.LoadAndDeserialize<List<MediatorInfoStateSerialized>>(MEDIATOR_INFO_STATE_DB_KEY);

            var enumValues = Enum.GetValues(typeof(AdType));
            var enumCount = enumValues.Length;

            this.infoStateByType = new Dictionary<AdType, MediatorInfoStateByType>(enumCount);
            foreach (AdType adType in enumValues)
            {
                if (persistedData == null)
                {
                    this.infoStateByType[adType] = new MediatorInfoStateByType(timestampCountCap);
                }
                else
                {
                    this.infoStateByType[adType] = new MediatorInfoStateByType(adType, timestampCountCap, persistedData);
                }
            }
        }

        /// <summary>
        /// Flattens the state into one record per type and location, keyed by the enum name and the
        /// location Name, which the load path turns back into AdType and AdLocation. Session counts
        /// and last-seen times are not part of a record.
        /// </summary>
        private void SavePersistentData()
        {
            var serializedInfo = new List<MediatorInfoStateSerialized>();

            foreach (var typeProfile in this.infoStateByType)
            {
                foreach (var locationProfile in typeProfile.Value.InfoStateByLocation)
                {
                    serializedInfo.Add(new MediatorInfoStateSerialized
                    {
                        AdType = typeProfile.Key.ToString(),
                        AdLocation = locationProfile.Key.Name,
                        AdsInLifetime = locationProfile.Value.adsInLifetime,
                        Timestamps = locationProfile.Value.LastSeenAdsLifetime.ToList()
                    });
                }
            }

            this.objectSerializer.SerializeAndSave(MEDIATOR_INFO_STATE_DB_KEY, serializedInfo);
        }

        /// <summary>
        /// Shared by the two count queries, with getMethod picking which counter to read. With a
        /// location, a missing entry yields 0; without one, the counter is summed over every
        /// location of the type, e.g. counts 2 and 3 give 5.
        /// </summary>
        private int GetAdsInfo(Func<MediatorInfoStateByType.MediatorInfoStateByLocation, int> getMethod, AdType adType, AdLocation? location = null)
        {
            var infoByLocations = this.infoStateByType[adType].InfoStateByLocation;
            if (location != null)
            {
                return !infoByLocations.TryGetValue(location.Value, out _) ? 0 : getMethod(infoByLocations[location.Value]);
            }

            var ret = 0;
            foreach (var adsPerLocation in infoByLocations.Values)
            {
                ret += getMethod(adsPerLocation);
            }

            return ret;
        }

        /// <summary>
        /// Takes the smallest elapsed time over the type's locations that showed an ad this
        /// session, which is the time since the newest show; null when none has.
        /// </summary>
        private TimeSpan? GetTimeSinceLastAdForAdType(AdType adType)
        {
            TimeSpan? maxTime = null;
            foreach (var lastAdInSession in this.infoStateByType[adType].InfoStateByLocation.Values)
            {
                if (lastAdInSession.lastSeenAdSession == null)
                {
                    continue;
                }

                var lastSeenAd = lastAdInSession.lastSeenAdSession.Value;
                var now = this.timeService.UtcNow();
                var timePassed = now - lastSeenAd;
                if (maxTime == null || timePassed < maxTime.Value)
                {
                    maxTime = timePassed;
                }
            }

            return maxTime;
        }

        /// <summary>
        /// Clears only session fields; lifetime counts and timestamp buffers remain.
        /// </summary>
        private void UpdateInfoForSessionStart()
        {
            this.sessionStartTime = this.timeService.UtcNow();
            foreach (var typeData in this.infoStateByType.Values)
            {
                foreach (var locationData in typeData.InfoStateByLocation.Values)
                {
                    locationData.adsInSession = 0;
                    locationData.lastSeenAdSession = null;
                }
            }
        }

        private void OnSessionStart(object sender, EventArgs args)
            => this.UpdateInfoForSessionStart();

        /// <summary>
        /// Per-type state: a location map built empty or from the saved records whose AdType equals
        /// this type's name.
        /// </summary>
        private class MediatorInfoStateByType
        {
            /// <summary>
            /// Kept so that locations added after load get buffers of the same capacity.
            /// </summary>
            private readonly int capCount;

            public MediatorInfoStateByType(
                AdType adType,
                int capCount,
                IEnumerable<MediatorInfoStateSerialized> serializedInfo)
                : this(capCount)
            {
                var type = adType.ToString();
                foreach (var infoPerLocation in serializedInfo)
                {
                    if (infoPerLocation.AdType != type)
                    {
                        continue;
                    }

                    // Dictionary.Add throws if the saved list holds two records with the same type
                    // and location name.
                    this.InfoStateByLocation.Add(
                        new AdLocation(infoPerLocation.AdLocation),
                        new MediatorInfoStateByLocation(capCount, infoPerLocation.AdsInLifetime, infoPerLocation.Timestamps));
                }
            }

            public MediatorInfoStateByType(int capCount)
            {
                this.capCount = capCount;
                this.InfoStateByLocation = new Dictionary<AdLocation, MediatorInfoStateByLocation>();
            }

            public Dictionary<AdLocation, MediatorInfoStateByLocation> InfoStateByLocation { get; private set; }

            public void UpdateAdShowInfo(AdLocation location, DateTime now)
            {
                // Ensure is given a factory for an empty entry with this type's cap, used when the
                // location has no entry yet.
                var entry = this.InfoStateByLocation.Ensure(location, () => new MediatorInfoStateByLocation(this.capCount));
                entry.UpdateAdShowInfo(now);
            }

            /// <summary>
            /// Counters for one type and location. adsInSession and lastSeenAdSession are reset at
            /// each session start by the outer class; adsInLifetime and LastSeenAdsLifetime are
            /// saved.
            /// </summary>
            public class MediatorInfoStateByLocation
            {
                public int adsInSession;

                public int adsInLifetime;

                public DateTime? lastSeenAdSession;

                public MediatorInfoStateByLocation(
                    int capCount,
                    int adsInLifetime,
                    IEnumerable<DateTime> timestamps)
                    : this(capCount)
                {
                    this.adsInLifetime = adsInLifetime;
                    // Saved timestamps go through the buffer's Add, the same path as new shows, in
                    // the order they were saved.
                    foreach (var timestamp in timestamps)
                    {
                        this.LastSeenAdsLifetime.Add(timestamp);
                    }
                }

                public MediatorInfoStateByLocation(int capCount)
                {
                    this.LastSeenAdsLifetime = new CircularBuffer<DateTime>(capCount);
                }

                public CircularBuffer<DateTime> LastSeenAdsLifetime { get; set; }

                /// <summary>
                /// Bumps both counts and records the time both as the session's last show and as a
                /// new buffer entry.
                /// </summary>
                public void UpdateAdShowInfo(DateTime now)
                {
                    this.adsInSession++;
                    this.adsInLifetime++;
                    this.lastSeenAdSession = now;
                    this.LastSeenAdsLifetime.Add(now);
                }
            }
        }

        /// <summary>
        /// Saved form of one type and location pair, with both names stored as strings.
        /// </summary>
        [Serializable]
        private class MediatorInfoStateSerialized
        {
            public string AdType;

            public string AdLocation;

            public int AdsInLifetime;

            public List<DateTime> Timestamps;
        }
    }
}
