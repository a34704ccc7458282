// Stand-in for UnityEngine (Unity engine core): Vector3. Not Unity's code; written from the game's calls.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Vector3 : IEquatable<Vector3>
    {
        // Lengths and distances under this count as zero (documented: normalizing a shorter vector gives zero, and
        // == holds for vectors closer than this).
        const float Tiny = 1E-05f;

        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Vector3(float x, float y)
        {
            this.x = x;
            this.y = y;
            z = 0f;
        }

        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return x;
                    case 1: return y;
                    case 2: return z;
                    default: throw new IndexOutOfRangeException("Vector3 components are numbered 0 to 2");
                }
            }
            set
            {
                switch (index)
                {
                    case 0: x = value; break;
                    case 1: y = value; break;
                    case 2: z = value; break;
                    default: throw new IndexOutOfRangeException("Vector3 components are numbered 0 to 2");
                }
            }
        }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
        public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
        public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
        public static Vector3 left { get { return new Vector3(-1f, 0f, 0f); } }
        public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
        public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
        public static Vector3 back { get { return new Vector3(0f, 0f, -1f); } }
        public static Vector3 positiveInfinity { get { return new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity); } }
        /// <summary>
        /// Internal here, while Unity's negativeInfinity is public, so code in other assemblies
        /// cannot use this one unless granted access to internals.
        /// </summary>
        internal static Vector3 negativeInfinity { get { return new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity); } }

        public readonly float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
        public readonly float sqrMagnitude { get { return x * x + y * y + z * z; } }
        public readonly Vector3 normalized { get { return Normalize(this); } }

        public void Set(float newX, float newY, float newZ)
        {
            x = newX;
            y = newY;
            z = newZ;
        }

        public void Normalize()
        {
            this = Normalize(this);
        }

        public static Vector3 Normalize(Vector3 value)
        {
            float mag = Magnitude(value);
            return mag > Tiny ? value / mag : zero;
        }

        public static float Magnitude(Vector3 vector) { return vector.magnitude; }
        public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
        public static float Dot(Vector3 lhs, Vector3 rhs) { return lhs.x * rhs.x + lhs.y * rhs.y + lhs.z * rhs.z; }

        public static Vector3 Cross(Vector3 lhs, Vector3 rhs)
        {
            return new Vector3(lhs.y * rhs.z - lhs.z * rhs.y, lhs.z * rhs.x - lhs.x * rhs.z, lhs.x * rhs.y - lhs.y * rhs.x);
        }

        public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        public static Vector3 Min(Vector3 lhs, Vector3 rhs) { return new Vector3(Math.Min(lhs.x, rhs.x), Math.Min(lhs.y, rhs.y), Math.Min(lhs.z, rhs.z)); }
        public static Vector3 Max(Vector3 lhs, Vector3 rhs) { return new Vector3(Math.Max(lhs.x, rhs.x), Math.Max(lhs.y, rhs.y), Math.Max(lhs.z, rhs.z)); }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * Mathf.Clamp01(t); }

        // Straight towards target by at most maxDistanceDelta, never past it; a negative step moves away.
        internal static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            // Internal here, while Unity's MoveTowards is public, so game code in other assemblies
            // cannot call it; RotateTowards uses it for zero-length vectors.
            Vector3 way = target - current;
            float left = way.magnitude;
            if (left == 0f || left <= maxDistanceDelta)
            {
                return target;
            }
            return current + way * (maxDistanceDelta / left);
        }

        // The unsigned angle in degrees (0 to 180) between the two directions; 0 when either is zero.
        public static float Angle(Vector3 from, Vector3 to)
        {
            // Vectors whose lengths multiply to under 1e-15 but are not zero still get their true
            // angle here, while Unity returns 0 for them.
            return (float)Math.Atan2(Cross(from, to).magnitude, Dot(from, to)) * Mathf.Rad2Deg;
        }

        // Angle, negative when the turn from 'from' to 'to' runs clockwise seen from the tip of axis.
        public static float SignedAngle(Vector3 from, Vector3 to, Vector3 axis)
        {
            return Dot(axis, Cross(from, to)) < 0f ? -Angle(from, to) : Angle(from, to);
        }

        // Turns current's direction towards target's by at most maxRadiansDelta (a negative value turns away, as far as
        // the opposite direction) and brings its length towards target's by at most maxMagnitudeDelta.
        public static Vector3 RotateTowards(Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta)
        {
            float fromLength = current.magnitude, toLength = target.magnitude;
            if (fromLength <= Tiny || toLength <= Tiny)
            {
                return MoveTowards(current, target, maxMagnitudeDelta);
            }
            Vector3 heading = current / fromLength;
            float apart = Angle(current, target) * Mathf.Deg2Rad;
            float turn = Mathf.Clamp(maxRadiansDelta, apart - Mathf.PI, apart);
            // The unit direction at right angles to heading in the plane of both vectors, towards target.
            Vector3 side = Normalize(target / toLength - heading * Dot(heading, target / toLength));
            if (side == zero)
            {
                side = Normalize(Cross(heading, Math.Abs(heading.y) < 0.9f ? up : right));
            }
            Vector3 turned = heading * (float)Math.Cos(turn) + side * (float)Math.Sin(turn);
            return turned * Mathf.MoveTowards(fromLength, toLength, maxMagnitudeDelta);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

        public static bool operator ==(Vector3 lhs, Vector3 rhs) { return (lhs - rhs).sqrMagnitude < Tiny * Tiny; }

        public static bool operator !=(Vector3 lhs, Vector3 rhs) { return !(lhs == rhs); }

        public readonly bool Equals(Vector3 other) { return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z); }
        public override readonly bool Equals(object other) { return other is Vector3 v && Equals(v); }
        public override readonly int GetHashCode() { return HashCode.Combine(x, y, z); }

        public override readonly string ToString() { return ToString("F2"); }

        public readonly string ToString(string format)
        {
            // A null or empty format goes straight to float.ToString and gives the general number
            // format here, while Unity falls back to F2.
            CultureInfo c = CultureInfo.InvariantCulture;
            return "(" + x.ToString(format, c) + ", " + y.ToString(format, c) + ", " + z.ToString(format, c) + ")";
        }
    }
}
