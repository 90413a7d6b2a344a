// Stand-in for Unity's audio mixer (UnityEngine.Audio): a mixer asset with named groups, exposed float parameters and snapshots.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Audio
{
    public enum AudioMixerUpdateMode
    {
        Normal = 0,
        UnscaledTime = 1
    }

    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> exposed = new Dictionary<string, float>();
        AudioMixerGroup[] groupList = new AudioMixerGroup[0];

        public AudioMixerUpdateMode updateMode { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        /// <summary>The snapshot last transitioned to.</summary>
        public AudioMixerSnapshot currentSnapshot { get; internal set; }

        /// <summary>Stand-in data: the mixer's groups (each group's name is its path, e.g. "Master/SFX").</summary>
        public AudioMixerGroup[] groups
        {
            get { return groupList; }
            set
            {
                groupList = value ?? new AudioMixerGroup[0];
                foreach (var g in groupList)
                {
                    g.audioMixer = this;
                }
            }
        }

        /// <summary>The groups whose path contains subPath.</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            return groupList.Where(g => g != null && g.name != null && g.name.Contains(subPath ?? string.Empty)).ToArray();
        }

        /// <summary>Every parameter counts as exposed: the value is kept and true returned.</summary>
        public bool SetFloat(string name, float value)
        {
            exposed[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return exposed.TryGetValue(name, out value);
        }

        public bool ClearFloat(string name)
        {
            return exposed.Remove(name);
        }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; internal set; }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; set; }

        /// <summary>Makes this the mixer's current snapshot (at once; the transition time is not waited).</summary>
        public void TransitionTo(float timeToReach)
        {
            if (audioMixer != null)
            {
                audioMixer.currentSnapshot = this;
            }
        }
    }
}
