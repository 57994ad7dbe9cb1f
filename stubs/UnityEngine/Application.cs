// Stand-in for the Unity engine: Application (data folders under UNITY_DATA_PATH), RuntimePlatform, Screen, SystemInfo, Ping.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public class Application
    {
        /// <summary>UNITY_DATA_PATH, else "UnityData" under the working directory.</summary>
        private static string Root
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
                return string.IsNullOrEmpty(root) ? Path.Combine(Directory.GetCurrentDirectory(), "UnityData") : root;
            }
        }

        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');

        public static string persistentDataPath => Directory.CreateDirectory(Path.Combine(Root, "persistent")).FullName;

        public static string temporaryCachePath => Directory.CreateDirectory(Path.Combine(Root, "cache")).FullName;

        public static bool isPlaying => true;

        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

        /// <summary>Opens nothing; the address is kept in EngineLoop.OpenedUrls.</summary>
        public static void OpenURL(string url)
        {
            EngineLoop.OpenUrl(url);
        }
    }

    public sealed class Screen
    {
        /// <summary>
        /// Screen gives a fixed 1920 by 1080 here, unlike Unity, which reports the current size of
        /// the window or display.
        /// </summary>
        public static int width => 1920;

        public static int height => 1080;
    }

    public sealed class SystemInfo
    {
        public static string deviceModel => "PC";

        public static string operatingSystem => RuntimeInformation.OSDescription;

        /// <summary>Made once and kept in a file under persistentDataPath.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "device-id");
                if (!File.Exists(path))
                {
                    File.WriteAllText(path, Guid.NewGuid().ToString("N"));
                }
                return File.ReadAllText(path).Trim();
            }
        }
    }

    public sealed class Ping
    {
        public Ping(string address)
        {
        }

        /// <summary>
        /// isDone never turns true and time stays -1, so this Ping never completes; in Unity,
        /// isDone turns true once a reply arrives and time then holds the round trip in
        /// milliseconds.
        /// </summary>
        public bool isDone => false;

        public int time => -1;
    }
}
