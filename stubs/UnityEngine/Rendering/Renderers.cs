// Stand-in for UnityEngine (Unity rendering): renderers, Projector, Light and Sprite as data holders
// (nothing is drawn). Not Unity's code; written from the game's calls.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        bool m_enabled = true;
        Material[] m_materials = new Material[0];
        int m_sortingOrder;
        string m_sortingLayerName = "Default";
        [NonSerialized] bool m_ownMaterials;

        public bool enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        public Material sharedMaterial
        {
            get { return m_materials.Length > 0 ? m_materials[0] : null; }
            set
            {
                if (m_materials.Length == 0)
                    m_materials = new Material[1];
                m_materials[0] = value;
                m_ownMaterials = false;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_materials.Clone(); }
            set
            {
                m_materials = value != null ? (Material[])value.Clone() : new Material[0];
                m_ownMaterials = false;
            }
        }

        // The first read gives this renderer its own copies of its materials (one new material when it has none).
        public Material[] materials
        {
            get
            {
                if (!m_ownMaterials)
                {
                    if (m_materials.Length == 0)
                        m_materials = new Material[] { new Material(Shader.Find("Standard")) };
                    for (int i = 0; i < m_materials.Length; i++)
                    {
                        if (m_materials[i] != null)
                        {
                            Material copy = new Material(m_materials[i]);
                            copy.name = m_materials[i].name + " (Instance)";
                            m_materials[i] = copy;
                        }
                    }
                    m_ownMaterials = true;
                }
                return (Material[])m_materials.Clone();
            }
            set
            {
                sharedMaterials = value;
                m_ownMaterials = true;
            }
        }

        public Material material
        {
            get { return materials[0]; }
            set
            {
                sharedMaterial = value;
                m_ownMaterials = true;
            }
        }

        public int sortingOrder
        {
            get { return m_sortingOrder; }
            set { m_sortingOrder = value; }
        }

        public string sortingLayerName
        {
            get { return m_sortingLayerName; }
            set { m_sortingLayerName = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
        Color m_color = Color.white;

        public Color color
        {
            get { return m_color; }
            set { m_color = value; }
        }
    }

    public sealed class TrailRenderer : Renderer
    {
        bool m_emitting = true;

        public bool emitting
        {
            get { return m_emitting; }
            set { m_emitting = value; }
        }
    }

    /// <summary>
    /// Has none of Unity's projector settings, such as material, field of view or clip planes.
    /// </summary>
    public sealed class Projector : Behaviour
    {
    }

    /// <summary>
    /// Keeps only intensity; Unity's Light also has colour, range, type and shadow settings.
    /// </summary>
    public sealed class Light : Behaviour
    {
        float m_intensity = 1f;

        public float intensity
        {
            get { return m_intensity; }
            set { m_intensity = value; }
        }
    }

    /// <summary>
    /// Has no texture, rect or pivot, unlike Unity's Sprite.
    /// </summary>
    public sealed class Sprite : Object
    {
    }
}
