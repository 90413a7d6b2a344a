/*
 * Builds a new credit dictionary from two inputs, adding the amounts of keys present in both. A
 * null input is skipped, and neither input is changed.
 */
using System.Collections.Generic;
using System.Linq;

namespace FendaDex.Shop.Internal
{
    internal static class ShopUtils
    {
        public static IDictionary<string, double> ConcatCredits(IDictionary<string, double> creditA,
            IDictionary<string, double> creditB)
        {
            // The merge writes only into this fresh dictionary, so product credit tables passed in
            // stay as they were.
            Dictionary<string, double> credits = new Dictionary<string, double>();
            AddCredits(credits, creditA);
            AddCredits(credits, creditB);
            return credits;
        }

        private static void AddCredits(Dictionary<string, double> source, IDictionary<string, double> creditsToAdd)
        {
            // Sums on a shared key: A {gold:100} with B {gold:20} gives {gold:120}.
            creditsToAdd?.ToList().ForEach(x => source[x.Key] = source.TryGetValue(x.Key, out var value) ? value + x.Value : x.Value);
        }
    }
}
