/*
 * Serializable Match3 values from remote config, fetched through the generic base under the fixed
 * key in GetConfig.
 */
using System;
using UnityEngine;

namespace Valroren.RemoteConfig
{
  [Serializable]
  public class Match3RemoteConfig : GenericRemoteConfig<Match3RemoteConfig>
  {
    public int lastStageOfMatch3;
    public int bonusCoinAmountBySpecialPiece;
    public int bonusEndGameCoin;

    public static Match3RemoteConfig GetConfig()
    {
      return GetConfig( "Match3RemoteConfigNew" );
    }
  }
}
