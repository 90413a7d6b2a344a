using System.Linq;
using FendaDex;
using UnityEngine;
using UnityEngine.UI;
using Valroren.ScreenFlow;

namespace Match3
{
    /// <summary>
    /// The shop: one button per visible product of TalriDor.Shop, named after the product and
    /// labelled with its price, under itemsParent. A button buys the product (real money for an
    /// IAP product, else its first credit price) and opens the purchase result popup.
    /// </summary>
    public class ShopPopup : PopupBase
    {
        public Transform itemsParent;

        protected override void Awake()
        {
            base.Awake();
            foreach (var product in TalriDor.Shop.Products.Where(p => !p.Hidden))
            {
                CreateItem(product);
            }
        }

        public void BuyProduct(string productName)
        {
            TPProduct product = TalriDor.Shop.GetProduct(productName);
            if (product == null)
            {
                FenleLix.LogError("ShopPopup: unknown product " + productName);
                return;
            }

            if (product.IsIAP)
            {
                TalriDor.Shop.BuyWithIAP(product, (succeeded, failureReason) => OnPurchaseFinished(succeeded));
            }
            else
            {
                OnPurchaseFinished(TalriDor.Shop.BuyWithCredits(product, product.CreditPaymentMethods.First()));
            }
        }

        private void OnPurchaseFinished(bool succeeded)
        {
            if (succeeded)
            {
                PlayerStatus.NotifySCChanges();
            }

            ShopScreenFlow.instance.ShowShopFeedbackPopup(succeeded, null);
        }

        private void CreateItem(TPProduct product)
        {
            var item = new GameObject(product.Name);
            item.transform.SetParent(itemsParent, false);
            var priceText = item.AddComponent<Text>();
            priceText.text = product.IsIAP ? product.IAPPrice : PriceString(product);
            string productName = product.Name;
            item.AddComponent<Button>().onClick.AddListener(() => BuyProduct(productName));
        }

        private static string PriceString(TPProduct product)
        {
            var price = product.CreditPaymentMethods.FirstOrDefault();
            return price == null ? string.Empty : string.Join(" ", price.Credits.Select(c => c.Value + " " + c.Key));
        }
    }
}
