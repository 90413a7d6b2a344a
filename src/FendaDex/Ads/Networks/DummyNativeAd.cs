/*
 * Imitates an Audience Network native ad for debugging. It returns fixed strings for its text and
 * image URLs and has coroutines that download an image and wrap it in a sprite. LoadAd passes 1.0
 * and a callback that invokes NativeAdDidLoad to FenviZo.RunWithDelay. NativeAdDidFailWithError is
 * never invoked here, so callers only ever see the load path. Impression registration and logging
 * only write log lines.
 */
namespace FendaDex.Ads.Networks
{
    using System;
    using AudienceNetwork;
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// A stand-in for an Audience Network native ad, used for debugging.
    /// </summary>
    class DummyNativeAd
    {
        private static TextureFormat ImageFormat { get { return TextureFormat.RGBA32; } }
        private static string DummyAdImageURL { get { return "http://studio.example/images/logo.png"; } }

        private string placementId;

        public string AdChoicesLinkURL { get { return "http://studio.example"; } }
        public string IconImageURL { get { return DummyAdImageURL; } }
        public string CoverImageURL { get { return DummyAdImageURL; } }
        public string AdChoicesImageURL { get { return DummyAdImageURL; } }

        public string Title { get { return "Dummy Title"; } }

        public Sprite AdChoicesImage { get; private set; }
        public Sprite CoverImage { get; private set; }
        public Sprite IconImage { get; private set; }

        public string CallToAction { get { return "Dummy Click Me!"; } }
        public string SocialContext { get { return "Dummy Social Context"; } }

        public Action NativeAdDidLoad;
        public Action<string> NativeAdDidFailWithError;
        public Action NativeAdWillLogImpression;
        public Action NativeAdDidClick;

        public DummyNativeAd(string placementId)
        {
            this.placementId = placementId;
        }

        public void RegisterGameObjectForImpression(GameObject gameObject, Button[] buttons = null)
        {
            FenleLix.Log("Registering object for impression.");
        }

        /// <summary>
        /// Runs as a coroutine started by the caller. The icon sprite is set only after the
        /// download finishes, so IconImage stays null until then.
        /// </summary>
        public IEnumerator LoadIconImage(string url)
        {
            // The 4x4 size is only a starting size: LoadImageIntoTexture replaces the texture's
            // size and pixels with those of the downloaded image.
            var texture = new Texture2D(4, 4, ImageFormat, false);
            WWW www = new WWW(url);
            yield return www;
            www.LoadImageIntoTexture(texture);
            if (texture)
            {
                // The sprite covers the whole texture, with its pivot at the centre (0.5, 0.5).
                IconImage = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
        }

        /// <summary>
        /// Same steps as LoadIconImage, but the result goes to CoverImage.
        /// </summary>
        public IEnumerator LoadCoverImage(string url)
        {
            var texture = new Texture2D(4, 4, ImageFormat, false);
            WWW www = new WWW(url);
            yield return www;
            www.LoadImageIntoTexture(texture);
            if (texture)
            {
                CoverImage = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
        }

        /// <summary>
        /// Same steps as LoadIconImage, but the result goes to AdChoicesImage.
        /// </summary>
        public IEnumerator LoadAdChoicesImage(string url)
        {
            var texture = new Texture2D(4, 4, ImageFormat, false);
            WWW www = new WWW(url);
            yield return www;
            www.LoadImageIntoTexture(texture);
            if (texture)
            {
                AdChoicesImage = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
        }

        /// <summary>
        /// The null check inside the delayed callback means that a load with no subscriber does
        /// nothing.
        /// </summary>
        public void LoadAd()
        {
            FenviZo.RunWithDelay(1.0f, () =>
            {
                if (NativeAdDidLoad != null)
                {
                    NativeAdDidLoad();
                }
            });
        }

        public void ExternalLogImpression()
        {
           FenleLix.Log("Logging impression externally");
        }
    }
}
