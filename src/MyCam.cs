/*
 * Free-fly camera controls, all scaled by speed and frame time. A/D and W/S move along the
 * object's local right and forward axes, and Q/E yaw it. The scroll wheel raises or lowers it in
 * world space.
 */
using UnityEngine;

public class MyCam : MonoBehaviour
{
    public float speed = 1;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetKey(KeyCode.A))
        {
            // TransformVector applies the object's rotation and scale, so movement follows the way
            // it faces.
            transform.position += transform.TransformVector(new Vector3(-1, 0, 0)) * Time.deltaTime * speed;
        }

        if (Input.GetKey(KeyCode.D))
        {
            transform.position += transform.TransformVector(new Vector3(1, 0, 0)) * Time.deltaTime * speed;
        }

        if (Input.GetKey(KeyCode.W))
        {
            transform.position += transform.TransformVector(new Vector3(0, 0, 1)) * Time.deltaTime * speed;
        }

        if (Input.GetKey(KeyCode.S))
        {
            transform.position += transform.TransformVector(new Vector3(0, 0, -1)) * Time.deltaTime * speed;
        }

        if (Input.GetKey(KeyCode.E))
        {
            // Rotation runs at ten times the move factor in degrees per second, for example 10
            // degrees per second at speed 1.
            transform.localEulerAngles += new Vector3(0, -1, 0) * Time.deltaTime * speed*10;
        }

        if (Input.GetKey(KeyCode.Q))
        {
            transform.localEulerAngles += new Vector3(0, 1, 0) * Time.deltaTime * speed * 10;
        }


        transform.position += new Vector3(0, -Input.mouseScrollDelta.y * Time.deltaTime * speed*2, 0);
    }
}
