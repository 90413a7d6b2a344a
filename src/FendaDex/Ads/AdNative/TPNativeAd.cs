/*
 * Binds one native ad's title, texts, images and links to a prefab's UI, then moves the prefab
 * under a given parent. Start checks the required references. Set copies the ad data, skipping any
 * field left unassigned, registers the object for impressions and wires the ad-choices link.
 */
using FendaDex.Ads.AdNative;
using UnityEngine;
using UnityEngine.UI;


namespace FendaDex.Ads.AdNative
{
    public class TPNativeAd : MonoBehaviour
    {
        [Header("Text Labels:")]
        public Text Title;

        public Text CallToAction;
        public Text SocialContext;

        [Header("Images:")]
        public Image IconImage;
        
        public Image CoverImage;
        public Image AdChoicesImage;

        [Header("Buttons:")]
        public Button CallToActionButton;

        public Button AdChoicesButton;

        /// <summary>
        /// Title, the call-to-action button and the ad-choices image are required, and at least one
        /// of IconImage and CoverImage must be set, otherwise an exception is thrown.
        /// </summary>
        private void Start()
        {
            Title.ThrowIfNull("Title");
            CallToActionButton.ThrowIfNull("CallToActionButton");
            AdChoicesImage.ThrowIfNull("AdChoicesImage");

            if (IconImage == null && CoverImage == null)
            {
                throw new System.NullReferenceException("Advertiser Creative Asset (CoverImage or IconImage)");
            }
        }

        internal void Set(NativeAdObjectWrapper nativeAd, Transform parent)
        {
            SetText(Title, nativeAd.AdObject.Title);
            SetText(CallToAction, nativeAd.AdObject.CallToAction);
            SetText(SocialContext, nativeAd.AdObject.SocialContext);

            SetImage(IconImage, nativeAd.AdObject.IconImage);
            SetImage(CoverImage, nativeAd.AdObject.CoverImage);
            SetImage(AdChoicesImage, nativeAd.AdObject.AdChoicesImage);

            // Impression registration needs the call-to-action button, so it is skipped when that
            // button is missing.
            if (CallToActionButton != null)
            {
                nativeAd.AdObject.RegisterGameObjectForImpression(gameObject, new Button[] { CallToActionButton });
            }

            SetLinkButton(AdChoicesButton, nativeAd.AdObject.AdChoicesLinkURL);

            SetParent(parent);
        }

        /// <summary>
        /// Keeps the world position while reparenting, then resets scale to one and places the
        /// object at the world origin, not at the parent's local origin.
        /// </summary>
        private void SetParent(Transform parentObject)
        {
            Vector3 defaultScale = Vector3.one;
            Vector3 defaultPos = Vector3.zero;
            Transform t = transform;
            t.SetParent(parentObject);
            t.localScale = defaultScale;
            t.position = defaultPos;
        }

        private static void SetText(Text label, string text)
        {
            if (label != null)
            {
                label.text = text;
            }
        }

        private static void SetImage(Image image, Sprite sprite)
        {
            if (image != null)
            {
                image.sprite = sprite;
            }
        }

        private static void SetLinkButton(Button button, string url)
        {
            if (button == null)
            {
                return;
            }

            // Clearing first means repeated Set calls leave a single link listener, which opens
            // the latest URL.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                Application.OpenURL(url);
            });
        }
    }
}
