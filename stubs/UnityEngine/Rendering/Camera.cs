// Stand-in for UnityEngine (Unity rendering): Camera with Unity's projection maths on the screen or
// target size. Rendering draws nothing: it sends OnPreRender/OnPostRender and leaves the target
// filled with the background colour. Not Unity's code; written from the game's calls and Unity's documentation.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum DepthTextureMode
    {
        DepthNormals = 2
    }

    public sealed class Camera : Behaviour
    {
        static readonly List<Camera> s_cameras = new List<Camera>();

        float m_fieldOfView = 60f;
        float m_nearClipPlane = 0.3f;
        float m_farClipPlane = 1000f;
        bool m_orthographic;
        float m_orthographicSize = 5f;
        RenderTexture m_targetTexture;
        Color m_backgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        DepthTextureMode m_depthTextureMode;
        float m_aspect;

        public Camera()
        {
            s_cameras.Add(this);
        }

        static List<Camera> Live()
        {
            s_cameras.RemoveAll(c => c == null);
            return s_cameras.FindAll(c => c.isActiveAndEnabled);
        }

        // The first enabled camera tagged "MainCamera", else the first enabled camera.
        public static Camera main
        {
            get
            {
                List<Camera> live = Live();
                Camera tagged = live.Find(c => c.gameObject.CompareTag("MainCamera"));
                // Falling back to the first live camera differs from Unity, where Camera.main is
                // null when no enabled camera carries the MainCamera tag.
                return tagged != null ? tagged : live.Count > 0 ? live[0] : null;
            }
        }

        public float fieldOfView
        {
            get { return m_fieldOfView; }
            set { m_fieldOfView = value; }
        }

        public float nearClipPlane
        {
            get { return m_nearClipPlane; }
            set { m_nearClipPlane = value; }
        }

        public float farClipPlane
        {
            get { return m_farClipPlane; }
            set { m_farClipPlane = value; }
        }

        public bool orthographic
        {
            get { return m_orthographic; }
            set { m_orthographic = value; }
        }

        public float orthographicSize
        {
            get { return m_orthographicSize; }
            set { m_orthographicSize = value; }
        }

        public RenderTexture targetTexture
        {
            get { return m_targetTexture; }
            set { m_targetTexture = value; }
        }

        public Color backgroundColor
        {
            get { return m_backgroundColor; }
            set { m_backgroundColor = value; }
        }

        public DepthTextureMode depthTextureMode
        {
            get { return m_depthTextureMode; }
            set { m_depthTextureMode = value; }
        }

        public int pixelWidth
        {
            get { return m_targetTexture != null ? m_targetTexture.width : Screen.width; }
        }

        public int pixelHeight
        {
            get { return m_targetTexture != null ? m_targetTexture.height : Screen.height; }
        }

        // Follows the target's width/height unless set.
        public float aspect
        {
            get { return m_aspect > 0f ? m_aspect : pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; }
            set { m_aspect = value; }
        }

        /// <summary>
        /// Has no effect here, unlike Unity, where later renders use the replacement shader's
        /// matching subshaders until ResetReplacementShader.
        /// </summary>
        public void SetReplacementShader(Shader shader, string replacementTag)
        {
        }

        public void ResetReplacementShader()
        {
        }

        public void Render()
        {
            gameObject.SendUnityMessage("OnPreRender", null);
            if (m_targetTexture != null)
                m_targetTexture.Fill(m_backgroundColor);
            gameObject.SendUnityMessage("OnPostRender", null);
        }

        // Unity renders every enabled camera once a frame, after LateUpdate.
        internal static void RenderEnabledCameras()
        {
            // Cameras render in the order they were created, unlike Unity, which orders them by
            // their depth.
            foreach (Camera camera in Live())
            {
                if (camera != null && camera.isActiveAndEnabled)
                    camera.Render();
            }
        }

        // Half the view height at depth z, in world units.
        float HalfHeight(float z)
        {
            return m_orthographic ? m_orthographicSize : z * Mathf.Tan(m_fieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
            float hh = HalfHeight(local.z), hw = hh * aspect;
            return new Vector3(0.5f + 0.5f * local.x / hw, 0.5f + 0.5f * local.y / hh, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float vx = position.x / pixelWidth, vy = position.y / pixelHeight;
            float hh = HalfHeight(position.z), hw = hh * aspect;
            Transform t = transform;
            return t.position + t.rotation * new Vector3((2f * vx - 1f) * hw, (2f * vy - 1f) * hh, position.z);
        }

        // Starts on the near plane, through the screen point.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            Transform t = transform;
            Vector3 origin = ScreenToWorldPoint(new Vector3(pos.x, pos.y, m_nearClipPlane));
            return new Ray(origin, m_orthographic ? t.forward : origin - t.position);
        }
    }
}
