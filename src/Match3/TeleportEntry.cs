using System;

namespace Match3
{
    /// <summary>
    /// One teleport of a stage's board.
    /// </summary>
    [Serializable]
    public class TeleportEntry
    {
    }
}
