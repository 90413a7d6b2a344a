using System;
using Valroren.ScreenFlow;

namespace Valroren.HUD
{
    /// <summary>
    /// Whether a HUD group is shown and on which canvas its elements sit.
    /// </summary>
    [Serializable]
    public class HUDGroupState
    {
        public string group;
        public CanvasLayer layer = CanvasLayer.DEFAULT;
        public bool shown = true;
    }
}
