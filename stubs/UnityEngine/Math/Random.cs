// Stand-in for UnityEngine.Random: a deterministic xorshift generator; the host seeds it with InitState.
namespace UnityEngine
{
    public static class Random
    {
        private static uint s_X, s_Y, s_Z, s_W;

        static Random() { InitState(0); }

        public static void InitState(int seed)
        {
            ulong z = (uint)seed;
            s_X = Mix(ref z); s_Y = Mix(ref z); s_Z = Mix(ref z); s_W = Mix(ref z);
            if ((s_X | s_Y | s_Z | s_W) == 0) s_W = 1;
        }

        // SplitMix64 step, to spread a small seed over the whole state.
        private static uint Mix(ref ulong z)
        {
            ulong r = z += 0x9E3779B97F4A7C15UL;
            r = (r ^ (r >> 30)) * 0xBF58476D1CE4E5B9UL;
            r = (r ^ (r >> 27)) * 0x94D049BB133111EBUL;
            return (uint)((r ^ (r >> 31)) >> 32);
        }

        private static uint Next()
        {
            uint t = s_X ^ (s_X << 11);
            s_X = s_Y; s_Y = s_Z; s_Z = s_W;
            s_W = s_W ^ (s_W >> 19) ^ t ^ (t >> 8);
            return s_W;
        }

        /// <summary>A number in 0..1, both ends included.</summary>
        public static float value { get { return (Next() >> 9) / 8388607f; } }

        /// <summary>A number in min..max, both ends included.</summary>
        public static float Range(float min, float max) { return min + (max - min) * value; }

        /// <summary>An integer from min up to but not including max (min when they are equal).</summary>
        public static int Range(int min, int max)
        {
            long span = (long)max - min;
            if (span == 0) return min;
            long step = (long)(Next() % (ulong)System.Math.Abs(span));
            return (int)(span > 0 ? min + step : min - step);
        }
    }
}
