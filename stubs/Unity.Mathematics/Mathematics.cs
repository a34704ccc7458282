// Stand-in for Unity.Mathematics: float3 (with its implicit conversions to and from UnityEngine.Vector3) and the
// math functions the game calls. No Unity.Mathematics.Random: it would make UnityEngine.Random ambiguous in files
// importing both. Not Unity's code; written from the game's calls.
using System;

namespace Unity.Mathematics
{
    [Serializable]
    public struct float3
    {
        public float x;
        public float y;
        public float z;

        public float3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static float3 operator -(float3 lhs, float3 rhs)
        {
            return new float3(lhs.x - rhs.x, lhs.y - rhs.y, lhs.z - rhs.z);
        }

        public static float3 operator *(float3 lhs, float rhs)
        {
            return new float3(lhs.x * rhs, lhs.y * rhs, lhs.z * rhs);
        }

        public static implicit operator UnityEngine.Vector3(float3 v)
        {
            return new UnityEngine.Vector3(v.x, v.y, v.z);
        }

        public static implicit operator float3(UnityEngine.Vector3 v)
        {
            return new float3(v.x, v.y, v.z);
        }
    }

    public static class math
    {
        public static float length(float3 x)
        {
            return MathF.Sqrt(x.x * x.x + x.y * x.y + x.z * x.z);
        }

        public static float abs(float x)
        {
            return Math.Abs(x);
        }

        public static float sqrt(float x)
        {
            return MathF.Sqrt(x);
        }

        // As in Unity.Mathematics, a zero vector gives NaN components.
        public static float3 normalize(float3 x)
        {
            return x * (1f / length(x));
        }
    }
}
