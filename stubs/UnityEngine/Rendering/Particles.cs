// Stand-in for UnityEngine (Unity particle system module): ParticleSystem with its module views,
// MinMaxCurve/MinMaxGradient and Gradient, as data holders with a play state over time (no particles
// are simulated). Not Unity's code; written from the game's calls and Unity's documentation.
using System;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        // Unity's defaults: plays on awake, loops, lasts 5 s, particles live 5 s.
        const float Duration = 5f;

        bool m_loop = true;
        float m_startLifetime = 5f;
        bool m_emissionEnabled = true;
        Mesh m_shapeMesh;
        MeshRenderer m_shapeMeshRenderer;
        float m_shapeRadius = 1f;
        Vector3 m_shapeScale = Vector3.one;
        Gradient m_colorOverLifetime;
        [NonSerialized] float m_playTime;
        [NonSerialized] float m_stopTime = float.PositiveInfinity;

        public ParticleSystem()
        {
            m_playTime = Time.time;
        }

        public bool loop
        {
            get { return m_loop; }
            set { m_loop = value; }
        }

        // Stopped once emission has ended (on Stop, or after the duration when not looping) and the
        // last particles have lived out their lifetime.
        public bool isStopped
        {
            get
            {
                // The duration here is always the fixed 5 s constant, while Unity lets it be
                // changed through the main module.
                float end = m_loop ? m_stopTime : Mathf.Min(m_stopTime, m_playTime + Duration);
                return Time.time >= end + m_startLifetime;
            }
        }

        public void Play()
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
            {
                ps.m_playTime = Time.time;
                ps.m_stopTime = float.PositiveInfinity;
            }
        }

        public void Stop()
        {
            Stop(true);
        }

        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem ps in withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this })
                ps.m_stopTime = Mathf.Min(ps.m_stopTime, Time.time);
        }

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        public ShapeModule shape
        {
            get { return new ShapeModule(this); }
        }

        public ColorOverLifetimeModule colorOverLifetime
        {
            get { return new ColorOverLifetimeModule(this); }
        }

        public struct MainModule
        {
            readonly ParticleSystem m_system;

            internal MainModule(ParticleSystem system)
            {
                m_system = system;
            }

            public MinMaxCurve startLifetime
            {
                // Only constantMax is stored, so a range between two constants or a curve is
                // reduced to its upper constant, unlike Unity, which keeps the whole MinMaxCurve.
                get { return new MinMaxCurve { constantMax = m_system.m_startLifetime }; }
                set { m_system.m_startLifetime = value.constantMax; }
            }

            public bool loop
            {
                get { return m_system.m_loop; }
                set { m_system.m_loop = value; }
            }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem m_system;

            internal EmissionModule(ParticleSystem system)
            {
                m_system = system;
            }

            public bool enabled
            {
                get { return m_system.m_emissionEnabled; }
                set { m_system.m_emissionEnabled = value; }
            }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem m_system;

            internal ShapeModule(ParticleSystem system)
            {
                m_system = system;
            }

            public Mesh mesh
            {
                get { return m_system.m_shapeMesh; }
                set { m_system.m_shapeMesh = value; }
            }

            public MeshRenderer meshRenderer
            {
                get { return m_system.m_shapeMeshRenderer; }
                set { m_system.m_shapeMeshRenderer = value; }
            }

            public float radius
            {
                get { return m_system.m_shapeRadius; }
                set { m_system.m_shapeRadius = value; }
            }

            public Vector3 scale
            {
                get { return m_system.m_shapeScale; }
                set { m_system.m_shapeScale = value; }
            }
        }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem m_system;

            internal ColorOverLifetimeModule(ParticleSystem system)
            {
                m_system = system;
            }

            public MinMaxGradient color
            {
                get { return m_system.m_colorOverLifetime; }
                set { m_system.m_colorOverLifetime = value.m_gradient; }
            }
        }

        public struct MinMaxCurve
        {
            public float constantMax { get; set; }
        }

        public struct MinMaxGradient
        {
            internal Gradient m_gradient;

            public static implicit operator MinMaxGradient(Gradient gradient)
            {
                return new MinMaxGradient { m_gradient = gradient };
            }
        }
    }

    public class Gradient
    {
        GradientColorKey[] m_colorKeys = new GradientColorKey[0];
        GradientAlphaKey[] m_alphaKeys = new GradientAlphaKey[0];

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            m_colorKeys = colorKeys;
            m_alphaKeys = alphaKeys;
        }
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }
}
