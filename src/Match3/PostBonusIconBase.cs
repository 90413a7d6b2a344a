using UnityEngine;

namespace Match3
{
    /// <summary>
    /// The skinned icon of the post-bonus popup (Skin "PostBonusPopupIcon"). TransitionToIdle puts
    /// it in its idle state for the given level of reward; the icon's art is not part of this code,
    /// so there is nothing to animate.
    /// </summary>
    public class PostBonusIconBase : MonoBehaviour
    {
        public virtual void TransitionToIdle(int newState, bool animated, bool loop, float delay)
        {
        }
    }
}
