/*
 * Keeps a hidden helper scene object carrying a pathfinding Seeker and places it at the group
 * leader's position for a formation search. The constructor creates that object, UpdateLeaderIndex
 * moves it, and FindFormation starts the search through FindFreeCells. When a path callback gets a
 * path with no points, it switches to FindFreeCellAroundWalls. Callers can subscribe to
 * onFormatinFound and read results from the two list getters.
 */
using System;
using Pathfinding;
using UnityEngine;
using Random = UnityEngine.Random;
using System.Collections.Generic;
using UnityEngine.SceneManagement;


public class GroupFormation
{
    UnityEngine.GameObject m_seekerGO;

    Vector3 pos = Vector3.zero;
    private int m_cellCount = 0;

    private int m_cellFound = 0;


    private Pathfinding.XPath myXPath;

    public delegate void FormatinFound();
    /// <summary>
    /// Event invoked when the formation is found
    /// </summary>
    public event FormatinFound onFormatinFound;

    public GroupFormation()
    {
        // No field initializer sets m_seekerGO, so this check passes every time and each instance
        // creates its own helper object.
        if (m_seekerGO == null)
        {
            m_seekerGO = new GameObject();
            m_seekerGO.name = "seekerForGroupFormation";
            m_seekerGO.AddComponent<Seeker>();
        }
    }
    /// <summary>
    /// Update the position of the group leader
    /// </summary>
    public void UpdateLeaderIndex(Vector3 position)
    {
        m_seekerGO.transform.position = position;
    }

    /// <summary>
    /// Starts searching for the formation
    /// </summary>
    public void FindFormation()
    {
        FindFreeCells();
    }

    public void Update()
    {

        // Update returns at once while no XPath is held.
        if (myXPath == null)
        {
            return;
        }

    }

    public void AddPosition()
    {

    }

    public void RemoveLastPosition()
    {

    }

 


    private void FindFreeCells()
    {

    }

    void OnPathToClosestFreeCellFound(Pathfinding.Path path)
    {
        // An empty vectorPath means no route to a free cell was found, so the search turns to
        // cells along walls instead.
        if (path.vectorPath.Count == 0)
        {
            FindFreeCellAroundWalls();
            return;
        }

   
    }

    private void FindFreeCellAroundWalls()
    {


    }

    public List<Vector3> GetXZNormalizedFormation()
    {
        List<Vector3> l = new List<Vector3>();

        return l;
    }
    /// <summary>
    /// Each call builds a new list, so callers may change it freely.
    /// </summary>
    public List<Vector3> GetFormationInWorld()
    {
        List<Vector3> l = new List<Vector3>();

 

        return l;
    }

    public void Clear()
    {
  
    }

    public void SetCellCount(int count)
    {
        // The count is stored as given, with no range check.
        m_cellCount = count;
    }

    private bool IsIndexAdded(Vector2Int index)
    {
        return false;
    }

}
