// Stand-in for Unity's engine (UnityEngine.Events): UnityAction delegates and UnityEvents whose Invoke calls the listeners.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>The listener list shared by the UnityEvent kinds; Invoke calls a snapshot, in the order added.</summary>
    public abstract class UnityEventBase
    {
        internal readonly List<object> listeners = new List<object>();

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        internal void Add(object listener)
        {
            if (listener != null)
            {
                listeners.Add(listener);
            }
        }

        /// <summary>
        /// Only the copy added last is removed when a listener was added more than once; Unity's
        /// RemoveListener removes every copy of it.
        /// </summary>
        internal void Remove(object listener)
        {
            var index = listeners.LastIndexOf(listener);
            if (index >= 0)
            {
                listeners.RemoveAt(index);
            }
        }

        internal IEnumerable<T> Snapshot<T>()
        {
            foreach (var listener in listeners.ToArray())
            {
                if (listener is T typed)
                {
                    yield return typed;
                }
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            Remove(call);
        }

        public void Invoke()
        {
            foreach (var call in Snapshot<UnityAction>())
            {
                call();
            }
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (var call in Snapshot<UnityAction<T0>>())
            {
                call(arg0);
            }
        }
    }
}
