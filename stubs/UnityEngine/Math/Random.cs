// Stand-in for UnityEngine math (Random: xorshift128 seeded like the engine), not the engine.
using System;

namespace UnityEngine
{
    public static class Random
    {
        [Serializable]
        public struct State { internal uint s0, s1, s2, s3; }
        private static State st;
        private static int lastSeed;
        static Random() { InitState(Environment.TickCount); }
        public static void InitState(int seed)
        {
            lastSeed = seed;
            st.s0 = (uint)seed; st.s1 = st.s0 * 1812433253u + 1u; st.s2 = st.s1 * 1812433253u + 1u; st.s3 = st.s2 * 1812433253u + 1u;
        }
        [Obsolete("Deprecated. Use InitState() function or Random.state property instead.")]
        public static int seed { get => lastSeed; set => InitState(value); }
        public static State state { get => st; set => st = value; }
        private static uint Next()
        {
            uint t = st.s0 ^ (st.s0 << 11);
            st.s0 = st.s1; st.s1 = st.s2; st.s2 = st.s3;
            st.s3 = st.s3 ^ (st.s3 >> 19) ^ t ^ (t >> 8);
            return st.s3;
        }
        public static float value => (Next() & 0x7FFFFF) * (1f / 8388607f);
        public static float Range(float min, float max) => min + (max - min) * value;
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (min < max) return min + (int)(Next() % (uint)((long)max - min));
            return min - (int)(Next() % (uint)((long)min - max));
        }
        public static Vector2 insideUnitCircle { get { float a = Range(0f, 2f * Mathf.PI), r = (float)Math.Sqrt(value); return new Vector2((float)Math.Cos(a) * r, (float)Math.Sin(a) * r); } }
        public static Vector3 onUnitSphere
        {
            get { float z = Range(-1f, 1f), a = Range(0f, 2f * Mathf.PI), r = (float)Math.Sqrt(1f - z * z); return new Vector3(r * (float)Math.Cos(a), r * (float)Math.Sin(a), z); }
        }
        public static Vector3 insideUnitSphere => onUnitSphere * (float)Math.Pow(value, 1.0 / 3.0);
        public static Quaternion rotation
        {
            get
            {
                float u1 = value, u2 = Range(0f, 2f * Mathf.PI), u3 = Range(0f, 2f * Mathf.PI);
                float a = (float)Math.Sqrt(1f - u1), b = (float)Math.Sqrt(u1);
                return new Quaternion(a * (float)Math.Sin(u2), a * (float)Math.Cos(u2), b * (float)Math.Sin(u3), b * (float)Math.Cos(u3));
            }
        }
        public static Quaternion rotationUniform => rotation;
        public static Color ColorHSV() => ColorHSV(0f, 1f, 0f, 1f, 0f, 1f, 1f, 1f);
        public static Color ColorHSV(float hMin, float hMax, float sMin, float sMax, float vMin, float vMax, float aMin = 1f, float aMax = 1f)
        {
            Color c = Color.HSVToRGB(Mathf.Lerp(hMin, hMax, value), Mathf.Lerp(sMin, sMax, value), Mathf.Lerp(vMin, vMax, value), true);
            c.a = Mathf.Lerp(aMin, aMax, value);
            return c;
        }
    }
}
