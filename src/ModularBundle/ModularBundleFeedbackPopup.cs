using FendaDex;
using I2.Loc;
using UnityEngine.UI;

namespace ModularBundle
{
    /// <summary>
    /// Result of a bundle purchase: success shows the bundle's soft currency granted, failure the
    /// failure texts.
    /// </summary>
    public class ModularBundleFeedbackPopup : PopupBase
    {
        private const string UNSUCCESS_TITLE_LOCALE_KEY = "purchase_failure_title";
        private const string UNSUCCESS_TEXT_LOCALE_KEY = "purchase_failure_text";
        private const string SUCCESS_TITLE_LOCALE_KEY = "purchase_success_title";
        private const string SUCCESS_TEXT_LOCALE_KEY = "purchase_success_text";

        public Localize titleLocalize;
        public Localize textLocalize;
        public Text amountText;

        public bool IsPurchaseSuccessful { get; private set; }

        public void SetFeedbackType(bool isPurchaseSuccessful, ModularBundleConfig bundleConfig)
        {
            IsPurchaseSuccessful = isPurchaseSuccessful;
            titleLocalize.SetTerm(isPurchaseSuccessful ? SUCCESS_TITLE_LOCALE_KEY : UNSUCCESS_TITLE_LOCALE_KEY);
            textLocalize.SetTerm(isPurchaseSuccessful ? SUCCESS_TEXT_LOCALE_KEY : UNSUCCESS_TEXT_LOCALE_KEY);
            amountText.text = isPurchaseSuccessful && bundleConfig != null ? bundleConfig.GetTotalSCAmount().ToString() : string.Empty;
        }
    }
}
