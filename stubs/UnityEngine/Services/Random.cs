// Engine stand-in: UnityEngine.Random (seedable, deterministic xorshift). Not Unity's code; only what the game's scripts use.
namespace UnityEngine
{
    /// <summary>
    /// Sequences are fixed per seed. The static constructor and Reset always start from the same
    /// seed, while Unity picks a fresh seed at startup.
    /// </summary>
    public static class Random
    {
        const int DefaultSeed = 12345;
        static int s_seed;
        static uint s_x, s_y, s_z, s_w;

        static Random()
        {
            InitState(DefaultSeed);
        }

        public static int seed
        {
            get { return s_seed; }
            set { InitState(value); }
        }

        public static void InitState(int seed)
        {
            s_seed = seed;
            s_x = (uint)seed;
            s_y = s_x * 1812433253u + 1u;
            s_z = s_y * 1812433253u + 1u;
            s_w = s_z * 1812433253u + 1u;
            if ((s_x | s_y | s_z | s_w) == 0)
            {
                s_w = 1;
            }
        }

        static uint Next()
        {
            uint t = s_x ^ (s_x << 11);
            s_x = s_y;
            s_y = s_z;
            s_z = s_w;
            s_w = s_w ^ (s_w >> 19) ^ t ^ (t >> 8);
            return s_w;
        }

        // 0..1 inclusive.
        public static float value { get { return (Next() & 0x7FFFFF) / (float)0x7FFFFF; } }

        // Max inclusive.
        public static float Range(float min, float max) { return min + (max - min) * value; }

        // Max exclusive.
        public static int Range(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            return min + (int)(Next() % (uint)(max - min));
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float a = Range(0f, 2f * Mathf.PI);
                float r = Mathf.Sqrt(value);
                return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r);
            }
        }

        internal static void Reset() { InitState(DefaultSeed); }
    }
}
