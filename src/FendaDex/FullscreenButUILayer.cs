using TouchScript.Layers;

namespace FendaDex
{
    /// <summary>
    /// The touch layer that takes every touch on the screen except those over the UI, so dragging
    /// the map does not start on a button.
    /// </summary>
    public class FullscreenButUILayer : FullscreenLayer
    {
    }
}
