/*
 * Fills a Unity native-ad view: Set copies the ad strings into the assigned Text labels and stores
 * an optional callback, which Dispose runs once, whether it is called directly or when the object
 * is destroyed. Awake and Start check the required title, button and AdChoices references.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace FendaDex.Ads.AdNative
{


    public class NativeAdObject : MonoBehaviour
    {
        [Header("Text Labels:")]
        public Text Title;
        public Text SocialContext;
        public Text Body;
        public Text Sponsored;
        public Text CallToAction;


        [Header("Images:")]
        public Image IconImage;
        public Image MediaView;


        [Header("Buttons:")]
        public Button CallToActionButton;
        public Image AdChoicesImage;
        public Text AdChoicesText;
        public CanvasGroup AdChoicesCanvasGroup;


        /// <summary>
        /// Held until Dispose runs it, then cleared so it fires at most once.
        /// </summary>
        Action onDestroyCallback = null;
        
        string adChoicesLinkURL = null;
        string adChoicesImageURL = null;

        void Awake()
        {
            Title.ThrowIfNull("Title");
            CallToActionButton.ThrowIfNull("CallToActionButton");
            AdChoicesImage.ThrowIfNull("AdChoicesImage");

            if (IconImage == null && MediaView == null)
            {
                IconImage.ThrowIfNull("Icon and Media null");
            }
        }

        internal void Set(string title, string social, string body, string sponsored, string callToAction, string adChoices, Action onDestroyCallback = null)
        {
            SetText(Title, title);
            SetText(SocialContext, social);
            SetText(Body, body);
            SetText(Sponsored, sponsored);
            // The button's label is the first Text on the button or its children; if there is
            // none, SetText skips it.
            SetText(CallToActionButton.GetComponentInChildren<Text>(), callToAction);
            SetText(AdChoicesText, adChoices);

          
            // A null argument keeps any callback stored earlier rather than clearing it.
            if(onDestroyCallback != null)
            {
                this.onDestroyCallback = onDestroyCallback;
            }
        }


        public void Dispose()
        {
            if (onDestroyCallback != null)
            {
                onDestroyCallback();
                onDestroyCallback = null;
            }
        }

        private void Start()
        {
            Title.ThrowIfNull("Title");
            CallToActionButton.ThrowIfNull("CallToActionButton");
            AdChoicesImage.ThrowIfNull("AdChoicesImage");

            // At least one of the icon and media images must be assigned, or this throws.
            if (IconImage == null && MediaView ==null)
            {
                throw new NullReferenceException("Advertiser Creative Asset (CoverImage or IconImage)");
            }
        }

        private void OnDestroy()
        {
            // Disposing on destruction runs the callback even if no caller disposed the view.
            Dispose();
        }

        static void SetText(Text label, string text)
        {
            // Unassigned optional labels, such as SocialContext, are skipped instead of throwing.
            if (label != null)
            {
                label.text = text;
            }
        }
    }
}
