/*
 * Keeps a scene-wide list of effect prefabs keyed by FX_TYPE. CreateFX clones the first prefab of
 * the requested type as a child of this object at a given position. The helper methods then point
 * each clone's particle shape at a given mesh renderer.
 */
using System.Collections.Generic;
using UnityEngine;

public class FXManager : MonoBehaviour
{
    private static FXManager m_instance;
    
    public List<SimpleFX> m_fxList;

    public static FXManager instance => m_instance;
    void Start()
    {
        // instance is set only here, so it stays null until this object's Start has run.
        m_instance = this;
    }

    void Update()
    {
        
    }

    public GameObject CreateFX(FX_TYPE fxType, Vector3 pos)
    {
        // If no prefab of that type is listed, the method returns null.
        SimpleFX p = m_fxList.Find(x => x.m_fxType == fxType);
        GameObject obj = null;
        if (p != null)
        {
            obj = Instantiate(p.gameObject);
            obj.transform.parent = this.transform;
            obj.transform.position = pos;
        }

        return obj;
    }

    public void CreateBuildingCompletedFX(Transform tr)
    {
        MeshRenderer[] mRs = tr.GetComponentsInChildren<MeshRenderer>();
        // Each mesh renderer in the hierarchy gets its own effect, all placed at the root
        // transform's position; a building with three meshes gets three emitters.
        foreach (MeshRenderer mR in mRs)
        {
            ParticleSystem.ShapeModule shape = this.CreateFX(FX_TYPE.BUILDING_COMPLETED, tr.position).GetComponent<ParticleSystem>().shape;
            shape.meshRenderer = mR;
        }
    }

    public void CreateNeutralCampKillFX(MeshRenderer meshRenderer)
    {
        ParticleSystem.ShapeModule shape = this.CreateFX(FX_TYPE.KILL_NEUTRAL_SPAWN, meshRenderer.transform.position).GetComponent<ParticleSystem>().shape;
        shape.meshRenderer = meshRenderer;
    }
}
