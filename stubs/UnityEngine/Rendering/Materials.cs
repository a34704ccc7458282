// Stand-in for UnityEngine (Unity rendering): Shader, Material and MaterialPropertyBlock as property
// holders, Graphics.Blit as a pixel copy and GL as no-ops (nothing is drawn). Not Unity's code;
// written from the game's calls.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

        // Every name resolves: the stand-in has no shader files to miss.
        public static Shader Find(string name)
        {
            Shader shader;
            if (!s_shaders.TryGetValue(name, out shader) || shader == null)
            {
                shader = new Shader();
                shader.name = name;
                s_shaders[name] = shader;
            }
            return shader;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_properties = new Dictionary<string, object>();

        /// <summary>
        /// The shader argument is ignored and no shader is kept, unlike Unity, where the material
        /// takes that shader and starts from its default property values.
        /// </summary>
        public Material(Shader shader)
        {
        }

        public Material(Material source)
        {
            name = source.name;
            foreach (KeyValuePair<string, object> pair in source.m_properties)
                m_properties[pair.Key] = pair.Value;
        }

        T Get<T>(string key, T fallback)
        {
            object value;
            return m_properties.TryGetValue(key, out value) ? (T)value : fallback;
        }

        public void SetFloat(string name, float value)
        {
            m_properties[name] = value;
        }

        public float GetFloat(string name)
        {
            return Get(name, 0f);
        }

        public void SetColor(string name, Color value)
        {
            m_properties[name] = value;
        }

        public void SetVector(string name, Vector4 value)
        {
            m_properties[name] = value;
        }

        public void SetTexture(string name, Texture value)
        {
            m_properties[name] = value;
        }

        public Texture GetTexture(string name)
        {
            return Get<Texture>(name, null);
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public Vector2 GetTextureScale(string name)
        {
            return Get(name + "#scale", Vector2.one);
        }

        public void SetTextureScale(string name, Vector2 value)
        {
            m_properties[name + "#scale"] = value;
        }

        public Vector2 GetTextureOffset(string name)
        {
            return Get(name + "#offset", Vector2.zero);
        }

        public void SetTextureOffset(string name, Vector2 value)
        {
            m_properties[name + "#offset"] = value;
        }

        /// <summary>
        /// Always true whatever the pass index, unlike Unity, which gives false when the pass
        /// cannot be set.
        /// </summary>
        public bool SetPass(int pass)
        {
            return true;
        }
    }

    public sealed class MaterialPropertyBlock
    {
        readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();

        public void SetFloat(string name, float value)
        {
            m_floats[name] = value;
        }
    }

    public class Graphics
    {
        // Shaders are not run: the destination receives the source pixels as they are.
        public static void Blit(Texture source, RenderTexture dest)
        {
            if (source != null && dest != null)
                dest.CopyFrom(source);
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            Blit(source, dest);
        }
    }

    public sealed class GL
    {
        public const int QUADS = 7;

        public static void PushMatrix()
        {
        }

        public static void PopMatrix()
        {
        }

        public static void LoadOrtho()
        {
        }

        public static void Begin(int mode)
        {
        }

        public static void End()
        {
        }

        public static void MultiTexCoord2(int unit, float x, float y)
        {
        }

        public static void MultiTexCoord(int unit, Vector3 v)
        {
        }

        public static void Vertex3(float x, float y, float z)
        {
        }
    }
}
