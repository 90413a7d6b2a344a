using System;

namespace FendaDex.App
{
    /// <summary>
    /// The three button methods mirror the Rate, Later and Never choices in RatingValue.
    /// </summary>
    public interface IRatingProvider
    {
        bool ShowNativePopUp();
        void ShowRatingPopUp(String screen);
        void RateButton();
        void LaterButton();
        void NeverButton();

        void ClearUserRatingHistory();

        /// <summary>
        /// True once the user rated or chose never, so the game does not ask again.
        /// </summary>
        bool IsRatingDisable();
    }
}
