/*
 * Each frame, sphere-casts downward around the tower's starting position for colliders on the
 * walls layer and collects their WallSegmentCollider components.
 * HandyFunctions.GetNewTowerRotationAccordingToWalls then computes the tower's new position and
 * facing from them.
 */
using System.Collections.Generic;
using UnityEngine;

public class TestTower : MonoBehaviour
{
    public Vector3 size;
    public float maxOffset = 2.5f;
    Vector3 originalPosition;
    public Transform cellCenter;
    // Start is called before the first frame update
    void Start()
    {
        originalPosition = transform.position;
        
    }

    // Update is called once per frame
    void Update()
    {
        
        // The cast starts 7 units above the start position and travels 10 units down with radius
        // 1.25, so it reaches walls from 7 above to 3 below.
        RaycastHit[] hits = Physics.SphereCastAll(originalPosition + Vector3.up * 7, 1.25f,Vector3.down,10,LayerMask.GetMask("walls"));
        List<WallSegmentCollider> wss = new List<WallSegmentCollider>();
        foreach (var hit in hits)
        {
            wss.Add(hit.collider.GetComponent<WallSegmentCollider>());
        }
        Vector3 newPositin;
        Vector3 newForward;
        HandyFunctions.GetNewTowerRotationAccordingToWalls(wss, transform.forward, originalPosition,cellCenter.position- originalPosition, out newPositin, out newForward);

        transform.position = newPositin;
        transform.forward = newForward;
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawWireCube(transform.position,size);
    }
}
