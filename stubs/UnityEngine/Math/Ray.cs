// Stand-in for UnityEngine (Unity engine core): Ray. Not Unity's code; written from the game's calls.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Ray
    {
        private Vector3 m_Origin;
        private Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin { readonly get { return m_Origin; } set { m_Origin = value; } }
        public Vector3 direction { readonly get { return m_Direction; } set { m_Direction = value.normalized; } }

        public readonly Vector3 GetPoint(float distance) { return m_Origin + m_Direction * distance; }

        public override readonly string ToString() { return "Origin: " + m_Origin + ", Dir: " + m_Direction; }
    }
}
