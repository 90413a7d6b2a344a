/*
 * In-animation step sorted after light posts. ApplyInitialState hides the object so that the base
 * StartTransitionInAnimation reveals it by reactivating it.
 */
using UnityEngine;

// NAMESPACE
namespace Valroren.MapAnimations
{
    public class GardenAnimationController : SingleAnimationController
    {
        const float DEFAULT_CATEGORY_DELAY = 0.0f;
        const float DEFAULT_ANIMATION_DELAY = 0.1f;

        public GardenAnimationController()
        {
        }

        void Awake()
        {
            SetDelays(DEFAULT_CATEGORY_DELAY, DEFAULT_ANIMATION_DELAY);
            order = (int)AnimationsInOrder.GardenAnimationController;
        }

        public override void ApplyInitialState()
        {
            gameObject.SetActive(false);
        }
    }
}
