using UnityEngine;

public class RotateScript : MonoBehaviour {



    public Vector3 m_speed = new Vector3(0, 20, 0);

    // Update is called once per frame
    void Update() {
        // Rotates by m_speed degrees per second on each axis, in local space.
        transform.Rotate(m_speed * Time.deltaTime);
    }
}
