/*
 * Draws the segment from A to B in yellow, then asks HandyFunctions for the points where that
 * segment crosses an axis-aligned box centred on the referenced AABBTest with that component's
 * size, and marks each returned point with a small blue sphere.
 */
using System.Collections.Generic;
using UnityEngine;

public class AABBTestLine : MonoBehaviour
{

    public Transform A;
    public Transform B;
    public AABBTest box;
    
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnDrawGizmos()
    {
        List<Vector3> intersections;
        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(A.position, B.position);

        intersections = HandyFunctions.IntersectionOfLineSegmentWithAxisAlignedBox(A.position, B.position, box.transform.position, box.size, false);

        foreach (Vector3 inters in intersections)
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawSphere(inters, 0.1f);
        }

    }
}
