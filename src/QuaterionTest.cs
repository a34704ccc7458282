/*
 * Every frame, tilts this object 45 degrees away from rotateFrom on top of a fixed yaw of
 * m_initialY.
 */
using UnityEngine;

public class QuaterionTest : MonoBehaviour
{
    public Transform rotateFrom;
    private Quaternion initialRotation;
    public float m_initialY;
    // Start is called before the first frame update
    void Start()
    {
        var a = Matrix4x4.identity;

        var b = Matrix4x4.Scale(new Vector3(0.15f, 0.15f, 0.15f));
        var c = Matrix4x4.Scale(new Vector3(0, 0,0));


        var d = Matrix4x4.Scale(new Vector3(1.35f, 1.35f, 1.35f));
        d.m00 = 0.1f;
        d.m11 = 0.1f;
        d.m22 = 0.1f;
    }

    // Update is called once per frame
    void Update()
    {
        // Only the horizontal direction counts. For example, with the object one unit along +x
        // from rotateFrom, dir becomes (45,0,0), which gives a -45 degree roll about z.
        var dir = (transform.position - rotateFrom.position);
        dir.y = 0;
        dir = dir.normalized * 45;
        initialRotation = Quaternion.Euler(0, m_initialY, 0);
        // Putting the tilt on the left applies it after the yaw, about world axes.
        transform.rotation = Quaternion.Euler(dir.z, 0, -dir.x) * initialRotation;
    }
}
