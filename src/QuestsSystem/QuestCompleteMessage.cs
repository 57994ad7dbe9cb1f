using Core.Messaging;

namespace QuestsSystem
{
    /// <summary>
    /// Posted by the quest manager on every state change of a quest.
    /// </summary>
    public class QuestCompleteMessage : MessageBase
    {
        public QuestCompleteMessage(IQuestState quest)
        {
            Quest = quest;
        }

        public IQuestState Quest { get; private set; }
    }
}
