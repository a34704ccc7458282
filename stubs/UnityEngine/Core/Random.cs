// Stand-in for UnityEngine (Unity engine core): Random, on System.Random with the host's seed. Not Unity's code;
// written from the game's calls.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_random = new System.Random(0);

        internal static void Seed(int seed) { s_random = new System.Random(seed); }

        public static float value { get { return (float)s_random.NextDouble(); } }

        public static float Range(float minInclusive, float maxInclusive) { return minInclusive + (maxInclusive - minInclusive) * value; }

        // maxExclusive is left out, also when it is the smaller of the two.
        public static int Range(int minInclusive, int maxExclusive)
        {
            return minInclusive <= maxExclusive ? s_random.Next(minInclusive, maxExclusive) : minInclusive - s_random.Next(minInclusive - maxExclusive);
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = s_random.NextDouble() * 2.0 * Math.PI, radius = Math.Sqrt(s_random.NextDouble());
                return new Vector2((float)(radius * Math.Cos(angle)), (float)(radius * Math.Sin(angle)));
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                double height = s_random.NextDouble() * 2.0 - 1.0, angle = s_random.NextDouble() * 2.0 * Math.PI, radius = Math.Sqrt(1.0 - height * height);
                return new Vector3((float)(radius * Math.Cos(angle)), (float)(radius * Math.Sin(angle)), (float)height);
            }
        }

        public static Vector3 insideUnitSphere { get { return onUnitSphere * (float)Math.Cbrt(s_random.NextDouble()); } }
    }
}
