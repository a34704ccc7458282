/*
 * Draws a wire sphere at center and logs whether pos lies within a fixed squared-distance
 * threshold of it.
 */
using UnityEngine;

public class DistanceSQRTest : MonoBehaviour
{
    public Transform center;
    public Transform pos;


    private void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(center.position, 0.35f);
        Debug.Log( HandyFunctions.DistanceSqr3D(center.position, pos.position) <= (0.035f*0.35f*10f));
    }

}
