/*
 * Drives the app-rating prompt and keeps a disable flag in TPPlayerPrefs that decides whether the
 * user is asked again. ShowRatingPopUp additively loads the named scene only while that flag is
 * unset. RateButton and NeverButton log the choice and set the flag, and RateButton also opens the
 * store URL, while LaterButton only logs. ClearUserRatingHistory resets the flag so the prompt can
 * show again. The app-component lifecycle hooks do nothing, and Initialized always reports true.
 */
using FendaDex;
using FendaDex.Persistence;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace FendaDex.App
{
    class Rating : IRatingProvider, ITPAppComponent
    {
        const string DISABLE_RATING_KEY = "tp_rating_disable";
        readonly string storeUrl;
        readonly IAppAnalytics appAnalytics;

        string className;

        public Rating(string storeUrl, IAppAnalytics appAnalytics)
        {
            appAnalytics.ThrowIfNull("appAnalytics");
            this.storeUrl = storeUrl;
            this.appAnalytics = appAnalytics;
            className = GetType().Name;
        }

        /// <summary>
        /// Always returns false.
        /// </summary>
        public bool ShowNativePopUp()
        {
            return false;
        }

        public void ShowRatingPopUp(string screen)
        {
            if (!IsRatingDisable())
            {
                SceneManager.LoadScene(screen, LoadSceneMode.Additive);
            }
            else
            {
                Debug.Log(string.Format("[{0}] User already rated the app or doesn't want to review the app.", className));
            }
        }

        /// <summary>
        /// The choice is logged and persisted before the store URL is opened.
        /// </summary>
        public void RateButton()
        {
            SubmitRatingAnalytics(RatingValue.Rate);
            DisableRating();

            Application.OpenURL(storeUrl);
        }

        public void LaterButton()
        {
            SubmitRatingAnalytics(RatingValue.Later);
        }

        public void NeverButton()
        {
            SubmitRatingAnalytics(RatingValue.Never);
            DisableRating();
        }

        public void ClearUserRatingHistory()
        {
            TPPlayerPrefs.Instance.Set<bool>(DISABLE_RATING_KEY, false);
        }

        public void Initialize()
        {
        }

        public void Shutdown()
        {
        }

        public void NotifyAppPause()
        {
        }

        public void NotifyAppResume()
        {
        }

        public void NotifyGotFocus()
        {
        }

        public void NotifyLostFocus()
        {
        }

        public void ForcePersist()
        {
        }

        void SubmitRatingAnalytics(RatingValue ratingOption)
        {
            appAnalytics.LogRating(ratingOption);
        }

        /// <summary>
        /// The flag defaults to false, so a user with nothing stored is prompted.
        /// </summary>
        public bool IsRatingDisable()
        {
            return TPPlayerPrefs.Instance.Get<bool>(DISABLE_RATING_KEY, false);
        }


        void DisableRating()
        {
            TPPlayerPrefs.Instance.Set<bool>(DISABLE_RATING_KEY, true);
        }

        bool ITPAppComponent.Initialized()
        {
            return true;
        }
    }
}
