namespace NotificationScripts
{
    /// <summary>
    /// The application-wide observer centre. It lives outside any scene, so only RemoveAllObservers
    /// clears it.
    /// </summary>
    public class NotificationCenter : ObjectNotificationManager
    {
        private static NotificationCenter _instance;

        public static NotificationCenter Instance
        {
            get { return _instance ?? (_instance = new NotificationCenter()); }
        }
    }
}
