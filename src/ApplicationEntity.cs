/*
 * Exposes application, environment, Pushwoosh and Flurry settings through static properties that
 * all read one Values object. That object is deserialized from the "ApplicationEntity" text
 * resource on first access. When the resource is missing, a default Values is used instead, whose
 * sections hold default field values.
 */
using Analytics;
using UnityEngine;

public static class ApplicationEntity
{
    private const string kSettingsResource = "ApplicationEntity";

    public class ApplicationSettings
    {
        public int AppVersion;
        public bool UseOnlyLocalData;
        public string BundleVersion;
        public string BundleBuildNumber;
        public string BuildVersion;
    }

    public class EnvironmentSettings
    {
        public string GameID;
        public string BackendUrl;
    }

    public class PushwooshSettings
    {
        public string ApplicationCode;
        public string GcmProjectNumber;
    }

    public class FlurrySettings
    {
        public LogLevel LogLevel;
    }

    private class Values
    {
        public ApplicationSettings Settings = new ApplicationSettings();
        public RuntimePlatform Platform;
        public EnvironmentSettings Environment = new EnvironmentSettings();
        public PushwooshSettings Pushwoosh = new PushwooshSettings();
        /// <summary>
        /// Unlike the other sections, Flurry has no initializer, so with no settings resource the
        /// Flurry property returns null.
        /// </summary>
        public FlurrySettings Flurry;
    }

    private static Values _values;

    private static Values Current
    {
        get
        {
            // The first access loads and caches the values, and every later access reuses them for
            // the rest of the run.
            if (_values == null)
            {
                var asset = Resources.Load<TextAsset>(kSettingsResource);
                _values = asset != null
                    ? Core.Serialization.Serialization.Serializer.DeSerializeFromString<Values>(asset.text)
                    : new Values();
            }
            return _values;
        }
    }

    public static ApplicationSettings Settings
    {
        get { return Current.Settings; }
    }

    public static RuntimePlatform Platform
    {
        get { return Current.Platform; }
    }

    public static EnvironmentSettings Environment
    {
        get { return Current.Environment; }
    }

    public static PushwooshSettings Pushwoosh
    {
        get { return Current.Pushwoosh; }
    }

    public static FlurrySettings Flurry
    {
        get { return Current.Flurry; }
    }
}
