using RewardSystem;
using UnityEngine;

namespace QuestsSystem
{
    /// <summary>
    /// Represents all playings of the current quest prototype. All quest conditions setuped in a participting series,
    /// and rewards, which player recieves after fullfilling goals.
    /// </summary>
    /// <typeparam name="TParams">The type of the parameter.</typeparam>
    public class QuestPrototypeSeries<TParams> where TParams : class, IQuestConditionParameter<TParams>
    {
        /// <summary>
        /// The quest condition, which contains detailed quest info.
        /// </summary>
        public TParams ConditionParameter;

        /// <summary>
        /// The distrubution table of possible rewards for current series.
        /// </summary>
        public DistributionTable<Reward> RewardDistribution;

        [HideInInspector]
        public QuestReward RewardData;

        /// <summary>
        /// Calculates the concrete reward for current series. Called every time when we need to give a reward for finishing quest.
        /// </summary>
        /// <returns></returns>
        public Reward CalculateRewards()
        {
            // With no distribution configured, the error is logged and a fixed reward of 25 soft
            // currency is returned, so finishing the quest still pays something.
            if (RewardDistribution == null)
            {
                Logger.Error.Log("RewardDictinary is null");
                return new SoftCurrencyReward(25);
            }

            // One slot is drawn per call, so two calls may return different rewards. The result of
            // Clone is returned rather than the table entry.
            var reward = RewardDistribution.DataHit();
            return reward.Clone();
        }

        public override string ToString()
        {
            return ConditionParameter == null ? "<empty>" : ConditionParameter.ToString();
        }
    }
}
