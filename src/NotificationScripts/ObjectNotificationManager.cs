using System;
using System.Collections.Generic;

namespace NotificationScripts
{
    /// <summary>
    /// Observers keyed by notification name. Handlers run in the order they were added.
    /// </summary>
    public class ObjectNotificationManager
    {
        private readonly Dictionary<string, List<Action<Notification>>> _observers = new Dictionary<string, List<Action<Notification>>>();

        /// <summary>
        /// With unique set, a handler already observing the name is not added a second time.
        /// </summary>
        public void AddObserver(Action<Notification> handler, string name, bool unique = false)
        {
            List<Action<Notification>> handlers;
            if (!_observers.TryGetValue(name, out handlers))
            {
                handlers = new List<Action<Notification>>();
                _observers.Add(name, handlers);
            }

            if (unique && handlers.Contains(handler))
            {
                return;
            }

            handlers.Add(handler);
        }

        public void RemoveObserver(Action<Notification> handler, string name)
        {
            List<Action<Notification>> handlers;
            if (_observers.TryGetValue(name, out handlers))
            {
                handlers.Remove(handler);
            }
        }

        public void RemoveAllObservers()
        {
            _observers.Clear();
        }

        /// <summary>
        /// Handlers added or removed while posting take effect from the next post.
        /// </summary>
        public void PostNotification(string name, Notification notification = null)
        {
            List<Action<Notification>> handlers;
            if (!_observers.TryGetValue(name, out handlers))
            {
                return;
            }

            foreach (var handler in handlers.ToArray())
            {
                handler(notification);
            }
        }
    }
}
