/*
 * Registers itself as the shared instance and, while enabled, sets the base class's update flag
 * each time the OrthoTerrainCam on the same object finishes rendering.
 */
using UnityEngine;

public class TerrainHillMapTexture : Texture2DFromRenderTexture
{
    private OrthoTerrainCam m_cam;
    private static TerrainHillMapTexture m_instance;
    public static TerrainHillMapTexture instance => m_instance;

    private void OnEnable()
    {
        m_instance = this;
        m_cam = GetComponent<OrthoTerrainCam>();
        m_cam.onPostRender += OnCamPostRender;
    }

    private void OnDisable()
    {
        m_cam.onPostRender -= OnCamPostRender;
    }

    private void OnCamPostRender()
    {
        m_needUpdateTexture = true;
    }
}
