namespace MoonSharp.Interpreter.Execution.VM
{
	[System.Flags]
	internal enum CallStackItemFlags
	{
		None = 0,
		EntryPoint = 1,
		/// <summary>
		/// 3 and 5 both contain bit 1, so an EntryPoint test also matches these.
		/// </summary>
		ResumeEntryPoint = 3,
		CallEntryPoint = 5,
		TailCall = 0x10,
		MethodCall = 0x20
	}

	/// <summary>
	/// Types of opcodes metadata
	/// </summary>
	public enum OpCodeMetadataType
	{
		/// <summary>
		/// A prologue to a chunk of code
		/// </summary>
		ChunkEntrypoint = 0,

		/// <summary>
		/// A prologue to a function
		/// </summary>
		FunctionEntrypoint = 1,
	}
}
