/*
 * A terrain slope tied to the edge between two Voronoi point objects. For saving, it stores the
 * ids of both points; on load, it turns those ids back into objects through Map.
 */
using UnityEngine;

public class TerrainSlope : BaseResource
{
    [SerializeField] GameObject m_A = null;
    [SerializeField] GameObject m_B = null;

    public void InitPoints(GameObject A, GameObject B)
    {
        m_A = A;
        m_B = B;
    }

    /// <summary>
    /// Order-independent: (A, B) and (B, A) name the same edge.
    /// </summary>
    public bool IsOnEdge(GameObject A, GameObject B)
    {
        if ((m_A == A && m_B == B) || (m_A == B && m_B == A))
            return true;

        return false;
    }

    public override void ApplySaveData(ResourceSave save)
    {
        base.ApplySaveData(save);

        // Writes into the save object, so save must be a TerrainSlopeSave or the cast throws, and
        // both end objects need a VoronoiPoint component.
        TerrainSlopeSave slopeSave = (TerrainSlopeSave)save;
        slopeSave.A = m_A.GetComponent<VoronoiPoint>().id;
        slopeSave.B = m_B.GetComponent<VoronoiPoint>().id;
    }

    public override void Load(ResourceSave save)
    {
        base.Load(save);
        TerrainSlopeSave slopeSave = (TerrainSlopeSave)save;
        // The point ids must exist on the map when this runs.
        m_A = Map.instance.GetVoronoiPoint(slopeSave.A).gameObject;
        m_B = Map.instance.GetVoronoiPoint(slopeSave.B).gameObject;
    }

    public GameObject A { get { return m_A; } }
    public GameObject B { get { return m_B; } }
}
