using UnityEngine;

/// <summary>
/// Singleton terrain camera whose instance is set in Start, so it is null until then; its render
/// overrides only call the base.
/// </summary>
public class TerrainHillMapCam : OrthoTerrainCam
{
    static TerrainHillMapCam m_instance;
    public static TerrainHillMapCam instance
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

    protected override void OnPreRender()
    {
        base.OnPreRender();
    }
    protected override void OnPostRender()
    {
        base.OnPostRender();

    }
}
