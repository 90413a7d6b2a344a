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
    }
}
