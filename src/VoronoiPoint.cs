using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A corner of the Voronoi cells: where edges meet, where an edge leaves the map, or a map corner.
/// sites lists every cell that has this corner; a MapPoint sits on the same GameObject.
/// </summary>
public class VoronoiPoint : MonoBehaviourWithID
{
    private List<VoronoiSite> m_sites = new List<VoronoiSite>();

    public Vector3 position { get { return transform.position; } }
    public List<VoronoiSite> sites { get { return m_sites; } }

    /// <summary>
    /// Each edge reports both its sites for both its ends, so repeats are ignored.
    /// </summary>
    public void AddSite(VoronoiSite site)
    {
        if (!m_sites.Contains(site))
        {
            m_sites.Add(site);
        }
    }
}
