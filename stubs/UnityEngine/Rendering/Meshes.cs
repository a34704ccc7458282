// Stand-in for UnityEngine (Unity rendering): Mesh data, MeshFilter and CombineInstance. Not Unity's
// code; written from the game's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] m_vertices = new Vector3[0];
        Vector2[] m_uv = new Vector2[0];
        int[] m_triangles = new int[0];

        public Vector3[] vertices
        {
            get { return (Vector3[])m_vertices.Clone(); }
            set { m_vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])m_uv.Clone(); }
            set { m_uv = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
        }

        public int[] triangles
        {
            get { return (int[])m_triangles.Clone(); }
            // Indices are not checked against the vertex count, unlike Unity, which rejects a
            // triangle array that refers to vertices past the end.
            set { m_triangles = value != null ? (int[])value.Clone() : new int[0]; }
        }

        public int vertexCount
        {
            get { return m_vertices.Length; }
        }

        public void CombineMeshes(CombineInstance[] combine)
        {
            CombineMeshes(combine, true);
        }

        // Appends every source mesh, its vertices moved by the instance's matrix, into this one.
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes)
        {
            // mergeSubMeshes is ignored and the result is always one list of triangles, unlike
            // Unity, where false gives each instance its own submesh.
            List<Vector3> vertices = new List<Vector3>();
            List<Vector2> uv = new List<Vector2>();
            List<int> triangles = new List<int>();
            foreach (CombineInstance instance in combine)
            {
                Mesh mesh = instance.mesh;
                if (mesh == null)
                    continue;
                int offset = vertices.Count;
                foreach (Vector3 v in mesh.m_vertices)
                    vertices.Add(instance.transform.MultiplyPoint(v));
                for (int i = 0; i < mesh.m_vertices.Length; i++)
                    uv.Add(i < mesh.m_uv.Length ? mesh.m_uv[i] : Vector2.zero);
                foreach (int t in mesh.m_triangles)
                    triangles.Add(t + offset);
            }
            m_vertices = vertices.ToArray();
            m_uv = uv.ToArray();
            m_triangles = triangles.ToArray();
        }

        internal Mesh Copy()
        {
            Mesh copy = new Mesh { m_vertices = m_vertices, m_uv = m_uv, m_triangles = m_triangles };
            copy.name = name + " Instance";
            return copy;
        }

        internal Bounds LocalBounds()
        {
            Bounds b = new Bounds();
            if (m_vertices.Length == 0)
                return b;
            Vector3 min = m_vertices[0], max = m_vertices[0];
            foreach (Vector3 v in m_vertices)
            {
                min = Vector3.Min(min, v);
                max = Vector3.Max(max, v);
            }
            b.SetMinMax(min, max);
            return b;
        }
    }

    public sealed class MeshFilter : Component
    {
        Mesh m_mesh;
        [NonSerialized] bool m_ownMesh;

        public Mesh sharedMesh
        {
            get { return m_mesh; }
            set
            {
                m_mesh = value;
                m_ownMesh = false;
            }
        }

        // The first read gives this filter its own copy of the shared mesh (or a new empty mesh).
        public Mesh mesh
        {
            get
            {
                if (!m_ownMesh)
                {
                    m_mesh = m_mesh != null ? m_mesh.Copy() : new Mesh();
                    m_ownMesh = true;
                }
                return m_mesh;
            }
            set
            {
                m_mesh = value;
                m_ownMesh = true;
            }
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }
}
