// Stand-in for UnityEngine (Unity physics module): Collider and its shapes (box, sphere, capsule,
// mesh by its mesh bounds, terrain by its heights). Not Unity's code; written from the game's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        internal static readonly List<Collider> s_registry = new List<Collider>();
        static int s_nextId;

        [NonSerialized] internal readonly int m_id;
        bool m_enabled = true;
        bool m_isTrigger;

        [NonSerialized] int m_shapeEpoch;
        [NonSerialized] int m_bodyEpoch;
        [NonSerialized] internal PhysicsShape m_shape;
        [NonSerialized] Rigidbody m_body;
        [NonSerialized] internal int m_stamp;

        protected Collider()
        {
            m_id = ++s_nextId;
            s_registry.Add(this);
            Physics.s_dirty = true;
        }

        public bool enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        public bool isTrigger
        {
            get { return m_isTrigger; }
            set { m_isTrigger = value; }
        }

        public Bounds bounds
        {
            get
            {
                // The box is built even when the collider is disabled or its object inactive;
                // Unity's bounds are empty in those cases.
                PhysicsShape s = BuildShape();
                Bounds b = new Bounds();
                if (s.kind != PhysicsShape.None)
                    b.SetMinMax(s.min, s.max);
                return b;
            }
        }

        internal abstract PhysicsShape BuildShape();

        // World shape as of the current physics sync (rebuilt once per frame and per fixed step).
        internal ref PhysicsShape Shape()
        {
            if (m_shapeEpoch != Physics.s_epoch)
            {
                m_shape = BuildShape();
                m_shapeEpoch = Physics.s_epoch;
            }
            return ref m_shape;
        }

        internal Rigidbody Body()
        {
            if (m_bodyEpoch != Physics.s_epoch)
            {
                m_body = null;
                for (Transform t = transform; t != null && m_body == null; t = t.parent)
                    m_body = t.GetComponent<Rigidbody>();
                m_bodyEpoch = Physics.s_epoch;
            }
            return m_body != null ? m_body : null;
        }

        internal bool Active
        {
            get { return m_enabled && !m_destroyed && gameObject.activeInHierarchy; }
        }

        internal static float MaxAbs(Vector3 v)
        {
            return Mathf.Max(Mathf.Abs(v.x), Mathf.Max(Mathf.Abs(v.y), Mathf.Abs(v.z)));
        }
    }

    public class BoxCollider : Collider
    {
        Vector3 m_center;
        Vector3 m_size = Vector3.one;

        public Vector3 size
        {
            get { return m_size; }
            set { m_size = value; }
        }

        public Vector3 center
        {
            get { return m_center; }
            set { m_center = value; }
        }

        internal override PhysicsShape BuildShape()
        {
            return LocalBox(transform, m_center, m_size);
        }

        internal static PhysicsShape LocalBox(Transform t, Vector3 center, Vector3 size)
        {
            return PhysicsShape.MakeBox(t.TransformPoint(center), t.rotation, Vector3.Scale(size, t.lossyScale) * 0.5f);
        }
    }

    public class SphereCollider : Collider
    {
        Vector3 m_center;
        float m_radius = 0.5f;

        public float radius
        {
            get { return m_radius; }
            set { m_radius = value; }
        }

        public Vector3 center
        {
            get { return m_center; }
            set { m_center = value; }
        }

        internal override PhysicsShape BuildShape()
        {
            return PhysicsShape.MakeSphere(transform.TransformPoint(m_center), m_radius * MaxAbs(transform.lossyScale));
        }
    }

    public class CapsuleCollider : Collider
    {
        Vector3 m_center;
        float m_radius = 0.5f;
        float m_height = 2f;
        int m_direction = 1;

        public float radius
        {
            get { return m_radius; }
            set { m_radius = value; }
        }

        public Vector3 center
        {
            get { return m_center; }
            set { m_center = value; }
        }

        public float height
        {
            get { return m_height; }
            set { m_height = value; }
        }

        public int direction
        {
            get { return m_direction; }
            set { m_direction = value; }
        }

        internal override PhysicsShape BuildShape()
        {
            Transform t = transform;
            Vector3 scale = t.lossyScale;
            Vector3 local = m_direction == 0 ? Vector3.right : m_direction == 2 ? Vector3.forward : Vector3.up;
            float along = Mathf.Abs(scale[m_direction]);
            scale[m_direction] = 0f;
            float r = m_radius * MaxAbs(scale);
            float half = Mathf.Max(0f, m_height * along * 0.5f - r);
            Vector3 c = t.TransformPoint(m_center);
            Vector3 axis = t.rotation * local * half;
            return PhysicsShape.MakeCapsule(c - axis, c + axis, r);
        }
    }

    public class MeshCollider : Collider
    {
        internal override PhysicsShape BuildShape()
        {
            // The shape comes from the MeshFilter's shared mesh on the same object. Unity's
            // MeshCollider collides with its own sharedMesh, which need not be the filter's.
            MeshFilter filter = GetComponent<MeshFilter>();
            Mesh mesh = filter != null ? filter.sharedMesh : null;
            if (mesh == null)
                return PhysicsShape.Empty();
            Bounds b = mesh.LocalBounds();
            return BoxCollider.LocalBox(transform, b.center, b.size);
        }
    }

    public class TerrainCollider : Collider
    {
        TerrainData m_terrainData;

        public TerrainData terrainData
        {
            get { return m_terrainData; }
            set { m_terrainData = value; }
        }

        internal override PhysicsShape BuildShape()
        {
            TerrainData data = m_terrainData;
            if (data == null)
            {
                Terrain terrain = GetComponent<Terrain>();
                data = terrain != null ? terrain.terrainData : null;
            }
            return PhysicsShape.MakeGround(data, transform.position);
        }
    }
}
