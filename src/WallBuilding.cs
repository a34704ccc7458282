/*
 * Wall piece that attaches to wall segments. Its build check needs the collision checker to touch
 * a segment collider, and it fails when the closest segment's edge already reports a wall on the
 * selected cell or its neighbor. Any surface is accepted.
 */
using UnityEngine;

public class WallBuilding : BaseBuilding
{

	public override bool SpecialBuildCheck()
    {
        WallSegmentCollider wallSegmentCollider = GetWallSegmentCollider();
        bool closeGateOnRoad = false;

        if (wallSegmentCollider != null)
        {
            GameObject a = wallSegmentCollider.A.gameObject;
            GameObject b = wallSegmentCollider.B.gameObject;

            MapCell cell = SelectionManager.instance.selectedCell;
            WallCreator neighbor = cell.GetNeighbor(a, b);

            closeGateOnRoad = cell.HaveWallOnEdge(a, b, true) || neighbor.HaveWallOnEdge(a, b, true);
        }

        // Without a collision checker, the check fails.
        return !closeGateOnRoad && m_buildingCollisionChecker != null && m_buildingCollisionChecker.isCollisionWithWallSegmentCollider;
    }

    public void Show(bool val)
    {
        currentView?.SetActive(val);
    }

    public WallSegmentCollider GetWallSegmentCollider()
    {
        if (m_buildingCollisionChecker != null)
        {
            return m_buildingCollisionChecker.GetClosestSegment(transform.position);
        }
        return null;
    }

    public override bool CanBeBuildOnThisSurface(MapCell cell)
    {
        return true;
    }
}
