/*
 * Adapter that sends analytics events to the Flurry singleton; Init applies the configured log
 * settings, then opens a session and tags it with the device id.
 */
using System.Collections.Generic;
using Analytics;

public class FlurryAnalyticTracker : IAnalyticTracker
{
    public void LogEvent(string eventName, Dictionary<string, string> parameters)
    {
        Flurry.Instance.LogEvent(eventName, parameters);
    }

    public void Init()
    {
        ApplicationEntity.FlurrySettings flurrysettings = ApplicationEntity.Flurry;
        if (flurrysettings != null)
        {
            // Android event logging stays on for every log level except None.
            bool enable = flurrysettings.LogLevel != LogLevel.None;
            FlurryAndroid.SetLogEvents(enable);

            if (Flurry.Instance != null)
            {
                Flurry.Instance.SetLogLevel(flurrysettings.LogLevel);
            }
        }

        // Without a Flurry instance, no session is started and no user is logged.
        if (Flurry.Instance == null)
            return;

        Flurry.Instance.StartSession("YOUR_FLURRY_IOS_API_KEY", "YOUR_FLURRY_ANDROID_API_KEY");
        Flurry.Instance.LogUserID(PlayFabLoginManager.GetDeviceId());
    }
}
