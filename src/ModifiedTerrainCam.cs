/*
 * Singleton terrain camera that raises pre- and post-render events and, after a render, pushes
 * queued bounds to TerrainEditor. Callers queue areas with AddUpdateTerrainBounds and request one
 * update with UpdateTerrainAfterRender, or rely on the always flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class ModifiedTerrainCam : OrthoTerrainCam
{
    static ModifiedTerrainCam m_instance;
    public static ModifiedTerrainCam instance
    {
        get
        {
            return m_instance;
        }
    }

    public delegate void OnPreRenderEvent();
    public event OnPreRenderEvent onPreRenderEvent;
    public delegate void OnPostRenderEvent();
    public event OnPostRenderEvent onPostRenderEvent;

    [SerializeField]
    bool m_updateTerrainAfterRender = false;
    /// <summary>
    /// When set, every render flushes the queued bounds, not just the one requested.
    /// </summary>
    [SerializeField]
    bool m_alwaysUpdateTerrainAfterRender = false;

    System.Collections.Generic.List<Bounds> m_boundsToUpdateTerrain = new System.Collections.Generic.List<Bounds>();

    public override void OnEnable()
    {
        m_instance = this;
        base.OnEnable();
    }

    public override void EnableCam()
    {
        base.EnableCam();
    }

    public void UpdateTerrainAfterRender()
    {
        m_updateTerrainAfterRender = true;
    }
    /// <summary>
    /// Bounds stay queued across renders until a render runs with an update requested.
    /// </summary>
    public void AddUpdateTerrainBounds(Bounds bounds)
    {
        m_boundsToUpdateTerrain.Add(bounds);
    }



    protected override void OnPreRender()
    {
        base.OnPreRender();

        if (onPreRenderEvent != null)
            onPreRenderEvent();
    }
    protected override void OnPostRender()
    {
        // The base may disable the Camera before subscribers run.
        base.OnPostRender();

        if (onPostRenderEvent != null)
            onPostRenderEvent();

        if (m_updateTerrainAfterRender || m_alwaysUpdateTerrainAfterRender)
        {
            // The request is one-shot: it is cleared here, so the next render needs another call.
            m_updateTerrainAfterRender = false;
            foreach (Bounds bounds in m_boundsToUpdateTerrain)
            {
                // Each queued area is passed on in the order it was added; the queue is then
                // emptied.
                TerrainEditor.instance.UpdateFromRenderTexture(bounds);
            }
            m_boundsToUpdateTerrain.Clear();
        }
    }

    public bool haveBoundsToUpdateTerrain
    {
        get
        {
            return m_boundsToUpdateTerrain.Count > 0;
        }
    }
}
