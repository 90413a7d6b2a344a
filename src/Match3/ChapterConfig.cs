/*
 * A story chapter's days, indexed by the player's 0-based current day.
 */
using System;
using System.Collections.Generic;

namespace Match3
{
    [Serializable]
    public class ChapterConfig
    {
        public List<DayConfig> days = new List<DayConfig>();
    }
}
