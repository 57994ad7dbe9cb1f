// Stand-in for the Pushwoosh Unity plugin: records the settings and registration request; with no push server reachable, registration fails.
using System;

public class Pushwoosh
{
    public static string ApplicationCode;
    public static string GcmProjectNumber;

    public static Pushwoosh Instance { get; } = new Pushwoosh();

    public event Action<string> OnRegisteredForPushNotifications;
    public event Action<string> OnFailedToRegisteredForPushNotifications;
    public event Action<string> OnPushNotificationsReceived;

    public int RegisterRequests { get; private set; }

    public void RegisterForPushNotifications()
    {
        RegisterRequests++;
        OnFailedToRegisteredForPushNotifications?.Invoke("Push server unreachable");
    }
}
