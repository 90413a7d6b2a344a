using System.Collections.Generic;
using FendaDex;
using UnityEngine;
using Valroren.HUD;

namespace Valroren.ScreenFlow
{
    /// <summary>
    /// One screen ScreenManager can show: its id, its prefab, the canvas it opens in and how the
    /// HUD groups look while it is up. The game's own configs ship under Resources
    /// "Screens/&lt;id&gt;"; others (event DLCs) are added with ScreenManager.AddConfig.
    /// </summary>
    [CreateAssetMenu(menuName = "ScreenFlow/ScreenConfig", fileName = "ScreenConfig")]
    public class ScreenConfig : ScriptableObject
    {
        public string screenId;
        public TPScreenBase prefab;
        public CanvasLayer canvasLayer = CanvasLayer.POPUP;
        public List<HUDGroupState> hudStates = new List<HUDGroupState>();
    }
}
