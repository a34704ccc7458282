/*
 * Setting needRebuild makes the next Update clear the flag and ask A* Pathfinding to update the
 * graphs inside a box of m_meshRebuildSize centred on this object, re-checking physics within that
 * box.
 */
using UnityEngine;
using Pathfinding;

public class TestGraphRebuild : MonoBehaviour
{
    public Vector3 m_meshRebuildSize = Vector3.one;
    public bool needRebuild;

    // Update is called once per frame
    void Update()
    {
        if (needRebuild)
        {
            needRebuild = false;
            UpdateMeshUnderBuildng();
        }
    }

    public void UpdateMeshUnderBuildng()
    {
        GraphUpdateObject guo = new GraphUpdateObject(new Bounds(transform.position, m_meshRebuildSize));
        guo.updatePhysics = true;
        AstarPath.active.UpdateGraphs(guo);
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireCube(transform.position, m_meshRebuildSize);
    }
}
