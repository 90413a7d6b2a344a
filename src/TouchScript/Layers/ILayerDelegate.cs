/*
 * Decides whether a touch layer should receive a given touch.
 */
namespace TouchScript.Layers
{
    public interface ILayerDelegate
    {
        bool ShouldReceiveTouch(TouchLayer layer, TouchPoint touch);
    }
}
