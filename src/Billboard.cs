/*
 * Finds the scene object named Camera once at Start and turns this object to face it every frame.
 */
using UnityEngine;

public class Billboard : MonoBehaviour
{
    public Camera m_cam;

    void Start()
    {
        m_cam = GameObject.Find("Camera").GetComponent<Camera>();
    }

    void Update()
    {
        transform.LookAt(m_cam.transform.position, Vector3.up);
    }
}
