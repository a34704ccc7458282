using UnityEngine;

using Pathfinding;


public class NavTagTestChanger : MonoBehaviour
{
    public Consts.NavTags m_tag;
    // Start is called before the first frame update
    void Start()
    {
      
    }

    void OnEnable()
    {
        // Retags the graph nodes inside the BoxCollider bounds each time this is enabled; needs a
        // BoxCollider and an active AstarPath.
        GraphUpdateObject guo = new GraphUpdateObject(GetComponent<BoxCollider>().bounds);
        guo.modifyTag = true;
        guo.setTag = (int)m_tag;
        // Bit 0 only, limiting the update to the first graph.
        guo.nnConstraint.graphMask = 1; // Arg, it is a mask, not an int
        // Walkability is left as is; only the tag changes.
        guo.updatePhysics = false;
        AstarPath.active.UpdateGraphs(guo);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
