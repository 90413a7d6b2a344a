namespace FendaDex.Ads.Config
{
    /// <summary>
    /// The "firstView" entry of an ad type's config: the location and network of the first ad.
    /// </summary>
    internal struct FirstViewConfig
    {
        public AdLocation Location { get; set; }

        public AdNetworkId AdNetworkId { get; set; }
    }
}
