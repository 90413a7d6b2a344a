/*
 * Binds a native ad's text, images and buttons onto Unity UI components placed on this object.
 * Start checks the required references. Set copies the ad's content into whichever labels and
 * images are assigned, registers the object for impression tracking and parents it under the given
 * transform.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FendaDex.Ads.Networks
{
    public class TPNativeAd : MonoBehaviour
    {
        #region PUBLIC_FIELDS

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

        #endregion

        #region MONOBEHAVIOR

        private void Start()
        {
            Title.ThrowIfNull(nameof(Title));
            CallToActionButton.ThrowIfNull(nameof(CallToActionButton));
            AdChoicesImage.ThrowIfNull(nameof(AdChoicesImage));

            // At least one creative image must be assigned; either one alone passes.
            if (IconImage == null && CoverImage == null)
                throw new System.NullReferenceException("Advertiser Creative Asset (CoverImage or IconImage)");
        }

        #endregion

        #region PUBLIC_API

        internal void Set(NativeAdObjectWrapper nativeAd, Transform parent)
        {
            SetText(Title, nativeAd.AdObject.Title);
            SetText(CallToAction, nativeAd.AdObject.CallToAction);
            SetText(SocialContext, nativeAd.AdObject.SocialContext);
            SetImage(IconImage, nativeAd.AdObject.IconImage);
            SetImage(CoverImage, nativeAd.AdObject.CoverImage);
            SetImage(AdChoicesImage, nativeAd.AdObject.AdChoicesImage);

            // The call-to-action button is passed as the only clickable element; without it no
            // registration happens.
            if (CallToActionButton != null)
            {
                nativeAd.AdObject.RegisterGameObjectForImpression(gameObject, new[] { CallToActionButton });
            }

            SetLinkButton(AdChoicesButton, nativeAd.AdObject.AdChoicesLinkURL);

            SetParent(parent);
        }

        private void SetParent(Transform parentObject)
        {
            Vector3 scale = Vector3.one;
            Vector3 position = Vector3.zero;
            var tf = transform;

            // Scale and position are reset after parenting, so the ad ends at local unit scale
            // with its world position at the origin, whatever the parent's transform.
            tf.SetParent(parentObject);
            tf.localScale = scale;
            tf.position = position;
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

            // Clearing runtime listeners first keeps repeated Set calls from stacking several
            // open-URL handlers; the lambda captures the url passed in this call.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => Application.OpenURL(url));
        }

        #endregion
    }
}
