/*
 * Creates a new NetworkQueueGenerator on every Create call, so callers never share a generator.
 */
namespace FendaDex.Ads.Mediation.Ordering
{
    internal class QueueGeneratorFactory : INetworkQueueGeneratorFactory
    {
        public INetworkQueueGenerator Create()
        {
            return new NetworkQueueGenerator();
        }
    }
}
