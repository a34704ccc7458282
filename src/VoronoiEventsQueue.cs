/*
 * Keeps pending events sorted on each Push, highest z first and ties by smaller x first, so Pop
 * returns the event with the largest z.
 */
using System.Collections.Generic;
using UnityEngine;

public class VoronoiEventsQueue
{
    private List<VoronoiEvent> m_queue = new List<VoronoiEvent>();

    public void Draw()
    {
        foreach(VoronoiEvent e in m_queue)
        {
            if(e.type == VoronoiEventType.POINT)
            {
                Gizmos.color = Color.red;
            }
            else
            {
                Gizmos.color = Color.blue;
            }

            Gizmos.DrawCube(e.point, Vector3.one * 0.3f);
        }
    }

    public void Push(VoronoiEvent e)
    {
        m_queue.Add(e);
        m_queue.Sort((x, y) => x.point.z > y.point.z ? -1 : x.point.z != y.point.z ? 1 : x.point.x < y.point.x ? -1 : 1);
    }

    /// <summary>
    /// Throws on an empty queue; check IsEmpty first.
    /// </summary>
    public VoronoiEvent Pop()
    {
        VoronoiEvent result = m_queue[0];
        m_queue.RemoveAt(0);
        return result;
    }

    public void Remove(VoronoiEvent e)
    {
        m_queue.Remove(e);
    }

    public bool IsEmpty()
    {
        return m_queue.Count == 0;
    }
}
