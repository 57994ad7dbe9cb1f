using RewardSystem;

namespace QuestsSystem
{
    /// <summary>
    /// A quest as the UI and the rules see it.
    /// </summary>
    public interface IQuestState
    {
        int TypeId { get; }

        string Description { get; }

        IReadOnlyProperty<QuestStates> CurrentState { get; }

        Reward Reward { get; }

        IReadOnlyProperty<float> CalculatedProgress { get; }

        IReadOnlyProperty<int> CurrentProgress { get; }

        IReadOnlyProperty<bool> CanSkip { get; }

        int TargetProgress { get; }

        void Skip();

        void Close();
    }
}
