// Stand-in for VoxelBusters local notifications: records what is scheduled and cancelled; the OS is not called.
using System;
using System.Collections;
using System.Collections.Generic;

namespace VoxelBusters.NativePlugins
{
    public class NotificationService
    {
        private int _lastId;

        /// <summary>
        /// Nothing in this stub raises this event, so listeners never hear of a launch from a
        /// notification; the real plugin raises it when the app is opened from a local
        /// notification.
        /// </summary>
        public static event Action<CrossPlatformNotification> DidLaunchWithLocalNotificationEvent;

        public readonly Dictionary<string, CrossPlatformNotification> Scheduled = new Dictionary<string, CrossPlatformNotification>();

        public readonly List<string> Cancelled = new List<string>();

        public NotificationType RegisteredTypes { get; private set; }

        public void RegisterNotificationTypes(NotificationType types)
        {
            RegisteredTypes = types;
        }

        public string ScheduleLocalNotification(CrossPlatformNotification notification)
        {
            var id = (++_lastId).ToString();
            Scheduled.Add(id, notification);
            return id;
        }

        public void CancelLocalNotification(string notificationId)
        {
            Scheduled.Remove(notificationId);
            Cancelled.Add(notificationId);
        }

        public void CancelAllLocalNotification()
        {
            Cancelled.AddRange(Scheduled.Keys);
            Scheduled.Clear();
        }
    }

    [Flags]
    public enum NotificationType
    {
        Badge = 1,
        Sound = 2,
        Alert = 4
    }

    public enum eNotificationRepeatInterval
    {
        NONE
    }

    public class CrossPlatformNotification
    {
        public string AlertBody;
        public DateTime FireDate;
        public eNotificationRepeatInterval RepeatInterval;
        public IDictionary UserInfo;
        public string SoundName;
        public iOSSpecificProperties iOSProperties;
        public AndroidSpecificProperties AndroidProperties;

        public class iOSSpecificProperties
        {
            public bool HasAction;
            public string AlertAction;
        }

        public class AndroidSpecificProperties
        {
            public string ContentTitle;
            public string TickerText;
            public string LargeIcon;
            public string Tag;
        }
    }
}
