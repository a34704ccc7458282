using UnityEngine;

public class RotateByY : MonoBehaviour
{
    public float speed = 10f;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Spins at speed degrees per second around local Y, keeping the current X and Z euler
        // angles.
        transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y + speed * Time.deltaTime, transform.localEulerAngles.z);
    }
}
