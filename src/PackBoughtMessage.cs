/*
 * Message holding a pack's name, set only at construction.
 */
using Core.Messaging;

public class PackBoughtMessage : MessageBase
{
    public PackBoughtMessage(string packName)
    {
        PackName = packName;
    }

    public string PackName { get; private set; }
}
