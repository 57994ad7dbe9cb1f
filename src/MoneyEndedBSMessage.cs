/*
 * Message with no data, so only its type distinguishes it from other messages.
 */
using UnityEngine;


public class MoneyEndedBSMessage : Core.Messaging.MessageBase
{
    public MoneyEndedBSMessage()
    {
    }
}
