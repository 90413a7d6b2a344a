/*
 * Out-animation step that plays a sweep sound before firing the base Destroy trigger. It uses the
 * FadeOut order value, so it sorts into the same first group and is scheduled alongside the
 * fade-outs.
 */
using UnityEngine;

// NAMESPACE
namespace Valroren.MapAnimations
{
    public class SweepOutAnimationController : SingleAnimationController
    {
        const float DEFAULT_CATEGORY_DELAY = 0.0f;
        const float DEFAULT_ANIMATION_DELAY = 0.1f;

        public SweepOutAnimationController()
        {
        }

        void Awake()
        {
            SetDelays(DEFAULT_CATEGORY_DELAY, DEFAULT_ANIMATION_DELAY);
            order = (int)AnimationsOutOrder.FadeOutAnimationController;
        }

        public override void StartTransitionOutAnimation()
        {
            FendaDex.TalriDor.Audio.PlaySound("sfx_narrative_map_clean_sweep");
            base.StartTransitionOutAnimation();
        }

        public override void StartTransitionInAnimation()
        {
            base.StartTransitionInAnimation();
        }
    }
}
