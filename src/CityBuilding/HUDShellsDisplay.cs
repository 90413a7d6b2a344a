/*
 * Writes HUDShellsManager's current shell count into a text field. It does this once in Awake and
 * again on every OnUpdateShells event until the component is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using Valroren;
using Match3;

namespace CityBuilding
{
    public class HUDShellsDisplay : MonoBehaviour
    {
        public Text shellsCountText;

        public void SetShellDisplay()
        {
            shellsCountText.text = HUDShellsManager.instance.CurrentShells.ToString();
        }

        private void Awake()
        {
            HUDShellsManager.instance.OnUpdateShells += SetShellDisplay;
            SetShellDisplay();
        }

        private void OnDestroy()
        {
            HUDShellsManager.instance.OnUpdateShells -= SetShellDisplay;
        }
    }
}
