using System;

namespace MoonSharp.Interpreter.Interop.BasicDescriptors
{
	/// <summary>
	/// Access permissions on member
	/// </summary>
	[Flags]
	public enum MemberDescriptorAccess
	{
		/// <summary>
		/// The member can be read
		/// </summary>
		CanRead = 0x0001,

		/// <summary>
		/// The member can be written
		/// </summary>
		CanWrite = 0x0002,

		/// <summary>
		/// The member can be executed
		/// </summary>
		CanExecute = 0x0004,
	}
}
