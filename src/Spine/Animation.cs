/*
 * Declares constraint and update contracts, plus pose and direction choices for mixing.
 */
namespace Spine {
	public interface IConstraint : IUpdatable {
		int Order { get; }
	}

	public interface IUpdatable {
		void Update ();
	}

	public enum MixPose {
		Setup,
		Current,
		CurrentLayered
	}

	public enum MixDirection {
		In,
		Out
	}
}
