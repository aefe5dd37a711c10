// Part of this project's stand-in for Unity, written from the scripts' calls: Mathf and Random.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = 3.14159274f;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;

        public static float Abs(float f) { return Math.Abs(f); }
        public static int Abs(int i) { return Math.Abs(i); }
        public static float Min(float a, float b) { return a < b ? a : b; }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Max(int a, int b) { return a > b ? a : b; }
        public static float Asin(float f) { return (float)Math.Asin(f); }

        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : value > max ? max : value;
        }
        public static int Clamp(int value, int min, int max)
        {
            return value < min ? min : value > max ? max : value;
        }
        public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }

        // Clamps t to [0, 1], as Unity does.
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
    }

    public static class Random
    {
        static System.Random sRandom = new System.Random();

        public static void InitState(int seed) { sRandom = new System.Random(seed); }

        // min inclusive, max exclusive; max <= min gives a value in (max, min], as in Unity.
        public static int Range(int min, int max)
        {
            if (max > min) return sRandom.Next(min, max);
            if (max == min) return min;
            return max + 1 + sRandom.Next(min - max);
        }

        // Both ends inclusive.
        public static float Range(float min, float max)
        {
            return min + (max - min) * (sRandom.Next(0x1000001) / (float)0x1000000);
        }
    }
}
