/*
 * Publishes this terrain camera as a static instance, set in OnEnable before the base setup.
 */
using UnityEngine;

public class TerrainEditorsCam : OrthoTerrainCam
{
    static TerrainEditorsCam m_instance;
    public static TerrainEditorsCam instance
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
