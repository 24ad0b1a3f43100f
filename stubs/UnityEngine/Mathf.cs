// Stand-in for the Unity engine's Mathf and Random (seeded: the same run gives the same numbers after Player.Reset).
using System;

namespace UnityEngine
{
    public static partial class Mathf
    {
        public const float PI = (float)Math.PI;

        public static float Abs(float f) => Math.Abs(f);
        public static float Max(float a, float b) => a > b ? a : b;
        public static float Min(float a, float b) => a < b ? a : b;
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static float Clamp01(float v) => Clamp(v, 0, 1);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float Repeat(float t, float length) => Clamp(t - (float)Math.Floor(t / length) * length, 0, length);

        // Shortest difference between two angles, in (-180, 180].
        public static float DeltaAngle(float current, float target)
        {
            float d = Repeat(target - current, 360f);
            return d > 180f ? d - 360f : d;
        }
    }

    public static class Random
    {
        static System.Random _rng = new System.Random(1);

        // max is exclusive.
        public static int Range(int min, int max) => max > min ? _rng.Next(min, max) : min;

        // Both ends inclusive.
        public static float Range(float min, float max) => min + (float)_rng.NextDouble() * (max - min);

        internal static void Reset() => _rng = new System.Random(1);
    }
}
