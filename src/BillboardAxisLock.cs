/*
 * Finds the object named Camera and turns toward it every frame like Billboard, but keeps only the
 * yaw, offset by 180 degrees.
 */
using UnityEngine;

public class BillboardAxisLock : MonoBehaviour
{
    public Camera m_cam;

    Vector3 baseRotation;

    void Start()
    {
        baseRotation = transform.localEulerAngles;
        m_cam = GameObject.Find("Camera").GetComponent<Camera>();
    }

    void Update()
    {
        transform.LookAt(m_cam.transform.position, Vector3.up);

        // Pitch and roll from LookAt are zeroed, and the yaw is turned half a turn.
        transform.localEulerAngles = new Vector3(0f, transform.localEulerAngles.y + 180f, 0f);
    }
}
