/// <summary>
/// One entry of BundleOffersRemoteConfig.bundleOffers; nothing reads an offer's contents.
/// </summary>
[System.Serializable]
public class BundleOffer
{
}
