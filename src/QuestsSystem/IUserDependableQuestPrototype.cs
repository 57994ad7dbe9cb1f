namespace QuestsSystem
{
    /// <summary>
    /// A quest prototype whose series can be played only when the user's state allows it.
    /// </summary>
    public interface IUserDependableQuestPrototype
    {
        bool IsValidForUser(IUserController user, int nextSerisIndex);
    }
}
