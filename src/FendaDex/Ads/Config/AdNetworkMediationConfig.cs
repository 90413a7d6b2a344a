namespace FendaDex.Ads.Config
{
    /// <summary>
    /// How one network takes part in a location's waterfall: its lottery weight, its backfill
    /// priority (lower first, negative never), and the seconds before the next network is tried
    /// and before its load is given up.
    /// </summary>
    internal class AdNetworkMediationConfig
    {
        public AdNetworkMediationConfig(int weight, int backfill, double secondsToTryNext, double secondsToAbortCache)
        {
            Weight = weight;
            Backfill = backfill;
            SecondsToTryNext = secondsToTryNext;
            SecondsToAbortCache = secondsToAbortCache;
        }

        public int Weight { get; private set; }

        public int Backfill { get; private set; }

        public double SecondsToTryNext { get; private set; }

        public double SecondsToAbortCache { get; private set; }

        public override string ToString()
        {
            return "(weight " + Weight + ", backfill " + Backfill + ", tryNext " + SecondsToTryNext
                + " s, abort " + SecondsToAbortCache + " s)";
        }
    }
}
