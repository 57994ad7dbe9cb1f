/*
 * Shared base of brokers: a single call to register for notifications.
 */
namespace Notifications
{
    public interface INotificationsBroker
    {
        void RegisterForNotifications();
    }
}
