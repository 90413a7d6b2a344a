// Stand-in replacement for the RSG Promises library: the promise interfaces, states and event args the game calls.
using System;

namespace RSG
{
    public enum PromiseState
    {
        Pending,
        Rejected,
        Resolved
    }

    /// <summary>
    /// Anything that can be settled with a failure.
    /// </summary>
    public interface IRejectable
    {
        void Reject(Exception ex);
    }

    /// <summary>
    /// A value-less promise seen from the side that settles it.
    /// </summary>
    public interface IPendingPromise : IRejectable
    {
        void Resolve();
    }

    /// <summary>
    /// A value-less promise seen from the side that waits on it. Each call returns a new promise,
    /// so calls chain; a rejection skips Then handlers until a Catch handles it.
    /// </summary>
    public interface IPromise
    {
        IPromise Then(Action onResolved);

        IPromise Then(Func<IPromise> onResolved);

        IPromise Catch(Action<Exception> onRejected);

        IPromise Finally(Action onComplete);

        void Done();
    }

    /// <summary>
    /// A promise of a value seen from the side that waits on it.
    /// </summary>
    public interface IPromise<T>
    {
        IPromise Then(Action<T> onResolved);

        IPromise<T> Catch(Action<Exception> onRejected);

        void Done(Action<T> onResolved, Action<Exception> onRejected);
    }

    public class ExceptionEventArgs : EventArgs
    {
        public ExceptionEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
    }
}
