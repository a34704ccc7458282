/*
 * Represents a point where several map cells meet, holding those cells plus optional cylinder,
 * torch and tower objects placed on it. The cylinder's stone part is sized from the stone wall
 * that the walls analyser reports for this point, and the torch colour follows the under-attack
 * flag.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class MapPoint : MonoBehaviour
{
    /// <summary>
    /// Holds no duplicates, because AddCell checks before adding.
    /// </summary>
    [SerializeField] List<MapCell> m_cells = new List<MapCell>();
    GameObject m_cylinderPref;
    public Tower m_tower;
    GameObject m_cylinder;
    GameObject m_torch;
    private bool m_underAttack;

    public List<MapCell> cells { get { return m_cells; } }
    public bool haveCylinder { get { return m_cylinder != null; } }
    public bool haveTorch { get { return m_torch != null; } }
    public GameObject torch { get { return m_torch; } }
    public bool underAttack { get { return m_underAttack; } }
    public bool haveTower { get { return m_tower != null; } }

    void OnDrawGizmos()
    {
        Gizmos.DrawCube(transform.position, Vector3.one * 0.5f);
    }

    public void RemoveCell(MapCell cell)
    {
        m_cells.Remove(cell);
    }

    public void AddCell(MapCell cell)
    {
        if (!m_cells.Contains(cell))
            m_cells.Add(cell);
    }

    /// <summary>
    /// Returns the other cells meeting at this point, excluding the given one, as a new list on
    /// each call.
    /// </summary>
    public List<MapCell> GetNeighbors(MapCell cell)
    {
        var outCells = new List<MapCell>();
        foreach (var c in m_cells)
        {
            if (c != cell)
                outCells.Add(c);
        }

        return outCells;
    }

    /// <summary>
    /// SetCylinderPref must have supplied a prefab first. In the scale, x and z are the wall width
    /// plus 0.3 and y is half the wall height; for example, width 1 and height 4 give 1.3, 2, 1.3.
    /// </summary>
    public void CreateCylinder(Vector3 position, BaseWallSegment wall, bool show = false)
    {
        m_cylinder = Instantiate(m_cylinderPref, position, new Quaternion(), transform);
        Vector3 cylinderScale = new Vector3(wall.wallWidth + 0.3f, wall.wallHeight / 2f, wall.wallWidth + 0.3f);
        m_cylinder.transform.localScale = cylinderScale;
        m_cylinder.SetActive(show);

        SetStoneCylinder();
    }

    public void ShowCylinder()
    {
        if (m_cylinder != null)
            m_cylinder.SetActive(true);
    }

    public void UpdateCylinder()
    {
        if (m_cylinder == null)
            return;

        SetStoneCylinder();
    }

    /// <summary>
    /// Scales the child named "part" by the inverse of the cylinder's scale so that, after the
    /// cylinder's own scale, it comes out at the stone wall's width. Example: a cylinder x scale of
    /// 1.3 and a stone width of 1 give 1/1.3, about 0.77. With no stone wall, nothing changes.
    /// </summary>
    void SetStoneCylinder()
    {
        var stoneWall = WallsAnalyzer.instance.GetStoneWall(this);
        if(stoneWall != null)
        {
            var cylinderScale = m_cylinder.transform.localScale;

            var stone = m_cylinder.transform.Find("part").gameObject;
            stone.SetActive(true);
            stone.transform.localScale = new Vector3(stoneWall.wallWidth / cylinderScale.x, 1, stoneWall.wallWidth / cylinderScale.z);

            m_cylinder.transform.localScale = cylinderScale;
        }
    }

    public void SetCylinderPref(GameObject cylinderPref)
    {
        m_cylinderPref = cylinderPref;
    }

    /// <summary>
    /// Takes over an existing cylinder object and re-parents it under this point.
    /// </summary>
    public void SetCylinder(GameObject cylinder)
    {
        m_cylinder = cylinder;
        m_cylinder.transform.SetParent(transform);
    }

    public void ResetCylinder()
    {
        Destroy(m_cylinder);
        m_cylinder = null;
    }

    public void Clear()
    {
        m_cells.Clear();
    }

    public void AddTorch(GameObject torch, Vector3 aim)
    {
        m_torch = torch;
        m_torch.transform.SetParent(transform);
        m_torch.transform.localPosition = Vector3.zero;
        // Points the torch's right axis along aim, after which the torch adjusts its own height to
        // the terrain.
        m_torch.transform.right = aim;
        m_torch.GetComponent<Torch>().UpdateYPosToTerrainHeight();
    }

    public void RemoveTorch()
    {
        if(m_torch != null)
        {
            Destroy(m_torch);
            m_torch = null;
        }
    }

    public void ShowTorch()
    {
        if (m_torch != null)
            m_torch.SetActive(true);
    }

    public void HideTorch()
    {
        if (m_torch != null)
            m_torch.SetActive(false);
    }

    public void UnderAttack(bool val)
    {
        m_underAttack = val;

        if(m_torch != null)
        {
            if (m_underAttack)
                m_torch.GetComponent<Torch>().SetAttackColor();
            else
                m_torch.GetComponent<Torch>().SetNormalColor();
        }
    }

    /// <summary>
    /// Only raises the point: it is lifted to the cell height when below it and never lowered.
    /// </summary>
    public void UpdateY(float cellHeight)
    {
        if (transform.position.y < cellHeight)
            transform.position = new Vector3(transform.position.x, cellHeight, transform.position.z);
    }

    public float GetHeightForCaptureArea()
    {
        return 0f;
    }

    /// <summary>
    /// Returns the first cell of the greatest height, so ties keep the earliest one; the list must
    /// hold at least one cell because the search starts from index 0.
    /// </summary>
    public MapCell GetHighestCell()
    {
        var highestCell = m_cells[0];
        for (int i = 1; i < m_cells.Count; ++i)
        {
            if (m_cells[i].height > highestCell.height)
                highestCell = m_cells[i];
        }
        return highestCell;
    }
}
