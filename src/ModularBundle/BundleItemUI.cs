using UnityEngine;
using UnityEngine.UI;

namespace ModularBundle
{
    /// <summary>
    /// One reward slot of the bundle popup: the reward's icon and amount.
    /// </summary>
    public class BundleItemUI : MonoBehaviour
    {
        public Image icon;
        public Text amount;

        public void SetLayout(Sprite iconSprite, string amountText)
        {
            if (icon != null)
            {
                icon.sprite = iconSprite;
            }
            if (amount != null)
            {
                amount.text = amountText;
            }
        }
    }
}
