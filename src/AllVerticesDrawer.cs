/*
 * Collects this object's direct children as map vertex objects, finds those within a radius of a
 * point, and calls Clear on the MapPoint of each collected child. A static accessor exposes the
 * instance that last ran Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class AllVerticesDrawer : MonoBehaviour
{
    /// <summary>
    /// Filled by FindTempVertObjects; it stays empty until that runs, and GetPointsInRadius
    /// refreshes it on every call.
    /// </summary>
    private List<GameObject> m_tempVertObjects = new List<GameObject>();
    private static AllVerticesDrawer m_instance;

    void Start()
    {
        // The static accessor returns null until Start has run.
        m_instance = this;
    }

    public void FindTempVertObjects()
    {
        m_tempVertObjects.Clear();

        foreach (Transform obj in transform)
        {
            m_tempVertObjects.Add(obj.gameObject);
        }
    }
    public List<GameObject> GetPointsInRadius(Vector3 center, float radius)
    {
        FindTempVertObjects();
        
        List<GameObject> pointsInRadius = new List<GameObject>();
        // Only the centre is moved to height zero; the children keep their own heights, so a child
        // at y = 2 directly above the centre is 2 units away and is missed when the radius is 1.
        center.y = 0;

        for(int i = 0; i < m_tempVertObjects.Count; i++)
        {
            if (Vector3.Distance(center, m_tempVertObjects[i].transform.position) <= radius)
            {
                pointsInRadius.Add(m_tempVertObjects[i]);
            }
        }

        return pointsInRadius;
    }

    /// <summary>
    /// Works on the list from the last refresh, so children added since then are skipped.
    /// </summary>
    public void ClearAllLinkInPoints()
    {
        foreach (GameObject obj in m_tempVertObjects)
        {
            obj.GetComponent<MapPoint>().Clear();
        }
    }

    public static AllVerticesDrawer instance
    {
        get { return m_instance; }
    }
}
