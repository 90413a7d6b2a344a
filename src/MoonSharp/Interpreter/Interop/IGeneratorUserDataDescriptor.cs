using System;
using MoonSharp.Interpreter.Interop;

namespace MoonSharp.Interpreter.Interop
{
    /// <summary>
    /// Interface to be used for generating implicit descriptors. SUD is doing the same thing through reflection.
    /// </summary>
    public interface IGeneratorUserDataDescriptor : IUserDataDescriptor
    {
        /// <summary>
        /// Generates an UserData descriptor for the specified type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        IUserDataDescriptor Generate(Type type);
    }
}
