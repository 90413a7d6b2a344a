/*
 * Pairs an ad network's weight with its backfill value. The constructor sets both, and callers can
 * only read them.
 */
using System.Security.Cryptography;

using FendaDex;

namespace FendaDex.Ads.Config {
	internal class ProbabilityConfig {
		public ProbabilityConfig(int weight, int backfill) {
			Weight = weight;
			Backfill = backfill;
		}

		public int Weight { get; private set; }
		public int Backfill { get; private set; }
	}
}
