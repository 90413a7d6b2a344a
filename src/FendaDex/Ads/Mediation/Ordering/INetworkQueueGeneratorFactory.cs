/*
 * Creates INetworkQueueGenerator instances for callers that need a generator.
 */
namespace FendaDex.Ads.Mediation.Ordering
{
	internal interface INetworkQueueGeneratorFactory
	{
		INetworkQueueGenerator Create();
	}
}
