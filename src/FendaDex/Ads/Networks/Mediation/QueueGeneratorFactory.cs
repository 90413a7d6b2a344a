/*
 * Each Create call returns a new AdNetworkQueueGenerator, which still needs Init before GetOrder
 * is used.
 */
namespace FendaDex.Ads.Networks.Mediation {
	interface IQueueGeneratorFactory {
		IQueueGenerator Create();
	}

	class QueueGeneratorFactory : IQueueGeneratorFactory {
        public QueueGeneratorFactory() { }
		public IQueueGenerator Create() {
			return new AdNetworkQueueGenerator();
        }
	}
}
