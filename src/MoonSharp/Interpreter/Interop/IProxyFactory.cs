using System;

namespace MoonSharp.Interpreter.Interop
{
    /// <summary>
    /// Interface to describe a proxy object factory (classes that create proxy objects around
    /// target objects)
    /// </summary>
    public interface IProxyFactory
    {
        /// <summary>
        /// Creates a proxy from the target object.
        /// </summary>
        /// <param name="o">The object.</param>
        /// <returns>A proxy of the target object</returns>
        object CreateProxyObject(object o);


		/// <summary>
		/// Gets the type of the proxied objects.
		/// </summary>
		/// <value>
		/// The type of the target.
		/// </value>
		Type TargetType { get; }

		/// <summary>
		/// Gets the type of the proxy objects.
		/// </summary>
		/// <value>
		/// The type of the proxy.
		/// </value>
		Type ProxyType { get; }

	}

    /// <summary>
    /// Interface to describe a proxy object factory (classes that create proxy objects around
    /// target objects)
    /// </summary>
    /// <typeparam name="TProxy">Type of the proxy object</typeparam>
    /// <typeparam name="TTarget">Type of the target object</typeparam>
    public interface IProxyFactory<TProxy, TTarget> : IProxyFactory
        where TProxy : class
        where TTarget : class
    {
        /// <summary>
        /// Creates a proxy from the target object.
        /// </summary>
        /// <param name="target">The target object.</param>
        /// <returns>A proxy of the target object</returns>
        TProxy CreateProxyObject(TTarget target);
    }
}
