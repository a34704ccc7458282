/*
 * Turns the object after each frame's updates so that it faces the same way as the camera, using
 * the camera's up as its own up.
 */
using UnityEngine;

public class CameraFacingBillboard : MonoBehaviour
{
    private Camera m_camera;

    private bool m_cameraFound;

    void Start()
    {
        // Without an object named Camera, the billboard never rotates.
        GameObject cameraObject = GameObject.Find("Camera");
        m_camera = cameraObject != null ? cameraObject.GetComponent<Camera>() : null;
        m_cameraFound = m_camera != null;
    }

    void LateUpdate()
    {
        if (!m_cameraFound) return;

        transform.LookAt(transform.position + m_camera.transform.rotation * Vector3.forward,
        m_camera.transform.rotation * Vector3.up);
    }
}
