using Core.Messaging;

/// <summary>
/// Posted when a level has been claimed and its rewards applied.
/// </summary>
public class NewUserLevelMessage : MessageBase
{
    public NewUserLevelMessage(int level)
    {
        Level = level;
    }

    public int Level { get; private set; }
}
