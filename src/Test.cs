/*
 * Each frame reads the positions of A and P, the offset from A to B and the speed of the TestPoint
 * component on A.
 */
using UnityEngine;

public class Test : MonoBehaviour
{
    public Transform A;
    public Transform B;
    public Transform P;

    public Transform X;
    public Transform Y;
    public Transform ShotPos;
    public float testX;

    private void Start()
    {
        
    }

    private void Update()
    {
        Vector3 aePos = A.position;
        Vector3 pPos = P.position;
        Vector3 aep = B.position - A.position;
        float len = A.GetComponent<TestPoint>().speed;
    }
}
