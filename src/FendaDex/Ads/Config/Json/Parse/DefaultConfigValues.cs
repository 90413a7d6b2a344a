/*
 * Turns one ad type's JSON config node into that type's timing defaults. It reads cutOffTimer,
 * timeToFirstAd, loadCutOffTimer and tryNext when present and falls back to the static per-type
 * tables otherwise. The result also carries an AdNetworkMediationConfig built from fixed weight,
 * backfill and abort values plus the resolved tryNext seconds. For Interstitial with none of the
 * keys set, the values are cutoff 60, time to first ad 30 seconds, time to first load 10, load
 * cutoff 40 and tryNext 6. Rewarded gets tryNext 20 and zero for the rest.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using FendaDex;

namespace FendaDex.Ads.Config.Json.Parse
{
    internal struct DefaultConfigValues
    {
        private const int DEFAULT_WEIGHT = 0;
        private const int DEFAULT_BACKFILL = 1000;
        /// <summary>
        /// InitialLoadPriority is always set to this value; no JSON key overrides it.
        /// </summary>
        private const int DEFAULT_INITIAL_LOAD_PRIORITY = int.MaxValue;
        private const int DEFAULT_ABORT_TIME_IN_SECONDS = 240;
        /// <summary>
        /// Every table must hold a key for each AdType the constructor is called with, or the
        /// indexer throws KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<AdType, double> DEFAULT_LOAD_CUTOFF_TIMER = new Dictionary<AdType, double>()
        {
            {AdType.Interstitial, 40},
            {AdType.Rewarded, 0},
            {AdType.Banner, 0},
            {AdType.Native, 0},
        };

        private static readonly Dictionary<AdType, double> DEFAULT_TIME_TO_FIRST_LOAD = new Dictionary<AdType, double>()
        {
            {AdType.Interstitial, 10},
            {AdType.Rewarded, 0},
            {AdType.Banner, 0},
            {AdType.Native, 0},
        };

        private static readonly Dictionary<AdType, double> DEFAULT_TRY_NEXT_IN_SECONDS = new Dictionary<AdType, double>()
        {
            {AdType.Interstitial, 6},
            {AdType.Rewarded, 20},
            {AdType.Banner, 6},
            {AdType.Native, 6},
        };

        private static readonly Dictionary<AdType, double> DEFAULT_CUTOFF_IN_SECONDS = new Dictionary<AdType, double>()
        {
            {AdType.Interstitial, 60},
            {AdType.Rewarded, 0},
            {AdType.Banner, 0},
            {AdType.Native, 0},
        };

        private static readonly Dictionary<AdType, double> DEFAULT_TIME_TO_FIRST_AD = new Dictionary<AdType, double>()
        {
            {AdType.Interstitial, 30},
            {AdType.Rewarded, 0},
            {AdType.Banner, 0},
            {AdType.Native, 0},
        };

        private const string CUTOFF_TIMER = "cutOffTimer";
        private const string LOAD_CUTOFF_TIMER = "loadCutOffTimer";
        private const string TIME_TO_FIRST_AD = "timeToFirstAd";
        private const string TRY_NEXT = "tryNext";

        /// <summary>
        /// Chaining to this() zero-initialises the struct so its auto-properties can be assigned
        /// inside the constructor. typeConfigNode must not be null, since it is indexed directly.
        /// </summary>
        public DefaultConfigValues(AdType type, JSONNode typeConfigNode) : this()
        {
            InitialLoadPriority = DEFAULT_INITIAL_LOAD_PRIORITY;
            double tryNextInSeconds = DEFAULT_TRY_NEXT_IN_SECONDS[type];
            int abortTimeInSeconds = DEFAULT_ABORT_TIME_IN_SECONDS;

            // With SimpleJSON a missing key yields a node that compares equal to null, so an
            // absent key falls back to the table value for this type.
            JSONNode cutOffTimerNode = typeConfigNode[CUTOFF_TIMER];
            CutOffInSeconds = cutOffTimerNode != null ? cutOffTimerNode.AsDouble : DEFAULT_CUTOFF_IN_SECONDS[type];

            JSONNode timeToFirstAdNode = typeConfigNode[TIME_TO_FIRST_AD];
            double timeToFirstAdInSeconds = timeToFirstAdNode != null ? timeToFirstAdNode.AsDouble : DEFAULT_TIME_TO_FIRST_AD[type];
            TimeToFirstAd = TimeSpan.FromSeconds(timeToFirstAdInSeconds);
            // Unlike the other timings, TimeToFirstLoad has no JSON key and always comes from its
            // table.
            TimeToFirstLoad = DEFAULT_TIME_TO_FIRST_LOAD[type];

            JSONNode loadCutOffTimerNode = typeConfigNode[LOAD_CUTOFF_TIMER];
            LoadCutOffTimer = loadCutOffTimerNode != null ? loadCutOffTimerNode.AsDouble : DEFAULT_LOAD_CUTOFF_TIMER[type];

            JSONNode tryNextNode = typeConfigNode[TRY_NEXT];
            if (tryNextNode != null)
            {
                // tryNext is read as an integer, while the other keys are read as doubles.
                tryNextInSeconds = tryNextNode.AsInt;
            }

            NetworkConfig = new AdNetworkMediationConfig(DEFAULT_WEIGHT, DEFAULT_BACKFILL, tryNextInSeconds, abortTimeInSeconds);
        }

        public TimeSpan TimeToFirstAd { get; set; }
        public double CutOffInSeconds { get; set; }
        public int InitialLoadPriority { get; set; }

        public double TimeToFirstLoad { get; set; }

        public double LoadCutOffTimer { get; set; }

        public AdNetworkMediationConfig NetworkConfig { get; private set; }
    }
}
