using System;

namespace Match3
{
    /// <summary>
    /// Progress record of one mission, matched by id.
    /// </summary>
    [Serializable]
    public class MissionStatus
    {
        public int id;
    }
}
