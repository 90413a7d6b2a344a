using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace FendaDex
{
    /// <summary>
    /// One named sound: its clip variations, loop flag, mixer group and play limits.
    /// </summary>
    [Serializable]
    public class TPAudioConfigEntry
    {
        public string soundName;

        /// <summary>
        /// Variations; a play without a variation picks one at random.
        /// </summary>
        public List<AudioClip> audioClips = new List<AudioClip>();

        public bool isLoop;

        /// <summary>
        /// Matched by name against the mixer's groups when the entry is added.
        /// </summary>
        public AudioMixerGroup audioGroup;

        /// <summary>
        /// Copies that may play at once beyond the first, for additive plays.
        /// </summary>
        public int simultaneous;

        /// <summary>
        /// Milliseconds that must pass between two additive plays; 0 means none.
        /// </summary>
        public float cooldown;
    }
}
