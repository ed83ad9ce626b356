// Stand-in for Unity's UnityEngine.Application (an Android player), RuntimePlatform and SystemInfo.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class Application
    {
        static string dataPath;

        // Where the game's files (PlayerPrefs.json among them) are kept: the setting IDLEDEFENSE_DATA,
        // else a folder of the user's; a host or test may set its own.
        public static string persistentDataPath
        {
            get => dataPath ??= Environment.GetEnvironmentVariable("IDLEDEFENSE_DATA")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "IdleDefense");
            set => dataPath = value;
        }

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            var handlers = logMessageReceived;
            handlers?.Invoke(condition, stackTrace ?? Environment.StackTrace, type);
        }

        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string version { get; set; } = "1.0";
        public static string identifier { get; set; } = "com.semiheroes.idledefense";
        public static int targetFrameRate { get; set; } = -1;
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
        public static void Quit() => EngineLoop.QuitRequested = true;
    }

    public enum RuntimePlatform { OSXEditor = 0, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class SystemInfo
    {
        // Stable for a data folder (and so for its prefs file): derived from persistentDataPath.
        public static string deviceUniqueIdentifier =>
            Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(Application.persistentDataPath))).ToLowerInvariant();
        public static string deviceModel => "Stand-in device";
        public static string operatingSystem => "Android OS (stand-in)";
    }
}
