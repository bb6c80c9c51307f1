// Stand-in for the 2D game engine, which can't be had here: vectors, colours, Mathf and a seedable
// Random. Only the members that src/ and host/ call.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        internal static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        internal static Vector3 Unscale(Vector3 a, Vector3 b) => new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public static int Abs(int v) => Math.Abs(v);
        public static float Abs(float v) => Math.Abs(v);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static float Round(float f) => (float)Math.Round(f);
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
        /// <summary>1 for zero and up, -1 below.</summary>
        public static float Sign(float f) => f >= 0f ? 1f : -1f;
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static int Min(int a, int b) => Math.Min(a, b);
        public static float Min(float a, float b) => Math.Min(a, b);

        /// <summary>
        /// An empty argument list throws IndexOutOfRangeException at values[0] here, in Max and in
        /// Min; Unity's Mathf.Max and Mathf.Min with no values return 0.
        /// </summary>
        public static int Max(params int[] values)
        {
            int m = values[0];
            foreach (int v in values) m = Math.Max(m, v);
            return m;
        }

        public static int Min(params int[] values)
        {
            int m = values[0];
            foreach (int v in values) m = Math.Min(m, v);
            return m;
        }
    }

    /// <summary>A xorshift generator: InitState seeds it, and state saves and puts back the sequence.</summary>
    public static class Random
    {
        public struct State
        {
            internal uint s0, s1, s2, s3;
        }

        public static State state;

        static Random()
        {
            InitState(Environment.TickCount);
        }

        public static void InitState(int seed)
        {
            state.s0 = (uint)seed;
            state.s1 = state.s0 * 1812433253u + 1u;
            state.s2 = state.s1 * 1812433253u + 1u;
            state.s3 = state.s2 * 1812433253u + 1u;
        }

        private static uint Next()
        {
            uint t = state.s0 ^ (state.s0 << 11);
            state.s0 = state.s1;
            state.s1 = state.s2;
            state.s2 = state.s3;
            state.s3 = state.s3 ^ (state.s3 >> 19) ^ t ^ (t >> 8);
            return state.s3;
        }

        /// <summary>From min up to, not including, max.</summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : min + (int)(Next() % (uint)(max - min));
        }
    }
}
