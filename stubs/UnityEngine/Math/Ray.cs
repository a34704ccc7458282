// Stand-in for UnityEngine (Unity engine core): Ray. Not Unity's code; written from the game's calls.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Ray
    {
        private Vector3 m_start;
        private Vector3 m_heading;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_start = origin;
            m_heading = direction.normalized;
        }

        public Vector3 origin { readonly get { return m_start; } set { m_start = value; } }
        public Vector3 direction { readonly get { return m_heading; } set { m_heading = value.normalized; } }

        public override readonly string ToString() { return "Origin: " + m_start + ", Dir: " + m_heading; }
    }
}
