/*
 * Grid button that turns a built wood or stone tower, in daytime, to face the next captured cell
 * around its map point. UpdateState collects the captured cells, orders them by angle and picks
 * the one the tower faces most. Each click advances to the next cell in that order, wrapping
 * around. With walls at the map point, the pose comes from the wall segments and the walls are
 * re-cut around the tower; without walls the tower simply faces the cell. Hovering shows the
 * building's door arrows.
 */
using UnityEngine;
using System.Collections.Generic;

public class RotateTowerButton : BuildingInfoGridButton
{
    /// <summary>
    /// Captured cells around the tower's map point, sorted by angle and rebuilt on each
    /// UpdateState.
    /// </summary>
    List<MapCell> m_cells = new List<MapCell>();

    /// <summary>
    /// Horizontal direction from the tower to the chosen cell's mass center, used as the wanted
    /// facing.
    /// </summary>
    Vector3 m_aimToCellCenter = Vector3.forward;

    MapCell m_currentCell;

    BuildingDoorArrow[] m_doorArrows;

    public override void UpdateState()
    {
        if (!SunAndMoon.instance.isDay)
        {
            this.gameObject.SetActive(false);
            return;
        }

        if (m_building.type == BuildingType.TOWER_WOOD || m_building.type == BuildingType.TOWER_STONE)
        {
            if (m_building.builded)
            {
                this.gameObject.SetActive(true);

                Tower tower = (Tower)m_building;
                MapPoint mapPoint = tower.mapPoint.GetComponent<MapPoint>();
                Vector3 mapPointPosition = mapPoint.transform.position;

                m_cells.Clear();

                foreach (var c in mapPoint.cells)
                {
                    if (c.captured)
                    {
                        m_cells.Add(c);
                    }
                }

                // Sorts by the angle between the x axis and the 2D direction from the map point to
                // each cell's mass center. This gives a fixed circular order for clicks to walk
                // through.
                m_cells.Sort((a, b) => 
                {
                    Vector2 aa = (a.massCenter - mapPointPosition).XYZtoXY();
                    Vector2 bb = (b.massCenter - mapPointPosition).XYZtoXY();

                    float angleA = HandyFunctions.AngleBetweenVector(Vector2.right, aa);
                    float angleB = HandyFunctions.AngleBetweenVector(Vector2.right, bb);

                    return angleA.CompareTo(angleB);
                });

                // Picks the cell with the largest dot product between the tower's forward and the
                // direction to the cell, which is the cell it faces most. The null check lets the
                // first cell win even when every dot product is negative.
                m_currentCell = null;
                float dot = 0;
                foreach (var c in m_cells)
                {
                    Vector2 dirToMassCenter = (c.massCenter - mapPointPosition).XYZtoXY().normalized;
                    float dotF =  Vector2.Dot(tower.forward.XYZtoXY().normalized, dirToMassCenter);
                    
                    if (m_currentCell == null || dotF > dot)
                    {
                        m_currentCell = c;
                        dot = dotF;
                    }
                }
            }
            else
            {
                this.gameObject.SetActive(false);
            }
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }

    public override void OnClick()
    {
        Tower tower = (Tower)m_building;

        UpdateAimToNextCellCenter();

        Vector3 position;
        Vector3 forward;

        var wallSegments = WallSegmentCollider.GetWallSegmentColliders(tower.mapPoint.transform);

        //remove segments without wall
        for (int i = 0; i < wallSegments.Count; i++)
        {
            // Stepping i back after RemoveAt keeps the element that slid into index i from being
            // skipped.
            if (!wallSegments[i].HaveWall())
            {
                wallSegments.RemoveAt(i);
                i--;
            }
        }

        //restore parentTransform for agents child of tower
        tower.SetChildsAllAgentInTower();
        
        if (wallSegments.Count > 0)
        {
            foreach (var w in wallSegments)
            {
                w.SetCenter(tower.mapPoint.transform);
            }

            // The first attempt uses the next cell. If SavePositionAndDirection rejects the
            // result, the cell after that is tried once, and that second pose is kept without
            // another check.
            HandyFunctions.GetNewTowerRotationAccordingToWalls(wallSegments, tower.forward, tower.mapPoint.transform.position, m_aimToCellCenter, out position, out forward);

            tower.transform.forward = forward;
            tower.position = position;
            if (!tower.SavePositionAndDirection())
            {
                UpdateAimToNextCellCenter();

                HandyFunctions.GetNewTowerRotationAccordingToWalls(wallSegments, tower.forward, tower.mapPoint.transform.position, m_aimToCellCenter, out position, out forward);

                tower.transform.forward = forward;
                tower.position = position;
            }

            //restore old sizes
            List<BaseWallSegment> baseWallSegments = WallsAnalyzer.instance.GetWalls(tower.mapPoint.GetComponent<MapPoint>(), false);

            // Wall segments go back to their original size before CutWallsWithTower trims them
            // around the tower's new pose. Every map cell then applies the tower's cuts.
            baseWallSegments.ForEach(x => x.RestoreOriginalSize());

            Map.instance.CutWallsWithTower(tower, baseWallSegments);
            Map.instance.cells.ForEach(x => x.ApplyCuts(tower));

            // Removes on-wall positions that overlap the tower's combat footprint, then other
            // overlapping on-wall positions.
            OnWallPositionsManager.instance.DestroyOverlapingWithQuadOnWallPositions(tower.transform, tower.m_combatSizeX, tower.m_combatSizeZ);
            OnWallPositionsManager.instance.DestroyOverlapingOnWallPositions(true, true);
        }
        else
        {
            tower.transform.forward = m_aimToCellCenter;
        }

        // Saving here covers both branches, including the wall-free case.
        tower.SavePositionAndDirection();
        tower.UpdateGraph(false);

        tower.RestoreChildAgentsParent();
    }

    void UpdateAimToNextCellCenter()
    {
        // Advances with wrap-around: with three cells and the current one at index 2, index 0
        // comes next. A null or unknown current cell gives IndexOf -1, so the first cell is
        // chosen.
        int i = (m_cells.IndexOf(m_currentCell) + 1) % m_cells.Count;
        m_currentCell = m_cells[i];

        m_aimToCellCenter = m_currentCell.massCenter - m_building.position;

        // Zeroing y keeps the aim horizontal so the tower does not tilt.
        m_aimToCellCenter.y = 0;
    }

    public override void MouseOver()
    {
        base.MouseOver();

        // Fetches the door arrows afresh on each hover, inactive ones included. MouseOut hides
        // whatever was fetched last.
        m_doorArrows = m_building.GetComponentsInChildren<BuildingDoorArrow>(true);
        if (m_doorArrows != null)
        {
            foreach (var a in m_doorArrows)
            {
                a.gameObject.SetActive(true);
            }
        }
    }

    public override void MouseOut()
    {
        if (m_doorArrows != null)
        {
            foreach (var a in m_doorArrows)
            {
                a.gameObject.SetActive(false);
            }
        }

        base.MouseOut();
    }
}
