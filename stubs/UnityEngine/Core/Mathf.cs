// Stand-in for UnityEngine's Mathf and Random.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Min, max, abs, rounding and clamping helpers, plus ranges drawn from one locked
    /// System.Random.
    /// </summary>
    public static class Mathf
    {
        public static float Min(float a, float b) { return a < b ? a : b; }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Max(int a, int b) { return a > b ? a : b; }
        public static float Abs(float f) { return Math.Abs(f); }
        public static int Abs(int i) { return Math.Abs(i); }
        public static float Floor(float f) { return (float)Math.Floor(f); }
        public static float Ceil(float f) { return (float)Math.Ceiling(f); }
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
        public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
        public static float Clamp01(float value) { return value < 0f ? 0f : value > 1f ? 1f : value; }
    }

    public static class Random
    {
        static readonly System.Random s_Random = new System.Random();
        static readonly object s_Lock = new object();

        // [min, max): max excluded, like the engine's integer Range.
        public static int Range(int min, int max)
        {
            if (max <= min) return min;
            lock (s_Lock) return s_Random.Next(min, max);
        }

        // Between min and max, like the engine's float Range.
        public static float Range(float min, float max)
        {
            // Excludes max, bar float rounding; Unity's float Range includes it.
            lock (s_Lock) return min + (float)s_Random.NextDouble() * (max - min);
        }
    }
}
