// Stand-in for UnityEngine (Unity physics module): Rigidbody, Collision and their enums. Bodies are
// moved by Physics.StepSimulation. Not Unity's code; written from the game's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2
    }

    public enum RigidbodyInterpolation
    {
        Interpolate = 1
    }

    public enum RigidbodyConstraints
    {
        FreezeRotation = 112
    }

    public class Rigidbody : Component
    {
        internal static readonly List<Rigidbody> s_registry = new List<Rigidbody>();

        bool m_isKinematic;
        RigidbodyInterpolation m_interpolation;
        RigidbodyConstraints m_constraints;
        [NonSerialized] Vector3 m_velocity;
        [NonSerialized] internal Vector3 m_force;

        public Rigidbody()
        {
            s_registry.Add(this);
        }

        public Vector3 velocity
        {
            get { return m_velocity; }
            set { m_velocity = value; }
        }

        public bool isKinematic
        {
            get { return m_isKinematic; }
            set { m_isKinematic = value; }
        }

        public RigidbodyInterpolation interpolation
        {
            get { return m_interpolation; }
            set { m_interpolation = value; }
        }

        public RigidbodyConstraints constraints
        {
            get { return m_constraints; }
            set { m_constraints = value; }
        }

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        // Mass is 1, so impulses and velocity changes add to the velocity alike; forces act over the next step.
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (m_isKinematic)
                return;
            if (mode == ForceMode.Force)
                m_force += force;
            else
                m_velocity += force;
        }

        public void AddForce(Vector3 force)
        {
            AddForce(force, ForceMode.Force);
        }

        /// <summary>
        /// The position is ignored here, so the body gains no spin, unlike Unity, which also
        /// applies torque from the force's offset to the centre of mass.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            AddForce(force, mode);
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position)
        {
            AddForce(force, ForceMode.Force);
        }

        // Pushes away from the explosion (lowered by upwardsModifier), fading linearly to nothing at the radius.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
        {
            Vector3 dir = position - (explosionPosition - new Vector3(0f, upwardsModifier, 0f));
            float dist = dir.magnitude;
            if (explosionRadius > 0f && dist > explosionRadius)
                return;
            float scale = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
            AddForce(dir.normalized * explosionForce * scale, mode);
        }
    }

    public class Collision
    {
        readonly Collider m_collider;
        readonly Rigidbody m_body;

        internal Collision(Collider other, Rigidbody otherBody)
        {
            m_collider = other;
            m_body = otherBody;
        }

        public Collider collider
        {
            get { return m_collider; }
        }

        public GameObject gameObject
        {
            get { return m_body != null ? m_body.gameObject : m_collider.gameObject; }
        }
    }
}
