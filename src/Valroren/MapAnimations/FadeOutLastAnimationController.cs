/*
 * Out-animation step in the last out slot, starting 1.8 seconds in. It has no sound of its own and
 * uses the base Destroy trigger.
 */
using UnityEngine;

// NAMESPACE
namespace Valroren.MapAnimations
{
    public class FadeOutLastAnimationController : SingleAnimationController
    {
        const float DEFAULT_CATEGORY_DELAY = 1.8f;
        const float DEFAULT_ANIMATION_DELAY = 0.1f;

        public FadeOutLastAnimationController()
        {
        }

        void Awake()
        {
            SetDelays(DEFAULT_CATEGORY_DELAY, DEFAULT_ANIMATION_DELAY);
            order = (int)AnimationsOutOrder.FadeOutLastAnimationController;
        }
    }
}
