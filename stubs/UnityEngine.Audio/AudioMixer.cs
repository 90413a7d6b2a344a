// Stand-in for Unity's audio mixer (UnityEngine.Audio): a mixer asset with named groups, exposed float parameters and snapshots.
using System.Linq;

namespace UnityEngine.Audio
{
    public enum AudioMixerUpdateMode
    {
        UnscaledTime = 1
    }

    public class AudioMixer : Object
    {
        public AudioMixerUpdateMode updateMode { get; set; }

        /// <summary>Stand-in data: the mixer's groups (each group's name is its path, e.g. "Master/SFX").</summary>
        public AudioMixerGroup[] groups { get; set; } = new AudioMixerGroup[0];

        /// <summary>The groups whose path contains subPath.</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            return groups.Where(g => g != null && g.name != null && g.name.Contains(subPath ?? string.Empty)).ToArray();
        }

        /// <summary>Every parameter counts as exposed: true is returned (nothing is mixed, so the value is not kept).</summary>
        public bool SetFloat(string name, float value)
        {
            return true;
        }
    }

    public class AudioMixerGroup : Object
    {
    }

    public class AudioMixerSnapshot : Object
    {
        /// <summary>Nothing is mixed: the transition is accepted.</summary>
        public void TransitionTo(float timeToReach)
        {
        }
    }
}
