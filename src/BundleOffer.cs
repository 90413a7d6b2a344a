using ModularBundle;

/// <summary>
/// One entry of BundleOffersRemoteConfig.bundleOffers: a bundle that ModularBundleManager may offer
/// for duration hours when it is active and its trigger holds (see ModularBundleTriggers).
/// </summary>
[System.Serializable]
public class BundleOffer
{
    public bool active;
    public string trigger;
    public string triggerValue;
    public float duration;
    public ModularBundleConfig bundle;
}
