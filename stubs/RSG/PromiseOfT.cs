// Stand-in replacement for the RSG Promises library: the promise of a value, settled synchronously (written from the game's calls).
using System;
using System.Collections.Generic;
using RSG.Exceptions;

namespace RSG
{
    /// <summary>
    /// Same rules as Promise: handlers run when the promise settles, or at once if it already has.
    /// </summary>
    public class Promise<T> : IPromise<T>, IRejectable
    {
        private readonly List<KeyValuePair<Action<T>, Action<Exception>>> handlers =
            new List<KeyValuePair<Action<T>, Action<Exception>>>();

        private T resolveValue;
        private Exception rejectionException;

        public PromiseState CurState { get; private set; }

        public static IPromise<T> Rejected(Exception ex)
        {
            var promise = new Promise<T>();
            promise.Reject(ex);
            return promise;
        }

        public void Resolve(T value)
        {
            EnsurePending("resolve");
            CurState = PromiseState.Resolved;
            resolveValue = value;
            foreach (var pair in TakeHandlers())
            {
                pair.Key(value);
            }
        }

        public void Reject(Exception ex)
        {
            EnsurePending("reject");
            CurState = PromiseState.Rejected;
            rejectionException = ex;
            foreach (var pair in TakeHandlers())
            {
                pair.Value(ex);
            }
        }

        public IPromise Then(Action<T> onResolved)
        {
            var result = new Promise();
            AddHandlers(
                value =>
                {
                    if (Promise.Run(() => onResolved(value), result))
                    {
                        result.Resolve();
                    }
                },
                result.Reject);
            return result;
        }

        public IPromise<T> Catch(Action<Exception> onRejected)
        {
            // A handled rejection resolves the result with the default value.
            var result = new Promise<T>();
            AddHandlers(
                result.Resolve,
                ex =>
                {
                    if (Promise.Run(() => onRejected(ex), result))
                    {
                        result.Resolve(default(T));
                    }
                });
            return result;
        }

        public void Done(Action<T> onResolved, Action<Exception> onRejected)
        {
            // An exception thrown by either handler is reported as unhandled.
            AddHandlers(
                value =>
                {
                    try
                    {
                        onResolved(value);
                    }
                    catch (Exception ex)
                    {
                        Promise.PropagateUnhandledException(this, ex);
                    }
                },
                ex =>
                {
                    try
                    {
                        onRejected(ex);
                    }
                    catch (Exception handlerEx)
                    {
                        Promise.PropagateUnhandledException(this, handlerEx);
                    }
                });
        }

        private void AddHandlers(Action<T> onResolved, Action<Exception> onRejected)
        {
            switch (CurState)
            {
                case PromiseState.Resolved:
                    onResolved(resolveValue);
                    break;
                case PromiseState.Rejected:
                    onRejected(rejectionException);
                    break;
                default:
                    handlers.Add(new KeyValuePair<Action<T>, Action<Exception>>(onResolved, onRejected));
                    break;
            }
        }

        private List<KeyValuePair<Action<T>, Action<Exception>>> TakeHandlers()
        {
            var taken = new List<KeyValuePair<Action<T>, Action<Exception>>>(handlers);
            handlers.Clear();
            return taken;
        }

        private void EnsurePending(string operation)
        {
            if (CurState != PromiseState.Pending)
            {
                throw new PromiseException("Attempt to " + operation + " a promise that is already " + CurState + ".");
            }
        }
    }
}
