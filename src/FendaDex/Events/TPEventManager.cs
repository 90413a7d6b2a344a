using System;
using System.Collections.Generic;

namespace FendaDex.Events
{
    /// <summary>
    /// In-process event bus: DispatchEvent hands an event object to every listener added for its
    /// type (or a base type of it), in the order they were added.
    /// </summary>
    public static class TPEventManager
    {
        private static readonly List<KeyValuePair<Type, Delegate>> _listeners = new List<KeyValuePair<Type, Delegate>>();

        public static void AddListener<T>(Action<T> listener)
        {
            _listeners.Add(new KeyValuePair<Type, Delegate>(typeof(T), listener));
        }

        public static void RemoveListener<T>(Action<T> listener)
        {
            _listeners.RemoveAll(entry => entry.Key == typeof(T) && entry.Value.Equals(listener));
        }

        public static void DispatchEvent(object evt)
        {
            if (evt == null)
            {
                return;
            }

            foreach (KeyValuePair<Type, Delegate> entry in _listeners.ToArray())
            {
                if (entry.Key.IsInstanceOfType(evt))
                {
                    entry.Value.DynamicInvoke(evt);
                }
            }
        }
    }
}
