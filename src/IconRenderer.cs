using UnityEngine;

/// <summary>
/// The scene's icon studio (GameObject "IconRenderer"): it shows one IconRendererObject's model
/// under itself and films it with its own camera into that preset's RenderTexture, which the 3D
/// buttons use as their icon texture. While an icon is loaded the enabled camera keeps rendering
/// it every frame (a hovered button shows its model turning).
/// </summary>
public class IconRenderer : MonoBehaviour
{
    [SerializeField] private Camera m_camera;
    [SerializeField] private Transform m_light;

    private IconRendererObject m_current;

    /// <summary>
    /// Camera and light are placed by the preset, relative to this object, where the model stands.
    /// </summary>
    public void LoadIcon(IconRendererObject iro)
    {
        if (m_current != null && m_current != iro)
        {
            m_current.ShowObject(false);
        }
        m_current = iro;

        iro.ShowObject(true);
        iro.ResetObjParams(transform);

        m_camera.transform.position = transform.TransformPoint(iro.cameraPosition);
        m_camera.transform.rotation = transform.rotation * Quaternion.Euler(iro.cameraRotation);
        if (m_light != null)
        {
            m_light.rotation = transform.rotation * Quaternion.Euler(iro.lightRotation);
        }

        m_camera.targetTexture = iro.renderTexture;
        m_camera.enabled = true;
    }

    public void RenderNow()
    {
        m_camera.Render();
        m_current.renderedAtleastOnce2 = true;
    }

    /// <summary>
    /// The texture keeps the last frame.
    /// </summary>
    public void StopRender()
    {
        m_camera.enabled = false;
        if (m_current != null)
        {
            m_current.ShowObject(false);
        }
        m_current = null;
    }
}
