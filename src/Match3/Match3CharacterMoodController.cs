using UnityEngine;

namespace Match3
{
    /// <summary>
    /// The concierge character shown over the level's end popups. Its skeleton art is not part of
    /// this code, so a mood has nothing to animate.
    /// </summary>
    public class Match3CharacterMoodController : MonoBehaviour
    {
        public void SetSkeletonAnimation(Match3CharacterMoodAnimationTypes mood)
        {
        }
    }
}
