/*
 * Message payload carrying one description string, stored unchanged by the constructor.
 */
using UnityEngine;


public class QuestCompletedMessage : Core.Messaging.MessageBase
{
    public QuestCompletedMessage(string desc)
    {
        Description = desc;
    }

    public string Description { get; set; }
}
