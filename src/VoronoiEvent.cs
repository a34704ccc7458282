/*
 * Models the events queued in a Voronoi construction. The base class carries a type and a point.
 * VoronoiEventPoint is built from a site and takes its position and name. VoronoiEventCircle holds
 * a centre and the BeachNode arch it refers to. Both subclasses set m_type themselves in their
 * constructors.
 */
using HexasphereGrid;
using Unity.Collections;
using UnityEngine;

public class VoronoiEvent
{
    public VoronoiEvent()
    {

    }

    public VoronoiEventType type { get { return m_type; } }
    public Vector3 point { get { return m_point; } }
    protected VoronoiEventType m_type;
    protected Vector3 m_point = Vector3.zero;
    public string m_name = "";
}

public class VoronoiEventCircle : VoronoiEvent
{
    public VoronoiEventCircle(Vector3 center, Vector3 point, BeachNode arch)
    {
        m_type = VoronoiEventType.CIRCLE;
        // point and center are stored separately; the point need not equal the centre.
        m_point = point;
        m_arch = arch;
        m_center = center;
    }

    Vector3 m_center = Vector3.zero;
    BeachNode m_arch;

    public Vector3 center { get { return m_center; } }
    public BeachNode arch { get { return m_arch; } }
}

public class VoronoiEventPoint : VoronoiEvent
{
    public VoronoiEventPoint(VoronoiSite site)
    {
        m_type = VoronoiEventType.POINT;
        m_site = site;
        // The event's point and name copy the site's at construction time.
        m_point = site.position;
        m_name = site.name;
    }

    VoronoiSite m_site;
    public VoronoiSite site { get { return m_site; } }
}
