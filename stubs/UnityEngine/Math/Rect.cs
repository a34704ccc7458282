// Stand-in for UnityEngine (Unity engine core): Rect. Not Unity's code; written from the game's calls.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Rect : IEquatable<Rect>
    {
        private float m_left;
        private float m_bottom;
        private float m_across;
        private float m_up;

        public Rect(float x, float y, float width, float height)
        {
            m_left = x;
            m_bottom = y;
            m_across = width;
            m_up = height;
        }

        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y)
        {
        }

        public Rect(Rect source) : this(source.m_left, source.m_bottom, source.m_across, source.m_up)
        {
        }

        public float x { readonly get { return m_left; } set { m_left = value; } }
        public float y { readonly get { return m_bottom; } set { m_bottom = value; } }
        public float width { readonly get { return m_across; } set { m_across = value; } }
        public float height { readonly get { return m_up; } set { m_up = value; } }

        public Vector2 position
        {
            readonly get { return new Vector2(m_left, m_bottom); }
            set
            {
                m_left = value.x;
                m_bottom = value.y;
            }
        }

        public Vector2 size
        {
            readonly get { return new Vector2(m_across, m_up); }
            set
            {
                m_across = value.x;
                m_up = value.y;
            }
        }

        public readonly Vector2 center { get { return new Vector2(m_left + m_across / 2f, m_bottom + m_up / 2f); } }

        public float xMin
        {
            readonly get { return m_left; }
            set
            {
                float oldXMax = xMax;
                m_left = value;
                m_across = oldXMax - m_left;
            }
        }

        public float yMin
        {
            readonly get { return m_bottom; }
            set
            {
                float oldYMax = yMax;
                m_bottom = value;
                m_up = oldYMax - m_bottom;
            }
        }

        public float xMax
        {
            readonly get { return m_left + m_across; }
            set { m_across = value - m_left; }
        }

        public float yMax
        {
            readonly get { return m_bottom + m_up; }
            set { m_up = value - m_bottom; }
        }

        public Vector2 min
        {
            readonly get { return new Vector2(xMin, yMin); }
            set
            {
                xMin = value.x;
                yMin = value.y;
            }
        }

        public Vector2 max
        {
            readonly get { return new Vector2(xMax, yMax); }
            set
            {
                xMax = value.x;
                yMax = value.y;
            }
        }

        public readonly bool Contains(Vector2 point)
        {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }

        public readonly bool Contains(Vector3 point)
        {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }

        public readonly bool Overlaps(Rect other)
        {
            return other.xMax > xMin && other.xMin < xMax && other.yMax > yMin && other.yMin < yMax;
        }

        public static bool operator ==(Rect lhs, Rect rhs)
        {
            return lhs.m_left == rhs.m_left && lhs.m_bottom == rhs.m_bottom && lhs.m_across == rhs.m_across && lhs.m_up == rhs.m_up;
        }

        public static bool operator !=(Rect lhs, Rect rhs) { return !(lhs == rhs); }

        public readonly bool Equals(Rect other)
        {
            return m_left.Equals(other.m_left) && m_bottom.Equals(other.m_bottom) && m_across.Equals(other.m_across) && m_up.Equals(other.m_up);
        }

        public override readonly bool Equals(object other) { return other is Rect r && Equals(r); }

        public override readonly int GetHashCode()
        {
            return HashCode.Combine(m_left, m_bottom, m_across, m_up);
        }

        public override readonly string ToString()
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            return "(x:" + m_left.ToString("F2", c) + ", y:" + m_bottom.ToString("F2", c) + ", width:" + m_across.ToString("F2", c) + ", height:" + m_up.ToString("F2", c) + ")";
        }
    }
}
