using UnityEngine;
using UnityEngine.UI;

namespace Valroren.HUD
{
    /// <summary>
    /// The top bar (lives, soft currency, shells). DisableButtons leaves the counters visible but
    /// makes every button under the bar inert, as in a level.
    /// </summary>
    public class HUDTopBar : MonoBehaviour
    {
        public void DisableButtons()
        {
            foreach (var button in GetComponentsInChildren<Button>(true))
            {
                button.interactable = false;
            }
        }
    }
}
