using System.Collections.Generic;
using RewardSystem;

namespace QuestsSystem
{
    /// <summary>
    /// Non-generic base, so one static data list can hold prototypes with different condition
    /// types.
    /// </summary>
    public abstract class QuestPrototype
    {
        /// <summary>
        /// Gets the type of condition associated with the quest. 
        /// Most typical type is "appropriate open level"
        /// </summary>
        public int TypeId;

        /// <summary>
        /// Gets the description format.
        /// </summary>
        public string DescriptionFormat;

        protected QuestPrototype()
        {
            
        }

        /// <summary>
        /// Only TypeId is shown, which identifies the prototype in logs.
        /// </summary>
        public override string ToString()
        {
            return TypeId.ToString();
        }

        /// <summary>
        /// Creates the state.
        /// </summary>
        /// <param name="seriesIndex">Index of the series.</param>
        /// <returns></returns>
        public abstract Quest CreateState(int seriesIndex);
        public abstract Reward GenerateReward(int seriesIndex);
    }

    /// <summary>
    /// Quest Prototype object represents container for all quest series data.
    /// It defines, what to do and what reward to give to the player after each particular step
    /// </summary>
    /// <typeparam name="TParams">The type of the quest condition parameter.</typeparam>
    public abstract class QuestPrototype<TParams> : QuestPrototype where TParams: class, IQuestConditionParameter<TParams> 
    {
        /// <summary>
        /// The list of series, which should be consequently played by player
        /// </summary>
        public List<QuestPrototypeSeries<TParams>> Series;

        protected QuestPrototype() : base()
        {
            
        }

        #region Base class overriden methods
        /// <summary>
        /// Creates the quest state according to the series index (the sequent number of the game played by player)
        /// </summary>
        /// <param name="seriesIndex">Index of the series that player is going to play</param>
        /// <returns></returns>
        public sealed override Quest CreateState(int seriesIndex)
        {
            // A missing Series list or an index outside it gives null instead of throwing. The
            // generator passes this null on, and the manager skips null quests.
            if (Series == null || seriesIndex < 0 || seriesIndex >= Series.Count)
            {
                return null;
            }

            var currentSeries = Series[seriesIndex];

            var description = currentSeries.ConditionParameter.FormatDescription(DescriptionFormat);
            // The reward is rolled once, here, and stored in the quest state, so the quest keeps
            // the same reward however many times it is saved and loaded.
            var reward = currentSeries.CalculateRewards();

            // Target is a clone, so the quest state does not hold the configured series parameter
            // itself.
            var target = currentSeries.ConditionParameter.Clone(false);

            var questState = new UserQuestState<TParams>
            {
                Description = description,
                Reward = reward,
                PrototypeId = TypeId,
                SeriesIndex = seriesIndex,
                Target = target
            };

            var state = new Quest<TParams>(questState);
            return state;
        }

        /// <summary>
        /// Generates the reward.
        /// </summary>
        /// <param name="seriesIndex">Index of the series.</param>
        /// <returns></returns>
        public override Reward GenerateReward(int seriesIndex)
        {
            // No bounds check here: seriesIndex must lie within Series, otherwise the list indexer
            // throws ArgumentOutOfRangeException.
            var currentSeries = Series[seriesIndex];
            return currentSeries.CalculateRewards();
        }
        #endregion
    }
}
