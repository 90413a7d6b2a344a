using System;
using FendaDex;

namespace FendaDex.App
{
    class RatingFactory
    {
        const string APP_STORE_URL = "itms-apps://itunes.apple.com/app/id{0}";
        const string PLAY_STORE_URL = "https://play.google.com/store/apps/details?id={0}";
        public RatingFactory()
        {
        }

        /// <summary>
        /// Creates a new instance of Rating based on the app store.
        /// </summary>
        /// <returns>a new Rating.</returns>
        public static Rating Create(IAppAnalytics appAnalytics)
        {
            // Every platform other than Android uses the App Store URL form.
            string url = (UnityEngine.Application.platform != UnityEngine.RuntimePlatform.Android)
                                 ? APP_STORE_URL
                                 : PLAY_STORE_URL;

            string storeID = string.Empty;

            // On iOS the store id is the numeric app id from the TalriDorTracker in the scene, which
            // must exist or this throws; other platforms use the bundle identifier.
            if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
            {
                TalriDorTracker appTracker = UnityEngine.Object.FindObjectOfType<TalriDorTracker>();
                storeID = appTracker.IOSAppID;
            }
            else
            {
                storeID = UnityEngine.Application.identifier;
            }

            // For example, bundle id com.example.game on Android gives the Play Store details URL
            // with id=com.example.game.
            string storeUrl = string.Format(url, storeID);

            return new Rating(storeUrl, appAnalytics);
        }
    }
}
