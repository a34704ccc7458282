/*
 * Singleton terrain camera, set in Start, whose Redraw fits its size to the terrain and re-enables
 * it so it draws on the next frame.
 */
using UnityEngine;

public class FoamCam : OrthoTerrainCam
{
    static FoamCam m_instance;
    public static FoamCam instance
    {
        get
        {
            return m_instance;
        }
    }
    void Start()
    {
        m_instance = this;
    }

    public void Redraw()
    {
        this.UpdateSizeToTerrain();
        m_cam.enabled = true;
    }
}
