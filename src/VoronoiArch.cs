using UnityEngine;

/// <summary>
/// A parabola of the beach line. position is its focus, the site flattened to the sweep plane
/// (y = 0, where breakpoints and circle centres are computed).
/// </summary>
public class VoronoiArch
{
    public VoronoiArch(VoronoiSite site)
    {
        this.site = site;
        Vector3 sitePosition = site.position;
        position = new Vector3(sitePosition.x, 0, sitePosition.z);
    }

    public VoronoiSite site { get; private set; }
    public Vector3 position { get; private set; }
}
