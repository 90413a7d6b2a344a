using UnityEngine;

namespace Match3
{
    /// <summary>
    /// The skinned icon of the post-bonus popup (Skin "PostBonusPopupIcon"). TransitionToIdle puts
    /// it in its idle state for the given level of reward.
    /// </summary>
    public class PostBonusIconBase : MonoBehaviour
    {
        public int state { get; private set; }

        public bool isIdle { get; private set; }

        public virtual void TransitionToIdle(int newState, bool animated, bool loop, float delay)
        {
            state = newState;
            isIdle = true;
        }
    }
}
