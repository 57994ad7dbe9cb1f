/*
 * Message payload recording a place string, which the constructor stores in CallPlace.
 */
using UnityEngine;


public class TutorialWatchMessage : Core.Messaging.MessageBase
{
    public TutorialWatchMessage(string place)
    {
        CallPlace = place;
    }

    public string CallPlace { get; set; }
}
