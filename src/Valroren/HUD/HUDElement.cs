using UnityEngine;

namespace Valroren.HUD
{
    /// <summary>
    /// Root component of an instantiated HUD element.
    /// </summary>
    public class HUDElement : MonoBehaviour
    {
        public HUDElementConfig Config { get; internal set; }
    }
}
