using RewardSystem;

namespace QuestsSystem
{
    /// <summary>
    /// Saved per-quest data. PrototypeId matches QuestPrototype.TypeId, and SeriesIndex indexes
    /// that prototype's Series.
    /// </summary>
    public abstract class UserQuestState
    {
        public int PrototypeId;
        public int SeriesIndex;
        public string Description;
        public Reward Reward;
        public QuestStates CurrentState;

        public abstract Quest ToQuest();
    }

    /// <summary>
    /// User Quest State object. This object is generate, when conditions for specific quests prototype series fullfilled
    /// </summary>
    /// <typeparam name="TParams">The type of the parameter.</typeparam>
    public class UserQuestState<TParams> : UserQuestState where TParams: class, IQuestConditionParameter<TParams>
    {
        /// <summary>
        /// The condition for the concrete quest series.
        /// </summary>
        public TParams Target;

        /// <summary>
        /// The current collected conditions
        /// </summary>
        public TParams Current;

        /// <summary>
        /// Each call builds a new Quest, which subscribes to a newly created event processor and
        /// fills Current when it is null.
        /// </summary>
        public override Quest ToQuest()
        {
            return new Quest<TParams>(this);
        }
    }
}
