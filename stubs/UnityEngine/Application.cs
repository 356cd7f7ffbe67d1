// Stand-in for UnityEngine.Application, Debug, GUI, Cursor and Random as a Linux player has them.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        LinuxPlayer,
        WebGLPlayer
    }

    public static class Application
    {
        /// <summary>Set by the start, as the player settings hold them.</summary>
        public static string companyName { get; set; } = "DefaultCompany";

        public static string productName { get; set; } = "Game";

        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

        public static string absoluteURL => "";

        public static string persistentDataPath
        {
            get
            {
                string config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
                if (string.IsNullOrEmpty(config)) config = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config");
                string path = Path.Combine(config, "unity3d", companyName, productName);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        /// <summary>
        /// No browser opens here: the address is only printed.
        /// </summary>
        public static void OpenURL(string url)
        {
            Engine.Output.WriteLine("[open url] " + url);
        }

        public static void Quit()
        {
            Engine.Output.WriteLine("[quit]");
            PlayerPrefs.Save();
            Engine.quitRequested = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Output.WriteLine("[log] " + message);

        public static void LogWarning(object message) => Engine.Output.WriteLine("[warning] " + message);

        public static void LogError(object message) => Engine.Output.WriteLine("[error] " + message);
    }

    public static class GUI
    {
        /// <summary>
        /// Nothing is drawn or edited here: the text goes to Engine.guiText without its trailing
        /// newlines and comes back unchanged.
        /// </summary>
        public static string TextArea(Rect position, string text)
        {
            Engine.guiText.Add(text.TrimEnd('\n'));
            return text;
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        internal static void Reset()
        {
            string seed = Environment.GetEnvironmentVariable("UNITY_RANDOM_SEED");
            random = int.TryParse(seed, out int s) ? new System.Random(s) : new System.Random();
        }

        /// <summary>An int from min (inclusive) to max (exclusive); min when max is not above it.</summary>
        public static int Range(int min, int max) => max <= min ? min : random.Next(min, max);

        /// <summary>A float from min to max, both inclusive.</summary>
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }
}
