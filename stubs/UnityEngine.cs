// Stand-in for the Unity engine: the few UnityEngine types that the mod uses, not Unity's code.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0, 0);

        public static Vector2 operator *(Vector2 v, float f) => new Vector2(v.x * f, v.y * f);

        public static float Distance(Vector2 a, Vector2 b) => (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color red => new Color(1, 0, 0);
    }

    public enum KeyCode
    {
        None, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    public static class Mathf
    {
        public static float Clamp01(float value) => Math.Max(0f, Math.Min(1f, value));
    }

    public static class Input
    {
        // The key that the host holds down.
        public static KeyCode held;

        /// <summary>
        /// Unity reports every key the keyboard holds down; here only the one key in held counts,
        /// and None never does.
        /// </summary>
        public static bool GetKey(KeyCode key) => key != KeyCode.None && key == held;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }
}
