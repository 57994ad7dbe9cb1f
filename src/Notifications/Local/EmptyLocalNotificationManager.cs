/*
 * No-op broker: registering and cancelling do nothing, scheduling returns an empty id, and the
 * launch event is declared but never raised.
 */
using System;

namespace Notifications.Local
{
  public class EmptyLocalNotificationManager : ILocalNotificationBroker, INotificationsBroker
    {
        public event Action<string> DidLaunchWithLocalNotificationEvent;

        public void RegisterForNotifications () {
        }

        public string ScheduleLocalNotification (long seconds, string message) {
            return string.Empty;
        }

        public void CancelNotification (string id) {
        }

        public void CancelAllNotifications () {
        }
   }
}
