using System;

namespace Match3
{
    /// <summary>
    /// One entry of a stage's piece drop probabilities.
    /// </summary>
    [Serializable]
    public class PieceProbabilityEntry
    {
    }
}
