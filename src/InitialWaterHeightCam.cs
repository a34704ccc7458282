/*
 * Publishes this terrain camera as a static instance, set in OnEnable before the base fetches its
 * Camera.
 */
using UnityEngine;

public class InitialWaterHeightCam : OrthoTerrainCam
{
    static InitialWaterHeightCam m_instance;
    public static InitialWaterHeightCam instance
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
