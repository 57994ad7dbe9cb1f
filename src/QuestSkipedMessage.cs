/*
 * Message payload carrying a description string, stored unchanged by the constructor.
 */
using UnityEngine;


public class QuestSkipedMessage : Core.Messaging.MessageBase
{
    public QuestSkipedMessage(string desc)
    {
        Description = desc;
    }

    public string Description { get; set; }
}
