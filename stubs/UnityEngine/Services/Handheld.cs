// Engine stand-in: Handheld (full-screen movies are recorded, not shown). Not Unity's code; only what the game's scripts use.
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Handheld
    {
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            Records.Movie(path);
            return true;
        }

    }
}
