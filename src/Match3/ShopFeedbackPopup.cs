/*
 * Shows the outcome of a shop purchase by setting the product image and switching the title and
 * text localization terms between the success and failure keys. A failed purchase also tints the
 * image with unsuccessGrayColor.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using I2.Loc;

namespace Match3
{
	public class ShopFeedbackPopup : FendaDex.PopupBase
	{
		private const string UNSUCCESS_TITLE_LOCALE_KEY = "purchase_failure_title";
		private const string UNSUCCESS_TEXT_LOCALE_KEY = "purchase_failure_text";
		private const string SUCCESS_TITLE_LOCALE_KEY = "purchase_success_title";
		private const string SUCCESS_TEXT_LOCALE_KEY = "purchase_success_text";

		[Header("ShopTransaction")]
		public Color unsuccessGrayColor;
		
		public Image productImage;
		public Localize titleLocalize;
		public Localize textLocalize;
		
		public void SetFeedbackType(bool successfulTransaction, Sprite productSprite)
		{
			// A null sprite keeps whatever image is already assigned.
			if (productSprite != null)
			{
				productImage.sprite = productSprite;
			}
			if (successfulTransaction)
			{
				titleLocalize.SetTerm(SUCCESS_TITLE_LOCALE_KEY);
				textLocalize.SetTerm(SUCCESS_TEXT_LOCALE_KEY);
			}
			else
			{
				// Only the failure branch sets the image color.
				productImage.color = unsuccessGrayColor;
				titleLocalize.SetTerm(UNSUCCESS_TITLE_LOCALE_KEY);
				textLocalize.SetTerm(UNSUCCESS_TEXT_LOCALE_KEY);
			}
		}
	}
}
