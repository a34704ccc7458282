/*
 * Each frame tests, in this object's local space, whether a circle of the given radius around the
 * circle transform overlaps a sizeX by sizeY rectangle at the origin, and logs the result.
 */
using UnityEngine;

public class SquadTest : MonoBehaviour
{
    public float sizeX = 1;
    public float sizeY = 1;
    public float radius;
    public Transform circle;
    void Update()
    {
        bool a = HandyFunctions.CircleWithRectIntersection(HandyFunctions.XYZtoXY( transform.InverseTransformPoint(circle.position)), radius, new Vector2(0, 0), new Vector2(sizeX, sizeY));
        Debug.Log("hit: " + a);
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(circle.position, radius);
        Gizmos.DrawWireCube(transform.position, new Vector3(sizeX, 0.4f, sizeY));
    }
}
