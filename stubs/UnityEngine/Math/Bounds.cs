// Stand-in for UnityEngine (Unity engine core): Bounds (axis-aligned box). Not Unity's code; written from the game's calls.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Bounds : IEquatable<Bounds>
    {
        private Vector3 m_middle;
        private Vector3 m_half;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_middle = center;
            m_half = size * 0.5f;
        }

        public Vector3 center { readonly get { return m_middle; } set { m_middle = value; } }
        public Vector3 extents { readonly get { return m_half; } set { m_half = value; } }
        public Vector3 size { readonly get { return m_half * 2f; } set { m_half = value * 0.5f; } }
        public Vector3 min { readonly get { return m_middle - m_half; } set { SetMinMax(value, max); } }
        public Vector3 max { readonly get { return m_middle + m_half; } set { SetMinMax(min, value); } }

        /// <summary>
        /// This method is internal in this stub, whereas Unity's Bounds.SetMinMax is public, so
        /// game code cannot call it here. Only the min and max setters use it.
        /// </summary>
        internal void SetMinMax(Vector3 min, Vector3 max)
        {
            m_half = (max - min) * 0.5f;
            m_middle = min + m_half;
        }

        public readonly bool Contains(Vector3 point)
        {
            Vector3 lo = min, hi = max;
            return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
        }

        // Two boxes overlap when their ranges overlap on every axis (touching counts).
        public readonly bool Intersects(Bounds other)
        {
            Vector3 lo = min, hi = max, otherLo = other.min, otherHi = other.max;
            return lo.x <= otherHi.x && hi.x >= otherLo.x && lo.y <= otherHi.y && hi.y >= otherLo.y && lo.z <= otherHi.z && hi.z >= otherLo.z;
        }

        public readonly bool IntersectRay(Ray ray)
        {
            float distance;
            return IntersectRay(ray, out distance);
        }

        // Slab test; distance is the entry distance along the ray (negative when the origin is inside), 0 on a miss.
        public readonly bool IntersectRay(Ray ray, out float distance)
        {
            Vector3 o = ray.origin, d = ray.direction, lo = min, hi = max;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1E-12f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i])
                    {
                        distance = 0f;
                        return false;
                    }
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i];
                float t2 = (hi[i] - o[i]) / d[i];
                if (t1 > t2)
                {
                    float t = t1;
                    t1 = t2;
                    t2 = t;
                }
                tMin = Math.Max(tMin, t1);
                tMax = Math.Min(tMax, t2);
            }
            if (tMax < tMin || tMax < 0f)
            {
                distance = 0f;
                return false;
            }
            distance = tMin;
            return true;
        }

        public static bool operator ==(Bounds lhs, Bounds rhs) { return lhs.m_middle == rhs.m_middle && lhs.m_half == rhs.m_half; }
        public static bool operator !=(Bounds lhs, Bounds rhs) { return !(lhs == rhs); }

        public readonly bool Equals(Bounds other) { return m_middle.Equals(other.m_middle) && m_half.Equals(other.m_half); }
        public override readonly bool Equals(object other) { return other is Bounds b && Equals(b); }
        public override readonly int GetHashCode() { return HashCode.Combine(m_middle, m_half); }
        public override readonly string ToString() { return "Center: " + m_middle + ", Extents: " + m_half; }
    }
}
