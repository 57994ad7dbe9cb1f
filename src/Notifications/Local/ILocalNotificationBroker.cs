using System;

namespace Notifications.Local
{
    /// <summary>
    /// Schedules reminders on the device; ScheduleLocalNotification returns the id that cancels one.
    /// </summary>
    public interface ILocalNotificationBroker : INotificationsBroker
    {
        event Action<string> DidLaunchWithLocalNotificationEvent;

        string ScheduleLocalNotification(long seconds, string message);

        void CancelNotification(string id);

        void CancelAllNotifications();
    }
}
