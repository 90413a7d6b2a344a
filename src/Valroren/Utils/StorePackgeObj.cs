/*
 * Defines a serializable reward pack holding a list of typed reward items, and merges that list
 * into one entry per reward type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Valroren.Utils
{
    [System.Serializable]
    public class RewardPack
    {
        public string rewardPackId;
        public List<RewardItem> itens;

        public RewardPack()
        {

        }
        /// <summary>
        /// Sums amounts per type into new RewardItem copies, so the pack's own items are left
        /// unchanged; for example, items of type A 5, A 3 and B 1 give A 8 and B 1.
        /// </summary>
        public Dictionary<RewardType, RewardItem> GetItensDictionary()
        {
            Dictionary<RewardType, RewardItem> itensDict = new Dictionary<RewardType, RewardItem>();

            foreach (var item in itens)
            {
                if (!itensDict.ContainsKey(item.type))
                {
                    RewardItem rewardItem = new RewardItem();
                    rewardItem.type = item.type;
                    rewardItem.amount = item.amount;

                    itensDict.Add(rewardItem.type, rewardItem);
                }
                else
                {
                    itensDict[item.type].amount += item.amount;
                }
            }

            return itensDict;
        }

    }
    [System.Serializable]
    public class RewardItem
    {
        public RewardType type;
        public int amount;
    }



}
