/*
 * Message with no data, so only its type distinguishes it from other messages.
 */
using UnityEngine;


public class DeadDropCaseReceiveInQuest : Core.Messaging.MessageBase
{
    public DeadDropCaseReceiveInQuest()
    {
    }
}
