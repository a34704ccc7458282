using UnityEngine;

public class PointToSegmentDistance : MonoBehaviour
{
    public Transform V;
    public Transform W;
    public Transform P;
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
        // Logs on every editor repaint; the segment is V to W, drawn below.
        Debug.Log(HandyFunctions.DistanceFromPointToSegment(V.position, W.position, P.position));
        
        Gizmos.DrawLine(V.position, W.position);
    }
}
