/*
 * Publishes this terrain camera as a static instance, assigned in OnEnable before the base class
 * fetches its Camera.
 */
using UnityEngine;

public class InitialTerrainHeightNoWaterCam : OrthoTerrainCam
{
    static InitialTerrainHeightNoWaterCam m_instance;
    public static InitialTerrainHeightNoWaterCam instance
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
