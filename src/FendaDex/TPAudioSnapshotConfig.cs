using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace FendaDex
{
    /// <summary>
    /// Mixer snapshots TPAudio can transition to, found by name.
    /// </summary>
    public class TPAudioSnapshotConfig : ScriptableObject
    {
        public List<AudioMixerSnapshot> snapshotEntries = new List<AudioMixerSnapshot>();
    }
}
