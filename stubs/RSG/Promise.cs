// Stand-in replacement for the RSG Promises library: the value-less promise, settled synchronously (written from the game's calls).
using System;
using System.Collections.Generic;
using RSG.Exceptions;

namespace RSG
{
    /// <summary>
    /// Handlers added while pending run when the promise settles; handlers added afterwards run at
    /// once. An exception thrown by a handler rejects the promise that the call returned.
    /// </summary>
    public class Promise : IPromise, IPendingPromise
    {
        /// <summary>
        /// Raised for a rejection that reached Done without being handled.
        /// </summary>
        public static event EventHandler<ExceptionEventArgs> UnhandledException;

        private readonly List<KeyValuePair<Action, Action<Exception>>> handlers =
            new List<KeyValuePair<Action, Action<Exception>>>();

        private Exception rejectionException;

        public PromiseState CurState { get; private set; }

        public static IPromise Resolved()
        {
            var promise = new Promise();
            promise.Resolve();
            return promise;
        }

        public static IPromise Rejected(Exception ex)
        {
            var promise = new Promise();
            promise.Reject(ex);
            return promise;
        }

        internal static void PropagateUnhandledException(object sender, Exception ex)
        {
            var handler = UnhandledException;
            if (handler != null)
            {
                handler(sender, new ExceptionEventArgs(ex));
            }
        }

        public void Resolve()
        {
            EnsurePending("resolve");
            CurState = PromiseState.Resolved;
            foreach (var pair in TakeHandlers())
            {
                pair.Key();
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

        public IPromise Then(Action onResolved)
        {
            var result = new Promise();
            AddHandlers(
                () =>
                {
                    if (Run(onResolved, result))
                    {
                        result.Resolve();
                    }
                },
                result.Reject);
            return result;
        }

        public IPromise Then(Func<IPromise> onResolved)
        {
            var result = new Promise();
            AddHandlers(
                () =>
                {
                    IPromise next = null;
                    if (Run(() => { next = onResolved(); }, result))
                    {
                        // The returned promise settles the result; a null one counts as resolved.
                        if (next == null)
                        {
                            result.Resolve();
                        }
                        else
                        {
                            next.Then(() => result.Resolve()).Catch(result.Reject);
                        }
                    }
                },
                result.Reject);
            return result;
        }

        public IPromise Catch(Action<Exception> onRejected)
        {
            var result = new Promise();
            AddHandlers(
                result.Resolve,
                ex =>
                {
                    if (Run(() => onRejected(ex), result))
                    {
                        result.Resolve();
                    }
                });
            return result;
        }

        public IPromise Finally(Action onComplete)
        {
            // The result settles as this promise did, unless onComplete throws.
            var result = new Promise();
            AddHandlers(
                () =>
                {
                    if (Run(onComplete, result))
                    {
                        result.Resolve();
                    }
                },
                ex =>
                {
                    if (Run(onComplete, result))
                    {
                        result.Reject(ex);
                    }
                });
            return result;
        }

        public void Done()
        {
            AddHandlers(() => { }, ex => PropagateUnhandledException(this, ex));
        }

        private void AddHandlers(Action onResolved, Action<Exception> onRejected)
        {
            switch (CurState)
            {
                case PromiseState.Resolved:
                    onResolved();
                    break;
                case PromiseState.Rejected:
                    onRejected(rejectionException);
                    break;
                default:
                    handlers.Add(new KeyValuePair<Action, Action<Exception>>(onResolved, onRejected));
                    break;
            }
        }

        private List<KeyValuePair<Action, Action<Exception>>> TakeHandlers()
        {
            var taken = new List<KeyValuePair<Action, Action<Exception>>>(handlers);
            handlers.Clear();
            return taken;
        }

        private void EnsurePending(string operation)
        {
            if (CurState != PromiseState.Pending)
            {
                // RSG throws PromiseStateException here, which is a subclass of PromiseException.
                // This stub throws the base PromiseException with its own message, so a catch
                // written for PromiseStateException does not receive it.
                throw new PromiseException("Attempt to " + operation + " a promise that is already " + CurState + ".");
            }
        }

        /// <summary>
        /// Runs a handler; if it throws, rejects the given promise and returns false.
        /// </summary>
        internal static bool Run(Action action, IRejectable onError)
        {
            try
            {
                action();
                return true;
            }
            catch (Exception ex)
            {
                onError.Reject(ex);
                return false;
            }
        }
    }
}
