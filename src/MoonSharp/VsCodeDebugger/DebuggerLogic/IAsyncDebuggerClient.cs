using MoonSharp.Interpreter.Debugging;

namespace MoonSharp.VsCodeDebugger.DebuggerLogic
{
    /// <summary>
    /// Interface that must be implemented by all asynchronous components 
    /// </summary>
    internal interface IAsyncDebuggerClient
    {
        /// <summary>
        /// Every member returns void, so a client cannot answer through these calls.
        /// </summary>
        void SendStopEvent();
        void OnWatchesUpdated(WatchType watchType);
        void OnSourceCodeChanged(int sourceID);
        void OnException(MoonSharp.Interpreter.ScriptRuntimeException ex);
        void OnExecutionEnded();
        void Unbind();
    }
}
