/*
 * Message payload holding the description string passed to its constructor.
 */
using UnityEngine;


public class QuestStartedMessage : Core.Messaging.MessageBase
{
    public QuestStartedMessage(string desc)
    {
        Description = desc;
    }

    public string Description { get; set; }
}
