/*
 * Box collider spanning a wall edge between two point transforms, A and B, on a map cell. Init
 * sizes and places the box, finds the neighbouring cell that shares the edge, and adds the segment
 * to a static registry that OnDestroy removes it from. The static lookups search that registry by
 * endpoints, or find segments with a downward sphere cast. OnEnable, once Init has run, box-casts
 * for buildings that overlap the segment.
 */
using System.Collections.Generic;
using UnityEngine;

public class WallSegmentCollider : CachedMonoBehaviour
{
    [SerializeField]
    private int m_edgeId = -1;

    public Transform center;

    public Transform end;

    public Transform A;

    public Transform B;

    private BoxCollider colider;

    /// <summary>
    /// Every initialized segment, in Init order; lookups scan it linearly and return the first
    /// match.
    /// </summary>
    private static List<WallSegmentCollider> ALL_SEGMENT_COLLIDERS = new List<WallSegmentCollider>();

    private MapCell m_mapCell;

    [SerializeField]
    private MapCell m_cellA;

    [SerializeField]
    private MapCell m_cellB;

    private bool m_collideWithBuilding;

    private bool m_sideChanged;

    /// <summary>
    /// Horizontal start-to-end vector from Init, which OnEnable uses to offset and aim its box
    /// cast.
    /// </summary>
    private Vector3 m_aim;

    /// <summary>
    /// Unit horizontal direction from center to end; center and end must be set first, e.g. by
    /// SetCenter.
    /// </summary>
    public Vector3 aimFromCenter
    {
        get
        {
            Vector3 centerToEnd = end.position - center.position;
            centerToEnd.y = 0f;
            return centerToEnd.normalized;
        }
    }

    public void Init(Vector3 start, Vector3 end, Transform _A, Transform _B, int edgeId, MapCell mapCell)
    {
        // Dropping y keeps the box level: a start of (0,2,0) and an end of (4,3,0) give an aim of
        // (4,0,0), a box centred at (2,2,0) and a local z scale of 4.
        m_aim = end - start;
        m_aim.y = 0f;
        base.transform.forward = m_aim;
        Vector3 position = start + m_aim / 2f;
        position.y = Mathf.Min(start.y, end.y);
        base.transform.localScale = new Vector3(1.2f, 6f, m_aim.magnitude);
        position.y += 0f;
        base.transform.position = position;
        colider = GetComponent<BoxCollider>();
        A = _A;
        B = _B;
        m_edgeId = edgeId;
        m_mapCell = mapCell;
        m_cellA = mapCell;
        // m_cellB becomes the first neighbour that has the same A–B edge, and is left as it is
        // when none does.
        foreach (WallCreator neighbor in mapCell.neighbors)
        {
            if (neighbor.HaveEdge(_A.gameObject, _B.gameObject))
            {
                m_cellB = (MapCell)neighbor;
                break;
            }
        }
        ALL_SEGMENT_COLLIDERS.Add(this);
    }

    private void OnDrawGizmosSelected()
    {
        Bounds bounds = colider.bounds;
        Gizmos.DrawWireCube(bounds.center, bounds.extents * 2f);
    }

    private void OnEnable()
    {
        // colider is set only in Init, so the check is skipped when the segment is enabled before
        // Init.
        if (!(colider == null))
        {
            _ = colider.bounds;
            Vector3 halfExtents = base.transform.lossyScale / 2f;
            halfExtents.x = 0.5f;
            RaycastHit hitInfo = default(RaycastHit);
            // The cast starts one segment length behind the centre and sweeps forward a distance
            // equal to the local z scale, with a half width of 0.5 on x.
            m_collideWithBuilding = Physics.BoxCast(base.transform.position - m_aim.normalized * m_aim.magnitude, halfExtents, base.transform.forward, out hitInfo, base.transform.rotation, base.transform.localScale.z, LayerMask.GetMask("only_building_collision"));
            // A hit on a wall segment, tower or tower point does not count as a building
            // collision.
            if (hitInfo.transform != null && ((bool)hitInfo.transform.GetComponentInParent<BaseWallSegment>() || (bool)hitInfo.transform.GetComponentInParent<Tower>() || (bool)hitInfo.transform.GetComponentInParent<TowerPoint>()))
            {
                m_collideWithBuilding = false;
            }
        }
    }

    /// <summary>
    /// Any transform other than A makes B the center and A the end.
    /// </summary>
    public void SetCenter(Transform _center)
    {
        if (_center == A)
        {
            center = A;
            end = B;
        }
        else
        {
            center = B;
            end = A;
        }
    }

    /// <summary>
    /// The order of the endpoints does not matter.
    /// </summary>
    public bool IsOnEdge(Transform _A, Transform _B)
    {
        if ((A == _A && B == _B) || (A == _B && B == _A))
        {
            return true;
        }
        return false;
    }

    public bool HavePoint(Transform P)
    {
        if (!(A == P))
        {
            return B == P;
        }
        return true;
    }

    public void EnableCollider(bool flag)
    {
        colider.enabled = flag;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        ALL_SEGMENT_COLLIDERS.Remove(this);
    }

    public static WallSegmentCollider GetWallSegmentCollider(Transform A, Transform B)
    {
        foreach (WallSegmentCollider segment in ALL_SEGMENT_COLLIDERS)
        {
            if (segment.IsOnEdge(A, B))
            {
                return segment;
            }
        }
        return null;
    }

    public static List<WallSegmentCollider> GetWallSegmentColliders(Transform A)
    {
        List<WallSegmentCollider> segmentColliders = new List<WallSegmentCollider>();
        foreach (WallSegmentCollider segment in ALL_SEGMENT_COLLIDERS)
        {
            if (segment.HavePoint(A))
            {
                segmentColliders.Add(segment);
            }
        }
        return segmentColliders;
    }

    /// <summary>
    /// Casts a sphere of radius 1.25 down 10 units against the walls layer; an entry is null when a
    /// hit collider has no WallSegmentCollider.
    /// </summary>
    public static List<WallSegmentCollider> GetWallSegmentCollidersFromSphereCast(Vector3 position)
    {
        RaycastHit[] hits = Physics.SphereCastAll(position, 1.25f, new Vector3(0f, -1f, 0f), 10f, LayerMask.GetMask("walls"));
        List<WallSegmentCollider> segmentColliders = new List<WallSegmentCollider>();
        RaycastHit[] hitsToScan = hits;
        for (int i = 0; i < hitsToScan.Length; i++)
        {
            RaycastHit hit = hitsToScan[i];
            segmentColliders.Add(hit.collider.GetComponent<WallSegmentCollider>());
        }
        return segmentColliders;
    }

    public bool HaveWall()
    {
        return m_mapCell.HaveWallsOnEdge(m_edgeId);
    }

    /// <summary>
    /// True unless both adjacent cells are captured.
    /// </summary>
    public bool isOnCaptureAreaEdge
    {
        get
        {
            if (!m_cellA.captured || !m_cellB.captured)
            {
                return true;
            }
            return false;
        }
    }

    public int edgeId => m_edgeId;

    public MapCell mapCell => m_mapCell;

    /// <summary>
    /// Set by Init to the height of the lower endpoint.
    /// </summary>
    public float groundHeight => base.transform.position.y;

    public float cellsHeightDelta => Mathf.Abs(m_cellA.height - m_cellB.height);

    public bool colliderWithBuilding => m_collideWithBuilding;

    public bool sideChanged
    {
        get
        {
            return m_sideChanged;
        }
        set
        {
            m_sideChanged = value;
        }
    }
}
