using System;
using System.Collections.Generic;
using UnityEngine;

namespace Match3
{
    /// <summary>
    /// The concierge character shown over the level's end popups. SetSkeletonAnimation switches
    /// the skeleton to the animation of a mood (by default the mood's own name; moodAnimations
    /// overrides it) and keeps it looping until the next mood.
    /// </summary>
    public class Match3CharacterMoodController : MonoBehaviour
    {
        [Serializable]
        public class MoodAnimation
        {
            public Match3CharacterMoodAnimationTypes mood;
            public string animationName;
        }

        public List<MoodAnimation> moodAnimations = new List<MoodAnimation>();

        public Match3CharacterMoodAnimationTypes currentMood { get; private set; }

        public string currentAnimation { get; private set; }

        public event Action<string> OnAnimationChanged;

        public void SetSkeletonAnimation(Match3CharacterMoodAnimationTypes mood)
        {
            currentMood = mood;
            currentAnimation = GetAnimationName(mood);
            if (OnAnimationChanged != null)
            {
                OnAnimationChanged(currentAnimation);
            }
        }

        private string GetAnimationName(Match3CharacterMoodAnimationTypes mood)
        {
            foreach (MoodAnimation entry in moodAnimations)
            {
                if (entry != null && entry.mood == mood && !string.IsNullOrEmpty(entry.animationName))
                {
                    return entry.animationName;
                }
            }

            return mood.ToString();
        }
    }
}
