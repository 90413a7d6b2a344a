using FendaDex;
using UnityEngine.UI;

namespace Match3
{
    /// <summary>
    /// The rating prompt the map schedules after a rating stage is won: each button hands the
    /// player's choice to TalriDor.Rating (rate opens the store, never stops the prompt for good,
    /// later leaves it on), then the popup hides.
    /// </summary>
    public class RatingPopup : PopupBase
    {
        public Button rateButton;
        public Button laterButton;
        public Button neverButton;

        protected override void Awake()
        {
            base.Awake();
            rateButton.onClick.AddListener(() => Choose(TalriDor.Rating.RateButton));
            laterButton.onClick.AddListener(() => Choose(TalriDor.Rating.LaterButton));
            neverButton.onClick.AddListener(() => Choose(TalriDor.Rating.NeverButton));
        }

        private void Choose(System.Action choice)
        {
            choice();
            HidePopUp();
        }
    }
}
