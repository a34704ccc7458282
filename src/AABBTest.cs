using UnityEngine;

/// <summary>
/// Casts a ray from a toward b against testCol's bounds. The line draws green on a hit, red
/// otherwise.
/// </summary>
public class AABBTest : MonoBehaviour
{
    public Transform a;
    public Transform b;
    public Collider testCol;

    public Vector3 size = new Vector3(1, 1, 1);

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
        Gizmos.DrawWireCube(transform.position, size);

        float dist = -1;
        Ray r = new Ray(a.position, (b.position - a.position).normalized);
        Bounds bb = testCol.bounds;

        // On a miss the out value is still overwritten, so it is set back to -1 for the colour
        // check.
        if (!bb.IntersectRay(r, out dist)) dist = -1;

        Gizmos.color = dist == -1 ? Color.red : Color.green;
        Gizmos.DrawLine(a.position, b.position);
        bb = testCol.bounds;
        // Drawn at the transform position rather than the bounds centre, so it is offset whenever
        // those differ.
        Gizmos.DrawWireCube(testCol.transform.position, bb.size);
    }
}
