using System;

namespace MoonSharp.Interpreter.Interop.BasicDescriptors
{
	/// <summary>
	/// Interface for accessing an overloadable descriptor
	/// </summary>
	public interface IOverloadableMemberDescriptor : IMemberDescriptor
	{
		/// <summary>
		/// Executes this instance.
		/// </summary>
		/// <param name="script">The script.</param>
		/// <param name="obj">The object.</param>
		/// <param name="context">The context.</param>
		/// <param name="args">The arguments.</param>
		/// <returns></returns>
		DynValue Execute(Script script, object obj, ScriptExecutionContext context, CallbackArguments args);

		/// <summary>
		/// Gets the type of the extension method.
		/// </summary>
		/// <value>
		/// The type of the extension method.
		/// </value>
		Type ExtensionMethodType { get; }

		/// <summary>
		/// Gets the parameter descriptions
		/// </summary>
		ParameterDescriptor[] Parameters { get; }

		/// <summary>
		/// Gets the type of the var args array.
		/// </summary>
		Type VarArgsArrayType { get; }


		/// <summary>
		/// Gets the type of the var args array element.
		/// </summary>
		Type VarArgsElementType { get; }

		/// <summary>
		/// Gets the sort discriminant (the overload resolver will sort overloaded members by this value)
		/// </summary>
		string SortDiscriminant { get; }
	}
}
