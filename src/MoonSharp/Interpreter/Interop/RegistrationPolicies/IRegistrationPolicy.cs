using System;

namespace MoonSharp.Interpreter.Interop.RegistrationPolicies
{
    /// <summary>
    /// A Registration policy is a extension point in MoonSharp which permits to customize the behaviour of
    /// UserData.RegisterType and UserData.RegisterAssembly (and corresponding versions which accept types instead of instances/assemblies)
    /// and can be used to provide new behaviours, such as mandatory mapping of all members (with explicit ignore of OOP black-listed members),
    /// or controller behaviours like interceptors/protection mechanism or auditing behaviours.
    /// </summary>
	public interface IRegistrationPolicy
	{
        /// <summary>
        /// Handles the registration of a userdata descriptor.
        /// </summary>
        /// <param name="newDescriptor">The new descriptor.</param>
        /// <param name="oldDescriptor">The old descriptor.</param>
        /// <returns>The descriptor to use for registration. This function can return a brand new
        /// descriptor, or a modified version of newDescriptor, or the old descriptor - it's up to
        /// the implementation.</returns>
        IUserDataDescriptor HandleRegistration(IUserDataDescriptor newDescriptor, IUserDataDescriptor oldDescriptor);

        /// <summary>
        /// Determines whether a type can be automatically registered.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>True if the type can be automatically registered.</returns>
        bool AllowTypeAutoRegistration(Type type);
    }
}
