/*
 * Gives one global camera that is placed 50 units above a map cell, renders once and turns on a
 * projector; hiding only turns the projector off. The camera disables itself after each render, so
 * it draws only when ShowProjection runs.
 */
using UnityEngine;

public class SelectedCellCam : MonoBehaviour
{
    [SerializeField]
    Projector m_projector;
    protected Camera m_cam;

    static SelectedCellCam m_instance;
    public static SelectedCellCam instance
    {
        get
        {
            return m_instance;
        }
    }

    public virtual void OnEnable()
    {
        m_cam = GetComponent<Camera>();
        m_instance = this;
        // The projector starts hidden until the first ShowProjection.
        HideProjection();
    }


    /// <summary>
    /// Will be executed after every render on every camera
    /// </summary>
    protected virtual void OnPostRender()
    {
        m_cam.enabled = false;
    }

    public void ShowProjection(MapCell cell)
    {
        // Only the cell's x and z are used; the camera height is fixed at 50.
        this.transform.position = new Vector3(cell.position.x, 50, cell.position.z);
        // Renders before the projector is enabled so it shows the fresh render.
        m_cam.Render();
        m_projector.enabled = true;
    }
    public void HideProjection()
    {
        m_projector.enabled = false;
    }

}
