/*
 * An input source with a settable coordinate remapper, an update step and touch cancellation.
 */
namespace TouchScript.InputSources
{
    public interface IInputSource
    {
        ICoordinatesRemapper CoordinatesRemapper { get; set; }
        
        void UpdateInput();
        
        void CancelTouch(TouchPoint touch, bool @return);
    }
}
