/*
 * Message payload whose only data is the constructor's flag, stored as IsPurchased.
 */
using UnityEngine;


public class DeadDropCaseOpenedMessage : Core.Messaging.MessageBase
{
    public DeadDropCaseOpenedMessage(bool isPuechased)
    {
        IsPurchased = isPuechased;
    }

    public bool IsPurchased { get; set; }
}
