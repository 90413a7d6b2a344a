using UnityEngine;

namespace FendaDex.Rating
{
    /// <summary>
    /// Define a interface for providing ratings.
    /// </summary>
    public interface IRatingProvider
    {
        /// <summary>
        /// Indicates if the rating provider is capable of showing native pop-up.
        /// </summary>
        /// <returns>True if it's possible to show native pop-up.</returns>
        bool ShowNativePopUp();

        /// <summary>
        /// Shows the rating pop-up.
        /// </summary>
        /// <param name="screen">The screen where the pop-up event is coming from.</param>
        void ShowRatingPopUp(string screen);

        /// <summary>
        /// Rates the app.
        /// </summary>
        void RateButton();

        /// <summary>
        /// Keeps this pop-up for another time.
        /// </summary>
        void LaterButton();

        /// <summary>
        /// Disables this pop-up.
        /// </summary>
        void NeverButton();

        /// <summary>
        /// Clears the user rating history.
        /// </summary>
        void ClearUserRatingHistory();
    }
}
