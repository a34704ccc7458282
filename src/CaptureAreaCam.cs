/*
 * Keeps a static list of every enabled capture camera so RenderCaptureAreaProjection can render
 * them all on demand. Each camera can switch itself off after rendering, which leaves only these
 * explicit renders.
 */
using System.Collections.Generic;
using UnityEngine;

public class CaptureAreaCam : MonoBehaviour
{
    [SerializeField]
    protected bool m_disableOnPostRender = true;

    protected Camera m_cam;

    public virtual void OnEnable()
    {
        // Registration follows OnEnable and OnDisable, so the list holds only enabled components,
        // each once.
        cams.Add(this);
        m_cam = GetComponent<Camera>();
    }

    protected virtual void OnDisable()
    {
        cams.Remove(this);
    }

    /// <summary>
    /// Will be executed after every render on every camera
    /// </summary>
    protected virtual void OnPostRender()
    {
        // Disabling the Camera after it draws stops it from rendering every frame by itself.
        if (m_disableOnPostRender)
            m_cam.enabled = false;
    }

    public void Render()
    {
        m_cam.Render();
    }

    public static void RenderCaptureAreaProjection()
    {
        foreach (CaptureAreaCam cam in cams)
        {
            cam.Render();
        }
    }

    static List<CaptureAreaCam> cams = new List<CaptureAreaCam>();
}
