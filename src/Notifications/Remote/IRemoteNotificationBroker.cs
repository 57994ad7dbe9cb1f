using System;

namespace Notifications.Remote
{
    public interface IRemoteNotificationBroker : INotificationsBroker
    {
        Action<string> GetSuccessRegisterEvent();

        Action<Error> GetFailedRegisterEvent();

        Action<string> GetPushNotificationsReceivedEvent();
    }
}
