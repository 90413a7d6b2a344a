/*
 * Describes one bundle for sale: its product IDs, discount, title and description locale keys, and
 * a map from reward name to amount. GetTotalSCAmount looks each reward name up in
 * ModularBundleConstants.rewardTypes and sums the entries typed SC. IsValidConfig needs every
 * string field set and at least one reward. Equals compares all fields and the reward entries as
 * sets of key-value pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using I2.Loc;

namespace ModularBundle {
    [Serializable]
    public class ModularBundleConfig {

        public string bundleID { get; set; }
        public string productID { get; set; }
        public string productIDRaw { get; set; }
        public float discountAmount { get; set; }
        public string titleLocaleKey { get; set; }
        public string offerDescriptionLocaleKey { get; set; }
        public Dictionary<string, int> bundleRewards;
        
        public ModularBundleConfig() {
        }

        public ModularBundleConfig(string bundleID, string productID, string productIDRaw, float discountAmount,
            string titleLocaleKey, string offerDescriptionLocaleKey, Dictionary<string, int> bundleRewards) {
            this.bundleID = bundleID;
            this.productID = productID;
            this.productIDRaw = productIDRaw;
            this.discountAmount = discountAmount;
            this.titleLocaleKey = titleLocaleKey;
            this.offerDescriptionLocaleKey = offerDescriptionLocaleKey;
            this.bundleRewards = bundleRewards;
        }

        public int GetTotalSCAmount() {
            int totalSC = 0;
            // A reward key missing from rewardTypes throws KeyNotFoundException. For
            // {"SC":500,"Lives":3} the result is 500.
            foreach(var reward in bundleRewards) {
                if(ModularBundleConstants.rewardTypes[reward.Key] == ModularBundleConstants.TYPE.SC) {
                    totalSC += reward.Value;
                }
            }
            return totalSC;
        }

        public bool IsValidConfig() {
            // bundleRewards must be non-null here because its Count is read; discountAmount is not
            // checked.
            return bundleID != null && bundleRewards.Count > 0 && titleLocaleKey != null && offerDescriptionLocaleKey != null && productID != null && productIDRaw != null;
        }

        public override string ToString() {
            StringBuilder strBuilder = new StringBuilder($"ModularBundleConfig - Bundle ID: {bundleID}\n"
                + $"Title: {LocalizationManager.GetTermTranslation(titleLocaleKey)}\nDescription: {LocalizationManager.GetTermTranslation(offerDescriptionLocaleKey)}\n"
                + $"Product ID Original: {productIDRaw}, Product ID New: {productID}\n"
                +$"Discount: {discountAmount} %" );
            
            StringBuilder rewards = new StringBuilder("\n Bundle Rewards: ");
            foreach(var kv in bundleRewards) {
                rewards.Append($"{kv.Key} = {kv.Value}, ");
            }
            return strBuilder.Append(rewards).ToString();
        }

        public override bool Equals(object obj) {
            if(obj == null) {
                return false;
            }

            if(GetType() != obj.GetType()) {
                return false;
            }

            ModularBundleConfig other = (ModularBundleConfig)obj;
            // Equal counts plus none of the other's pairs missing from this one means identical
            // entries. {"SC":400} against {"SC":500} differs, because the pair ("SC",400) is not
            // found.
            return other.bundleID == bundleID && other.productID == productID && other.productIDRaw == productIDRaw &&
                other.discountAmount == discountAmount && other.titleLocaleKey == titleLocaleKey && other.offerDescriptionLocaleKey == offerDescriptionLocaleKey
                && other.bundleRewards.Count == bundleRewards.Count && other.bundleRewards.Except(bundleRewards).Any() == false;
        }
    }
}
