/*
 * Gizmo test that draws segments AB and CD and a wire circle. It logs the result of
 * HandyFunctions.LinesIntersectionOnlyInLine for the two segments after they pass through XYZtoXY.
 */
using Unity.Mathematics;
using UnityEngine;

public class CirleAndLineIntersection : MonoBehaviour
{
    public Transform A;
    public Transform B;
    public Transform center;
    public float radius = 1;

    [Space]
    public Transform C;
    public Transform D;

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
        Gizmos.DrawLine(A.position, B.position);

       
        Gizmos.DrawLine(C.position, D.position);
        // The center and radius are only drawn; they take no part in the logged test.
        Gizmos.DrawWireSphere(center.position, radius);

        float3 c1 = new float3(131.375f, 9.900001f, 121.12501f);
        float3 c2 = new float3(131.625f, 9.900001f, 121.12501f);
        float3 c3 = new float3(131.6995f, 9.8f, 121.0276f);
        Debug.Log(HandyFunctions.LinesIntersectionOnlyInLine(HandyFunctions.XYZtoXY(A.position), HandyFunctions.XYZtoXY(B.position),HandyFunctions.XYZtoXY(C.position), HandyFunctions.XYZtoXY(D.position)));
    }
}
