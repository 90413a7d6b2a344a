/*
 * Out-animation step in the first out slot, starting immediately with items 0.1 seconds apart. It
 * plays a fade sound before firing the base Destroy trigger.
 */
using UnityEngine;

// NAMESPACE
namespace Valroren.MapAnimations
{
    public class FadeOutAnimationController : SingleAnimationController
    {
        const float DEFAULT_CATEGORY_DELAY = 0.0f;
        const float DEFAULT_ANIMATION_DELAY = 0.1f;

        public FadeOutAnimationController()
        {
        }

        void Awake()
        {
            SetDelays(DEFAULT_CATEGORY_DELAY, DEFAULT_ANIMATION_DELAY);
            // Order 0 makes this group sort before all other out groups.
            order = (int)AnimationsOutOrder.FadeOutAnimationController;
        }

        public override void StartTransitionOutAnimation()
        {
            FendaDex.TalriDor.Audio.PlaySound("sfx_narrative_map_clean_fade");
            base.StartTransitionOutAnimation();
        }

        public override void StartTransitionInAnimation()
        {
            base.StartTransitionInAnimation();
        }
    }
}
