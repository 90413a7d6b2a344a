/*
 * Remote config holding two shop integers, fetched through the generic base under the key
 * "ShopRemoteConfigNew".
 */
using System;

namespace Valroren.RemoteConfig
{
	[Serializable]
	public class ShopRemoteConfig : GenericRemoteConfig<ShopRemoteConfig>
	{
		public int shopBestOffer;
		public int shopMorePopular;
		public ShopRemoteConfig()
		{
			
		}

		public static ShopRemoteConfig GetConfig()
		{
			return GetConfig("ShopRemoteConfigNew");
		}
	}
}
