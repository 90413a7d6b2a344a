/*
 * Lets a component expose its animation state.
 */
using UnityEngine;
using Spine;

namespace Spine.Unity {
	public interface IAnimationStateComponent {
		AnimationState AnimationState { get; }
	}
}
