namespace MoonSharp.Interpreter.Platforms
{
	/// <summary>
	/// Enumeration of standard file types
	/// </summary>
	public enum StandardFileType
	{
		/// <summary>
		/// The standard input
		/// </summary>
		StdIn,
		/// <summary>
		/// The standard output
		/// </summary>
		StdOut,
		/// <summary>
		/// The standard error
		/// </summary>
		StdErr
	}
}
