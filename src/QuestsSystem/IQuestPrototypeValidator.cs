namespace QuestsSystem
{
    /// <summary>
    /// Decides whether a quest prototype may open its series at the given index.
    /// </summary>
    public interface IQuestPrototypeValidator
    {
        bool IsValid(QuestPrototype prototype, int seriesIndex);
    }
}
