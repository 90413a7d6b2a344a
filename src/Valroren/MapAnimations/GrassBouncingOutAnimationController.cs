/*
 * Out-animation step whose group starts 0.4 seconds into the transition with items 0.1 seconds
 * apart. It plays a grass sound before firing the base Destroy trigger.
 */
using UnityEngine;

// NAMESPACE
namespace Valroren.MapAnimations
{
    public class GrassBouncingOutAnimationController : SingleAnimationController
    {
        const float DEFAULT_CATEGORY_DELAY = 0.4f;
        const float DEFAULT_ANIMATION_DELAY = 0.1f;

        public GrassBouncingOutAnimationController()
        {
        }

        void Awake()
        {
            SetDelays(DEFAULT_CATEGORY_DELAY, DEFAULT_ANIMATION_DELAY);
            order = (int)AnimationsOutOrder.GrassBouncingOutAnimationController;
        }

        public override void StartTransitionOutAnimation()
        {
            FendaDex.TalriDor.Audio.PlaySound("sfx_narrative_map_clean_grass");
            base.StartTransitionOutAnimation();
        }

        public override void StartTransitionInAnimation()
        {
            base.StartTransitionInAnimation();
        }
    }
}
