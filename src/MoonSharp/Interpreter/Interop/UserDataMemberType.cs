namespace MoonSharp.Interpreter.Interop
{
	/// <summary>
	/// Description of type of member
	/// </summary>
	public enum UserDataMemberType
	{
		/// <summary>
		/// The member is a constructor
		/// </summary>
		Constructor,
		/// <summary>
		/// The member is a method
		/// </summary>
		Method,
		/// <summary>
		/// The member is a property
		/// </summary>
		Property,
		/// <summary>
		/// The member is a field
		/// </summary>
		Field,
		/// <summary>
		/// The member is an event
		/// </summary>
		Event,
	}
}
