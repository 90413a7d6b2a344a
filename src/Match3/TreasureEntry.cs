using System;

namespace Match3
{
    /// <summary>
    /// One treasure a stage asks the player to collect.
    /// </summary>
    [Serializable]
    public class TreasureEntry
    {
    }
}
