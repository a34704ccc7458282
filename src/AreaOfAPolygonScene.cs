using System.Collections.Generic;
using UnityEngine;

public class AreaOfAPolygonScene : MonoBehaviour
{
    public List<Transform> points;
    public List<Vector3> m_pointsV = new List<Vector3>();
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        m_pointsV.Clear();
        foreach(var item in points)
        {
            // List order defines the polygon's vertex order; the list is rebuilt each frame.
            m_pointsV.Add(item.position);
        }
        
        

        Debug.Log("Area of a polygon " + HandyFunctions.AreaOfAPolygon(m_pointsV));
    }
}
