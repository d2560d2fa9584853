// Engine stand-in: Screen (size set by the host). Not Unity's code; only what the game's scripts use.
namespace UnityEngine
{
    /// <summary>
    /// The size defaults to 960 by 640 and the refresh rate is always 60, whatever the host
    /// machine.
    /// </summary>
    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;
    }

    public static class Screen
    {
        internal static int s_width = 960;
        internal static int s_height = 640;

        public static int width { get { return s_width; } }
        public static int height { get { return s_height; } }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeRight;

        public static Resolution currentResolution
        {
            get { return new Resolution { width = s_width, height = s_height, refreshRate = 60 }; }
        }

        internal static void Reset()
        {
            s_width = 960;
            s_height = 640;
            orientation = ScreenOrientation.LandscapeRight;
        }
    }
}
