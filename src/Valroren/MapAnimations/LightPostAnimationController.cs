/*
 * First in-animation step. ApplyInitialState hides the object so that the base
 * StartTransitionInAnimation reactivates it before setting the Create trigger.
 */
using UnityEngine;

// NAMESPACE
namespace Valroren.MapAnimations
{
    public class LightPostAnimationController : SingleAnimationController
    {
        const float DEFAULT_CATEGORY_DELAY = 0.0f;
        const float DEFAULT_ANIMATION_DELAY = 0.1f;

        public LightPostAnimationController()
        {
        }

        void Awake()
        {
            SetDelays(DEFAULT_CATEGORY_DELAY, DEFAULT_ANIMATION_DELAY);
            order = (int)AnimationsInOrder.LightPostAnimationController;
        }

        public override void ApplyInitialState()
        {
            gameObject.SetActive(false);
        }
    }
}
