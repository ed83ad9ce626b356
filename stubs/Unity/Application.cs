// Stand-in for Unity's UnityEngine.Application.
using System;
using System.IO;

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
    }
}
