// Stand-in for the Flurry analytics Unity plugin: records the session, user id, log level and events; nothing is sent.
using System.Collections.Generic;

namespace Analytics
{
    public class Flurry
    {
        public static Flurry Instance { get; } = new Flurry();

        public readonly List<KeyValuePair<string, Dictionary<string, string>>> LoggedEvents = new List<KeyValuePair<string, Dictionary<string, string>>>();

        public string AndroidApiKey { get; private set; }

        public string UserId { get; private set; }

        public LogLevel LogLevel { get; private set; }

        /// <summary>
        /// The iOS key is ignored and no session is started; only the Android key is kept. The
        /// Flurry plugin starts an analytics session here.
        /// </summary>
        public void StartSession(string iOSApiKey, string androidApiKey)
        {
            AndroidApiKey = androidApiKey;
        }

        public void LogUserID(string userId)
        {
            UserId = userId;
        }

        public void SetLogLevel(LogLevel level)
        {
            LogLevel = level;
        }

        public void LogEvent(string eventName, Dictionary<string, string> parameters)
        {
            LoggedEvents.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, parameters));
        }
    }

    public static class FlurryAndroid
    {
        public static bool LogEvents { get; private set; }

        public static void SetLogEvents(bool enabled)
        {
            LogEvents = enabled;
        }
    }

    public enum LogLevel
    {
        None
    }
}
