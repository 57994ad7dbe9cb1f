/*
 * Dataless message whose type alone marks the event it stands for.
 */
using UnityEngine;


public class PushNotificationsDisabledMessage : Core.Messaging.MessageBase
{
    public PushNotificationsDisabledMessage()
    {
    }
}
