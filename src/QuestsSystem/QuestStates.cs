/*
 * Names the states a quest reports through its CurrentState property.
 */
namespace QuestsSystem
{
    public enum QuestStates
    {
        Open,
        Completed,
        Closed,
        Skipped
    }
}
