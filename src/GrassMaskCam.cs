/*
 * Singleton terrain camera that renders on request and copies its render texture into a
 * single-channel float Texture2D for the caller.
 */
using UnityEngine;

public class GrassMaskCam : OrthoTerrainCam
{
    static GrassMaskCam m_instance;
    public static GrassMaskCam instance
    {
        get
        {
            return m_instance;
        }
    }

    public override void OnEnable()
    {
        base.OnEnable();

        m_instance = this;
    }
    /// <summary>
    /// Hides the base Render: it fits the size and renders without enabling the Camera component.
    /// </summary>
    public new void Render()
    {
        this.UpdateSizeToTerrain();
        m_cam.Render();
    }

    public Texture2D GetTexture2D()
    {
        // ReadPixels reads from the active render texture, so the target is made active first and
        // reset to null afterwards.
        RenderTexture.active = m_cam.targetTexture;
        Texture2D texture2D = new Texture2D(m_cam.targetTexture.width, m_cam.targetTexture.height, TextureFormat.RFloat, false);
        texture2D.ReadPixels(new Rect(0, 0, m_cam.targetTexture.width, m_cam.targetTexture.height), 0, 0);
        RenderTexture.active = null;
        return texture2D;
    }


}
