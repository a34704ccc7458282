using System.Linq;
using UnityEngine;
using Xunit;

public class VoronoiTests
{
    [Fact]
    public void SquareLayoutGivesElevenByElevenCellsSharingTheirCorners()
    {
        TestWorld.Fresh();
        // As the scene holds it: the map's Voronoi with an inactive "points" child, so sites are generated.
        GameObject go = new GameObject("Voronoi");
        go.transform.position = new Vector3(120f, 0f, 120f);
        GameObject points = new GameObject("points");
        points.transform.SetParent(go.transform);
        points.SetActive(false);
        Voronoi voronoi = go.AddComponent<Voronoi>();
        GameStart.Set(voronoi, "m_setType", PointSetType.SQUARE);

        voronoi.GenerateCells();

        Assert.Equal(121, voronoi.sites.Count);
        // The 9x9 inner cells are closed; the 40 on the map border are not.
        Assert.Equal(81, voronoi.sites.Count(s => s.isClosed));
        Assert.All(voronoi.sites, s => Assert.All(s.points, p => Assert.Contains(s, p.sites)));

        VoronoiSite center = Nearest(voronoi, go.transform.position);
        VoronoiSite east = Nearest(voronoi, center.position + new Vector3(240f / 11f, 0f, 0f));
        Assert.Equal(2, center.points.Count(p => east.points.Any(q => ReferenceEquals(p, q))));
    }

    static VoronoiSite Nearest(Voronoi voronoi, Vector3 position)
    {
        return voronoi.sites.OrderBy(s => Vector3.Distance(s.position, position)).First();
    }
}
