/*
 * Opens the shop and the purchase-result popup through ScreenManager by their ids, asserting that
 * each popup exists before it is used.
 */
using System;
using FendaDex;
using Match3;
using UnityEngine;

namespace Valroren.ScreenFlow
{
    /// <summary>
    /// Opens the shop and the purchase result popup.
    /// </summary>
    public class ShopScreenFlow : TPSingleton<ShopScreenFlow>
    {
        public const string SHOP_POPUP_ID = "shop";
        public const string SHOP_FEEDBACK_POPUP_ID = "shopFeedbackPopup";

        /// <summary>
        /// doOnHide runs when the shop hides.
        /// </summary>
        public ShopPopup ShowShopPopup(Action doOnHide = null)
        {
            var popup = ScreenManager.instance.ShowPopup<ShopPopup>(SHOP_POPUP_ID);
            FenleLix.Assert(popup != null, "ShopScreenFlow: shop popup is null!");

            if (doOnHide != null)
            {
                // Added after ScreenManager's own hide handler, so doOnHide runs once the shop has
                // left the shown screens.
                popup.OnHide += doOnHide;
            }

            return popup;
        }

        public ShopFeedbackPopup ShowShopFeedbackPopup(bool successfulTransaction, Sprite productSprite)
        {
            var popup = ScreenManager.instance.ShowPopup<ShopFeedbackPopup>(SHOP_FEEDBACK_POPUP_ID);
            FenleLix.Assert(popup != null, "ShopScreenFlow: shop feedback popup is null!");
            // The result and product art are applied to the new instance after ShowPopup has
            // already started showing it.
            popup.SetFeedbackType(successfulTransaction, productSprite);
            return popup;
        }
    }
}
