/*
 * A mission of a story day: its id and its steps.
 */
using System;
using System.Collections.Generic;

namespace Match3
{
    [Serializable]
    public class MissionConfig
    {
        public int id;
        public List<MissionStep> steps = new List<MissionStep>();
    }
}
