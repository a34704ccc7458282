/*
 * Marks a captured cell as under attack when it is the last cell on the path from the enemy start
 * cell, and lights attack torches at both points of the edge it shares with the cell before it on
 * that path. Otherwise the cell's torches return to normal. The check runs when an attack cell is
 * found. It also runs after the captured area grows while an enemy start cell exists; in that case
 * Update defers it until every path search has completed.
 */
using UnityEngine;

public class CellUnderAttackModifier_notUsed : MonoBehaviour
{
    private MapCell m_cell;
    private bool m_underAttack;
    private bool m_needUpdateTorch;

    private void Start()
    {
        EnemyManager.instance.onAttackCellFound += OnAttackCellFound;
        Map.instance.capturedArea.onCaptureAreaIncreased += OnCaptureAreaIncreased;
        m_cell = GetComponent<MapCell>();
        m_underAttack = false;
    }
    private void Update()
    {
        if(m_needUpdateTorch && PathToPlayerArea.IsAllSearchingComplited())
        {
            m_needUpdateTorch = false;
            OnAttackCellFound();
        }
    }
    private void OnDestroy()
    {
        EnemyManager.instance.onAttackCellFound -= OnAttackCellFound;
        Map.instance.capturedArea.onCaptureAreaIncreased -= OnCaptureAreaIncreased;
    }

    private void OnCaptureAreaIncreased(MapCell cell)
    {
        if(EnemyManager.instance.startCell != null)
        {
            m_needUpdateTorch = true;
        }
    }

    private void OnAttackCellFound()
    {
        if(!Map.instance.capturedArea.HaveCell(m_cell))
        {
            return;
        }
        var path = EnemyManager.instance.startCell.GetComponent<PathToPlayerArea>();
        // Only the path's last cell is attacked; any other cell clears its own attack state.
        if(path.path[path.path.Count-1] != m_cell)
        {
            RemoveUnderAttack();
            return;
        }
        SetUnderAttack(path);        
    }

    private void SetUnderAttack(PathToPlayerArea path)
    {
        m_underAttack = true;
        // Requires the path to hold at least two cells.
        var prevCell = path.path[path.path.Count-2];

        GameObject a,  b;
        m_cell.GetSharedEdge(prevCell, out a, out b);

        ShowAttackTorchesAtPoint(a.GetComponent<MapPoint>(), true);
        ShowAttackTorchesAtPoint(b.GetComponent<MapPoint>(), true);
    }

    private void RemoveUnderAttack()
    {
        // Guarded, so a cell that was never marked does nothing.
        if(m_underAttack)
        {
            m_underAttack = false;
            for(int i = 0; i < m_cell.cellPoints.Count; i++)
            {
                // Modulo wraps the last point to the first, so with four points i = 3 pairs point
                // 3 with point 0 and every edge is covered.
                var a = m_cell.cellPoints[i%m_cell.cellPoints.Count].GetComponent<MapPoint>();
                var b = m_cell.cellPoints[(i+1)%m_cell.cellPoints.Count].GetComponent<MapPoint>();

                ShowAttackTorchesAtPoint(a, false);
                if(m_cell.HaveWallOnEdge(a.gameObject, b.gameObject, false))
                {
                    ShowWallAttackTorches(m_cell, a.gameObject, b.gameObject, false);
                }
            }
        }
    }
    private void ShowAttackTorchesAtPoint(MapPoint point, bool val)
    {
        point.UnderAttack(val);
        // A tower at the point also switches its torches.
        if(point.haveTower)
        {
            point.m_tower.ShowAttackTorches(val);
        }
    }

    private void ShowWallAttackTorches(MapCell cell, GameObject a, GameObject b, bool val)
    {
        var walls = cell.GetEdgeWalls(a.gameObject, b.gameObject);
        if(val)
        {
            walls.ForEach(x=>x.ShowAttackTorches());
        }
        else
        {
            walls.ForEach(x=>x.ShowNormalTorches());
        }
    }
    private void ShowWallCornerAttackTorches()
    {

    }
}
