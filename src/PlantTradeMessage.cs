/*
 * Message recording only whether a plant trade succeeded.
 */
using Core.Messaging;

public class PlantTradeMessage : MessageBase
{
    public PlantTradeMessage(bool success)
    {
        Success = success;
    }

    public bool Success { get; private set; }
}
