using System;

namespace Match3
{
    /// <summary>
    /// A stage's dynamic balancing settings (move thresholds, minimum drop probability, the fruit
    /// helpers). The CSV columns follow the field order.
    /// </summary>
    [Serializable]
    public class DynamicBalancingConfig
    {
        public int MovesThreshold;
        public int DelayedMovesThreshold;
        public int MinimumDropProbability;
        public bool DoubleFruitEnabled;
        public bool MissingFruitEnabled;

        public static string FieldsToCSV()
        {
            return "MovesThreshold, DelayedMovesThreshold, MinimumDropProbability, DoubleFruitEnabled, MissingFruitEnabled";
        }

        public string ValuesToCSV()
        {
            return string.Format("{0}, {1}, {2}, {3}, {4}", MovesThreshold, DelayedMovesThreshold, MinimumDropProbability,
                DoubleFruitEnabled, MissingFruitEnabled);
        }
    }
}
