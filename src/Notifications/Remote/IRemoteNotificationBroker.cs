/*
 * Adds registration and received events, each carrying a string, plus getters for the success,
 * failure and received callbacks.
 */
using System;

namespace Notifications.Remote
{
    public interface IRemoteNotificationBroker : INotificationsBroker
    {
        event Action<string> OnRegisteredForPushNotifications;

        event Action<string> OnPushNotificationsReceived;

        Action<string> GetSuccessRegisterEvent();

        Action<Error> GetFailedRegisterEvent();

        Action<string> GetPushNotificationsReceivedEvent();
    }
}
