namespace MoonSharp.Interpreter.Interop.BasicDescriptors
{
    /// <summary>
    /// Interface for accessing descriptors which can be optimized (i.e. replaced with a better performance one)
    /// </summary>
	public interface IOptimizableDescriptor
	{
        /// <summary>
        /// Called to optimize data structures.
        /// This is not called by MoonSharp itself, it's just exposed for end-code use, as a way to convey "data built/loaded"  events.
        /// </summary>
        void Optimize();
    }
}
