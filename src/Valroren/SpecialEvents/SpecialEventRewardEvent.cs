/*
 * Reports collected special-event rewards using three parallel lists: each reward's type, amount
 * and unlocked flag. Submit flattens the lists into indexed parameters and sends
 * "event_reward_collected". ToString prints the same data through ArrayUtils.ArrayToString.
 */
using System.Collections.Generic;
using FendaDex;

namespace Valroren.SpecialEvents
{
    public class SpecialEventRewardEvent : AnalyticsEvent
    {
        public string              eventId;
        public List<string>        rewardType;
        public List<float>         rewardAmount;
        public List<bool>          rewardUnlocked;

        /// <summary>
        /// The list references are stored as given, so the caller's later changes appear when
        /// Submit runs.
        /// </summary>
        public SpecialEventRewardEvent(string eventId, List<string> rewardType, List<float> rewardAmount, List<bool> rewardUnlocked)
        {
            this.eventId = eventId;
            this.rewardType = rewardType;
            this.rewardAmount = rewardAmount;
            this.rewardUnlocked = rewardUnlocked;
        }

        public override string ToString()
        {
            return
                $"[SpecialEventRewardEvent: event_id={eventId}, reward_type={ArrayUtils.ArrayToString(rewardType)}," +
                $"reward_amount={ArrayUtils.ArrayToString(rewardAmount)}, " +
                $"reward_unlocked={ArrayUtils.ArrayToString(rewardUnlocked)}]";
        }

        public override void Submit()
        {
            
            base.Submit();
            
            List<AnalyticsParameter> param = new List<AnalyticsParameter>();

            param.Add(new AnalyticsParameter("event_id", eventId));
            // Each list is flattened by its own length. Types ["a", "b"] and amounts [10, 5] give
            // reward_type_0, reward_type_1, reward_amount_0 = 10 and reward_amount_1 = 5. The list
            // lengths are not compared.
            for (int i = 0; i < rewardType.Count; i++)
            {
                param.Add(new AnalyticsParameter($"reward_type_{i}", rewardType[i]));
            }
            for (int i = 0; i < rewardAmount.Count; i++)
            {
                param.Add(new AnalyticsParameter($"reward_amount_{i}", rewardAmount[i]));
            }
            for (int i = 0; i < rewardUnlocked.Count; i++)
            {
                param.Add(new AnalyticsParameter($"reward_unlocked_{i}", rewardUnlocked[i]));
            }

            SyriVik.instance.SendEvent("event_reward_collected", param);
        }
    }
}
