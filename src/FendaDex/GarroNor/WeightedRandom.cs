using System.Collections.Generic;
using UnityEngine;

namespace FendaDex.GarroNor
{
    /// <summary>
    /// Picks a random item, with a chance proportional to its weight
    /// </summary>
    public class WeightedRandom<T>
    {
        private readonly IDictionary<T, int> items;
        private readonly int sumOfWeight;
        
        /// <param name='items'>
        /// The weight of each item
        /// </param>
        public WeightedRandom(IDictionary<T, int> items)
        {
            this.items = items;

            // The sum must be positive for a draw to land on any item. With weights 3 and 1 the
            // sum is 4, so the first item is picked three times in four.
            sumOfWeight = 0;
            foreach (int weight in items.Values)
            {
                sumOfWeight += weight;
            }
        }

        /// <summary>
        /// Get random item from list based on weight
        /// </summary>
        /// <param name='seed'>
        /// custom seed for Random class. Set to -1 for random seed value (based on current time)
        /// </param>
        public T GetItem(int seed = -1)
        {
            // Passing a seed reseeds Unity's global random state, which also affects every other
            // caller of UnityEngine.Random.
            if (seed != -1)
            {
                UnityEngine.Random.InitState(seed);
            }
            
            // The integer Range excludes the maximum, so the roll falls in 0 to sumOfWeight minus
            // 1. With weights {A:3, B:1}, rolls 0 to 2 give A and a roll of 3 gives B.
            int randomGop = UnityEngine.Random.Range(0, sumOfWeight);

            foreach (T item in items.Keys)
            {
                if (randomGop < items[item])
                {
                    return item;
                }
                randomGop -= items[item];
            }
            // Reached only when no item claims the roll, for instance when the sum is zero or
            // below.
            return default(T);
        }
    }
}
