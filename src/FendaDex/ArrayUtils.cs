using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace FendaDex
{
    public static class ArrayUtils
    {
        /// <summary>
        /// "[a, b, c]" (numbers in the invariant culture), or "null" for a null list.
        /// </summary>
        public static string ArrayToString<T>(List<T> list)
        {
            if (list == null)
            {
                return "null";
            }

            return "[" + string.Join(", ", list.Select(item => string.Format(CultureInfo.InvariantCulture, "{0}", item))) + "]";
        }
    }
}
