namespace MoonSharp.Interpreter.Interop.BasicDescriptors
{
    /// <summary>
    /// Interface for accessing descriptors which need initialization when wiring into a script
    /// </summary>
	public interface IWireableDescriptor
	{
		/// <summary>
		/// Called when the descriptor is being hardwired into a table.
		/// WARNING : No thread safety or lock is guaranteed in this call.
		/// </summary>
		/// <param name="t">The table in which the descriptor is (or is going to be)wired into.</param>
        void PrepareForWiring(Table t);
    }
}
