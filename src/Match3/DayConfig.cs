using System;
using System.Collections.Generic;

namespace Match3
{
    /// <summary>
    /// One story day: its narratives play, then its missions are done.
    /// </summary>
    [Serializable]
    public class DayConfig
    {
        public List<NarrativeConfig> narratives = new List<NarrativeConfig>();
        public List<MissionConfig> missions = new List<MissionConfig>();
    }
}
