/*
 * Push notification client whose registration does nothing except report success right away.
 */
using System;

public class DefaultPushNotificationsClient : PushNotificationsClient
{
    public override void RegisterForNotifications(Action successCallback, Action<string> errorCallback)
    {
        if (successCallback != null) successCallback();
    }
}
