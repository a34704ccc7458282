/*
 * Each frame logs whether checkPos lies in a square of side size centred on cubePos, tested on x
 * and z only, with the edges inclusive.
 */
using UnityEngine;

public class UnityGrassTest : MonoBehaviour
{
    public Transform cubePos;

    public Transform checkPos;

    public float size;

    private void Start()
    {
    }

    private void Update()
    {
        Debug.Log(IsInsideQuad(checkPos.position));
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawWireCube(cubePos.position, new Vector3(size, size, size));
    }

    private bool IsInsideQuad(Vector3 position)
    {
        // Corners: a cubePos of (0,0,0) and size 10 give x and z from -5 to 5.
        Vector3 vector = cubePos.position - new Vector3(size / 2f, 0f, size / 2f);
        Vector3 vector2 = cubePos.position + new Vector3(size / 2f, 0f, size / 2f);
        return position.x >= vector.x && position.x <= vector2.x && position.z >= vector.z && position.z <= vector2.z;
    }
}
