using System;
using System.Collections.Generic;
using System.Globalization;
using RSG;

namespace FendaDex
{
    /// <summary>
    /// Argument guards, invariant formatting, per-object logging through FenleLix and small
    /// collection and promise helpers. Each method works as an extension and as a plain static
    /// call (Extensions.Log(this, ...)).
    /// </summary>
    public static class Extensions
    {
        public static void ThrowIfNull(this object value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }

        public static void ThrowIfNullOrEmpty(this string value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }

            if (value.Length == 0)
            {
                throw new ArgumentException("Value cannot be empty.", name);
            }
        }

        /// <summary>
        /// string.Format with the invariant culture, so numbers and dates read the same on every
        /// device.
        /// </summary>
        public static string FormatInvariant(this string format, params object[] args)
        {
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }

        public static bool EqualsOrdinal(this string value, string other)
        {
            return string.Equals(value, other, StringComparison.Ordinal);
        }

        /// <summary>
        /// Returns the value stored under key, first storing the one create makes when there is
        /// none.
        /// </summary>
        public static TValue Ensure<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TValue> create)
        {
            TValue value;
            if (!dictionary.TryGetValue(key, out value))
            {
                value = create();
                dictionary[key] = value;
            }

            return value;
        }

        /// <summary>
        /// Rejects the promise with an exception that carries the message.
        /// </summary>
        public static void Reject(this IRejectable promise, string message)
        {
            promise.Reject(new Exception(message));
        }

        public static void Log(this object source, string format, params object[] args)
        {
            FenleLix.Log(Compose(source, format, args));
        }

        public static void LogWarning(this object source, string format, params object[] args)
        {
            FenleLix.LogWarning(Compose(source, format, args), 1);
        }

        public static void LogError(this object source, string format, params object[] args)
        {
            FenleLix.LogError(Compose(source, format, args), 1);
        }

        public static void LogColor(this object source, string message, string hexColor)
        {
            FenleLix.LogColor(Compose(source, message, null), hexColor);
        }

        /// <summary>
        /// "[ClassName] message". A message given without arguments is used as is, so braces in
        /// it (JSON, for example) need no escaping. Arguments given to a message without
        /// placeholders, or that do not fit its placeholders, are appended after a space.
        /// </summary>
        private static string Compose(object source, string format, object[] args)
        {
            string message = format ?? string.Empty;
            if (args != null && args.Length > 0)
            {
                try
                {
                    message = message.IndexOf('{') < 0 ? null : message.FormatInvariant(args);
                }
                catch (FormatException)
                {
                    message = null;
                }

                if (message == null)
                {
                    message = format + " " + string.Join(" ", args);
                }
            }

            string className = source == null ? "null" : source.GetType().Name;
            return "[" + className + "] " + message;
        }
    }
}
