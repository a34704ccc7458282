/*
 * Publishes this terrain camera as a static instance, set in OnEnable before the base fetches its
 * Camera.
 */
using UnityEngine;

public class InitialTerrainHeightCam : OrthoTerrainCam
{
    static InitialTerrainHeightCam m_instance;
    public static InitialTerrainHeightCam instance
    {
        get
        {
            return m_instance;
        }
    }

    public override void OnEnable()
    {
        m_instance = this;
        base.OnEnable();

    }
}
