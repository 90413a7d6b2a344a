namespace FendaDex
{
    using UnityEngine;

    public static class TPProgressionModule
    {
        public delegate double ProgressionCalculator( int level );
        private static ProgressionCalculator factorialProgressionCalculator;
        private static ProgressionCalculator constantProgressionCalculator;
        /// <summary>
        /// Exponential Progression Importance Generator - f(x)= x^level
        /// Pow(x, level)
        /// </summary>
        /// <param name="x">The x coordinate.</param>
        public static ProgressionCalculator Exponential(float x)
        {
            // Computed in float precision before widening; Exponential(2) at level 3 gives 8.
            return level => Mathf.Pow(x, level);
        }

        /// <summary>
        /// Linear Progression Calculator - f(x)= a * level + b
        /// a * level + b
        /// </summary>
        /// <param name="a">The value to be assigned for parameter a.</param>
        /// <param name="b">The value to be assigned for parameter b.</param>
        public static ProgressionCalculator Linear(double a = 1, double b = 0)
        {
            // Linear(2, 1) at level 3 gives 7.
            return level => level * a + b;
        }

        /// <summary>
        /// Factorial Progression Importance Generator - f(x)= 1*2*...*x
        /// </summary>
        public static ProgressionCalculator Factorial()
        {
            if (factorialProgressionCalculator == null)
            {
                // Built once and cached. Levels of 1 or less give 1, and 5 gives 120. Past level
                // 20 the product no longer fits in a long.
                factorialProgressionCalculator = level =>
                {
                    long result = 1;
                    for (long i = 2; i <= level; ++i)
                    {
                        result *= i;
                    }
                    return result;
                };
            }
            return factorialProgressionCalculator;
        }

        /// <summary>
        /// Constant Progression Importance Generator = f(x) = x
        /// The result will be x.
        /// </summary>
        public static ProgressionCalculator Constant()
        {
            if (constantProgressionCalculator == null)
            {
                // Returns the level itself, so 5 gives 5.
                constantProgressionCalculator = level =>
                    level;
            }
            return constantProgressionCalculator;
        }
    }
}
