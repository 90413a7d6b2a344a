/*
 * Marks a tab button as selected by giving its child label a fixed color and making its Toggle
 * interactable; Awake looks up the label.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CityBuilding
{
    public class TabletButton : MonoBehaviour
    {
        public Text ButtonText;

        private void Awake()
        {
            ButtonText = GetComponentInChildren<Text>();
        }

        public void ChangeButtonSelectedColor()
        {
            ButtonText.color = new Color32(81, 106, 139, 255);
            GetComponent<Toggle>().interactable = true;
        }
    }
}
