// Stand-in for UnityEngine (Unity engine core): Vector2Int. Not Unity's code; written from the game's calls.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Vector2Int : IEquatable<Vector2Int>
    {
        private int m_col;
        private int m_row;

        public Vector2Int(int x, int y)
        {
            m_col = x;
            m_row = y;
        }

        public int x { readonly get { return m_col; } set { m_col = value; } }
        public int y { readonly get { return m_row; } set { m_row = value; } }

        public static Vector2Int zero { get { return new Vector2Int(0, 0); } }

        public void Set(int x, int y)
        {
            m_col = x;
            m_row = y;
        }

        public static float Distance(Vector2Int a, Vector2Int b)
        {
            float dx = a.x - b.x;
            float dy = a.y - b.y;
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }

        public static Vector2Int operator +(Vector2Int a, Vector2Int b) { return new Vector2Int(a.x + b.x, a.y + b.y); }
        public static Vector2Int operator -(Vector2Int a, Vector2Int b) { return new Vector2Int(a.x - b.x, a.y - b.y); }
        public static bool operator ==(Vector2Int lhs, Vector2Int rhs) { return lhs.x == rhs.x && lhs.y == rhs.y; }
        public static bool operator !=(Vector2Int lhs, Vector2Int rhs) { return !(lhs == rhs); }

        public readonly bool Equals(Vector2Int other) { return m_col == other.m_col && m_row == other.m_row; }
        public override readonly bool Equals(object other) { return other is Vector2Int v && Equals(v); }
        public override readonly int GetHashCode() { return HashCode.Combine(m_col, m_row); }
        public override readonly string ToString() { return "(" + m_col + ", " + m_row + ")"; }
    }
}
