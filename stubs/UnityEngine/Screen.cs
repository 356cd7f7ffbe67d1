// Stand-in for UnityEngine.Screen: a 1920x1080 window; the chosen resolution and full screen are kept in
// PlayerPrefs, as Unity's standalone player keeps them.
namespace UnityEngine
{
    public static class Screen
    {
        const string WidthKey = "Screenmanager Resolution Width";
        const string HeightKey = "Screenmanager Resolution Height";
        const string FullscreenKey = "Screenmanager Fullscreen mode";

        static readonly Resolution[] common =
        {
            new Resolution { width = 1024, height = 768 },
            new Resolution { width = 1280, height = 720 },
            new Resolution { width = 1366, height = 768 },
            new Resolution { width = 1600, height = 900 },
            new Resolution { width = 1680, height = 1050 },
            new Resolution { width = 1920, height = 1080 },
            new Resolution { width = 2560, height = 1440 },
        };

        static bool loaded;
        static int w, h;
        static bool full;

        internal static void Reset() => loaded = false;

        static void Load()
        {
            if (loaded) return;
            loaded = true;
            w = PlayerPrefs.GetInt(WidthKey, 1920);
            h = PlayerPrefs.GetInt(HeightKey, 1080);
            full = PlayerPrefs.GetInt(FullscreenKey, 1) == 1;
        }

        public static int width
        {
            get
            {
                Load();
                return w;
            }
        }

        public static int height
        {
            get
            {
                Load();
                return h;
            }
        }

        public static bool fullScreen
        {
            get
            {
                Load();
                return full;
            }
            set => SetResolution(width, height, value);
        }

        /// <summary>
        /// This is a fixed list, unlike Unity, which lists the modes the monitor supports.
        /// </summary>
        public static Resolution[] resolutions => (Resolution[])common.Clone();

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Load();
            // The new size applies at once, unlike Unity, where the switch happens when the
            // current frame ends.
            w = width;
            h = height;
            full = fullscreen;
            PlayerPrefs.SetInt(WidthKey, width);
            PlayerPrefs.SetInt(HeightKey, height);
            PlayerPrefs.SetInt(FullscreenKey, fullscreen ? 1 : 0);
        }
    }
}
