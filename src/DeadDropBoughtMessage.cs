/*
 * Message payload carrying one count, set by the constructor.
 */
using UnityEngine;


public class DeadDropBoughtMessage : Core.Messaging.MessageBase
{
    public DeadDropBoughtMessage(int count)
    {
        Count = count;
    }

    public int Count { get; set; }
}
