/*
 * Forwards each member it defines to an internal PushwooshNotificationBroker held behind the
 * IRemoteNotificationBroker interface, so callers see only the interface. Handlers added here are
 * attached directly to the inner broker's events, which is where they are later invoked.
 */
using System;

namespace Notifications.Remote
{
    public class RemoteNotificationsAdapter : INotificationsBroker, IRemoteNotificationBroker
    {
        /// <summary>
        /// Created as a field initializer, so constructing the adapter also runs the Pushwoosh
        /// broker's setup and handler subscriptions.
        /// </summary>
        IRemoteNotificationBroker broker = new PushwooshNotificationBroker();
        public RemoteNotificationsAdapter()
        {
        }

        #region implemented members of IRemoteNotificationBroker

        public event Action<string> OnRegisteredForPushNotifications
        {
            add { broker.OnRegisteredForPushNotifications += value; }
            remove { broker.OnRegisteredForPushNotifications -= value; }
        }

        public event Action<string> OnPushNotificationsReceived
        {
            add { broker.OnPushNotificationsReceived += value; }
            remove { broker.OnPushNotificationsReceived -= value; }
        }

        public void RegisterForNotifications()
        {
            broker.RegisterForNotifications();
        }

        public Action<string> GetSuccessRegisterEvent()
        {
            return broker.GetSuccessRegisterEvent();
        }

        public Action<Error> GetFailedRegisterEvent()
        {
            return broker.GetFailedRegisterEvent();
        }

        public Action<string> GetPushNotificationsReceivedEvent()
        {
            return broker.GetPushNotificationsReceivedEvent();
        }

        #endregion
    }
}
