/*
 * Dataless message whose type is the whole signal, with no fields or properties to read.
 */
using Core.Messaging;

public class MoneyIncreasedAfterEndedBSMessage : MessageBase
{
    public MoneyIncreasedAfterEndedBSMessage()
    {
    }
}
