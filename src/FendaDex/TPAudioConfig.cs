using System.Collections.Generic;
using UnityEngine;

namespace FendaDex
{
    /// <summary>
    /// A set of sounds for TPAudio. The ones under Resources/TPAudio load at start; DLC configs are
    /// added and removed through TalriDor.Audio.AddCustomConfig/RemoveCustomConfig.
    /// </summary>
    public class TPAudioConfig : ScriptableObject
    {
        public List<TPAudioConfigEntry> audioEntries = new List<TPAudioConfigEntry>();
    }
}
