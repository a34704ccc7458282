/*
 * Base for orthographic cameras that cover the terrain. Before each render it sets the
 * orthographic size from the TerrainEditor terrain width; after each render it can disable itself
 * and raises onPostRender, so enabling it once gives a single frame.
 */
using UnityEngine;

public class OrthoTerrainCam : MonoBehaviour
{
    [SerializeField]
    protected bool m_disableOnPostRender = true;
    [SerializeField]
    protected bool m_updateSizeToTerrain = true;
    
    protected Camera m_cam;
    public delegate void MyOnPostRender();
    public event MyOnPostRender onPostRender;
    public virtual void OnEnable()
    {
        m_cam = GetComponent<Camera>();
    }
    private bool m_sizeUpdated = false;

    /// <summary>
    /// Will be executed before every render on every camera
    /// </summary>
    protected virtual void OnPreRender()
    {

        // Skipped when m_updateSizeToTerrain is off, leaving the size set in the scene.
        if (m_updateSizeToTerrain)
            UpdateSizeToTerrain();
    }

    /// <summary>
    /// Will be executed after every render on every camera
    /// </summary>
    protected virtual void OnPostRender()
    {

        if (m_disableOnPostRender)
            m_cam.enabled = false;

        onPostRender?.Invoke();
    }

    protected void UpdateSizeToTerrain()
    {
        if (m_sizeUpdated)
            return;
        // With no terrain loaded the current size is kept.
        if (TerrainEditor.instance.terrain == null)
            return;

        // Half the terrain width, since orthographic size is half the view height: a 240-wide
        // terrain gives 120.
        float orthoSize = TerrainEditor.instance.terrain.terrainData.size.x / 2f;
        m_cam.orthographicSize = orthoSize;
    }

    public virtual void EnableCam()
    {
        m_cam.enabled = true;
    }
    public void DisableCam()
    {
        m_cam.enabled = false;
    }
    public void Render()
    {
        // Enabling first makes the pre- and post-render callbacks run; with m_disableOnPostRender
        // the camera then switches itself off.
        m_cam.enabled = true;
        m_cam.Render();
    }
    public RenderTexture renderTexture
    {
        get
        {
            return m_cam.targetTexture;
        }
    }
}
