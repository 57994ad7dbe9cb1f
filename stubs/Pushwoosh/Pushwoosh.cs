// Stand-in for the Pushwoosh Unity plugin: records the settings; registration answers with
// a token made from the device id; a push payload arrives only through a test's own call (Deliver).
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class Pushwoosh
{
    public static string ApplicationCode;
    public static string GcmProjectNumber;

    public static Pushwoosh Instance { get; } = new Pushwoosh();

    public event Action<string> OnRegisteredForPushNotifications;
    public event Action<string> OnFailedToRegisteredForPushNotifications;
    public event Action<string> OnPushNotificationsReceived;

    public void RegisterForPushNotifications()
    {
        var hash = SHA256.HashData(Encoding.UTF8.GetBytes("push:" + SystemInfo.deviceUniqueIdentifier));
        OnRegisteredForPushNotifications?.Invoke(Convert.ToHexString(hash));
    }

    /// <summary>For tests: a push payload as the plugin hands it on.</summary>
    public void Deliver(string payload)
    {
        OnPushNotificationsReceived?.Invoke(payload);
    }
}
