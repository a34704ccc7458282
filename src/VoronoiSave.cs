/*
 * Copies points and sites into serializable lists, with each site naming its points by id rather
 * than holding them. Init clears both lists first, so calling it again replaces the earlier
 * snapshot.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class VoronoiSave
{
    public List<VoronoiPointSave> points = new List<VoronoiPointSave>();
    public List<VoronoiSiteSave> sites = new List<VoronoiSiteSave>();

    public void Init(List<VoronoiPoint> _points, List<VoronoiSite> _sites)
    {
        points.Clear();
        foreach(VoronoiPoint p in _points)
        {
            VoronoiPointSave point = new VoronoiPointSave();
            point.position.V = p.position;
            point.id = p.id;
            points.Add(point);
        }

        sites.Clear();
        foreach(VoronoiSite s in _sites)
        {
            VoronoiSiteSave site = new VoronoiSiteSave();
            site.id = s.id;
            site.position.V = s.position;
            site.pointsIDs = new List<int>();
            site.isClosed = s.isClosed;

            // Point order within the site is kept.
            foreach(VoronoiPoint p in s.points)
            {
                site.pointsIDs.Add(p.id);
            }

            sites.Add(site);
        }
    }
}
