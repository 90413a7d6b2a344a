using System;

namespace Match3
{
    /// <summary>
    /// A stage goal: collect amount pieces of the piece pieceId.
    /// </summary>
    [Serializable]
    public class GoalCollectPieceEntry
    {
        public int pieceId;
        public int amount;
    }
}
