// Stand-in for Facebook Audience Network (AudienceNetwork): NativeAd, loading on the next frame with placeholder texts and blank images.
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace AudienceNetwork
{
    public class NativeAd
    {
        /// <summary>Test switch: native ad loads fail with a no-fill error.</summary>
        public static bool SimulateLoadFailure;

        public Action NativeAdDidLoad;
        public Action<string> NativeAdDidFailWithError;
        public Action NativeAdWillLogImpression;
        public Action NativeAdDidClick;

        public NativeAd(string placementId)
        {
        }

        /// <summary>
        /// The texts are fixed in this stub, while the SDK gives the texts of the ad it loaded.
        /// </summary>
        public string Title { get { return "Ad"; } }
        public string CallToAction { get { return "Open"; } }
        public string SocialContext { get { return string.Empty; } }
        public string AdChoicesLinkURL { get { return string.Empty; } }
        public string IconImageURL { get { return string.Empty; } }
        public string CoverImageURL { get { return string.Empty; } }
        public string AdChoicesImageURL { get { return string.Empty; } }

        public Sprite IconImage { get; private set; }
        public Sprite CoverImage { get; private set; }
        public Sprite AdChoicesImage { get; private set; }

        public void LoadAd()
        {
            bool fail = SimulateLoadFailure;
            Engine.Post(() =>
            {
                if (fail)
                {
                    NativeAdDidFailWithError?.Invoke("No fill");
                }
                else
                {
                    NativeAdDidLoad?.Invoke();
                }
            });
        }

        public void RegisterGameObjectForImpression(GameObject gameObject, Button[] clickableButtons)
        {
        }

        public void ExternalLogImpression()
        {
            NativeAdWillLogImpression?.Invoke();
        }

        /// <summary>
        /// The url is ignored here, and a blank sprite appears a frame later; the SDK downloads the
        /// image from the url.
        /// </summary>
        public IEnumerator LoadIconImage(string url)
        {
            yield return null;
            IconImage = BlankSprite("Icon");
        }

        public IEnumerator LoadCoverImage(string url)
        {
            yield return null;
            CoverImage = BlankSprite("Cover");
        }

        public IEnumerator LoadAdChoicesImage(string url)
        {
            yield return null;
            AdChoicesImage = BlankSprite("AdChoices");
        }

        static Sprite BlankSprite(string name)
        {
            return new Sprite { name = name };
        }
    }
}
