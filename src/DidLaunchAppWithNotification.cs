/*
 * Message payload describing a launch from a notification: whether it was local or remote, plus
 * its body text. The setters are private, so the constructor fixes both values.
 */
using UnityEngine;


public class DidLaunchAppWithNotification : Core.Messaging.MessageBase
{
    public enum NotificationType
    {
        Local,
        Remote
    }

    public NotificationType Type { get; private set; }
    public string NotificationBody { get; private set; }

    public DidLaunchAppWithNotification(NotificationType type, string body)
    {
        Type = type;
        NotificationBody = body;
    }
}
