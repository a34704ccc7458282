/*
 * Runs a physics-based A* graph update over a box, then follows it with a tag pass. The tag pass
 * keeps building nodes tagged BUILDING_MESH. UpdateGraph queues the update. OnGraphsPostUpdate,
 * called after graph updates, either allows the tag pass or finishes at once. Update then runs the
 * tag pass as a work item. The tag pass can restore or mark building tags, and then calls
 * UpdateCompleted. UpdateCompleted fires OnGraphUpdated, reruns the texture walkable modifiers and
 * can start a second update or destroy the object. A static dictionary counts, per node, how many
 * updaters have marked it. A static list of enabled updaters backs allUpdatesCompleted.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Profiling;

using Pathfinding;

public class GraphUpdater : GraphModifier
{
    public bool destroyOnUpdate = false;
    public Vector3 updateOnEnableSize = Vector3.zero;
    public bool updateOnEnable = false;
    public bool useNodeUnderTransform = false;
    public bool updateCompleted = true;
    public Vector3 nodesUnderTransformAreaSize = Vector3.one;

    private GraphUpdateObject m_lastGuo = null;
    private Bounds m_bounds;
    private bool m_canUpdateTags;
    private Vector3 m_lastUpdatePosition;
    private Vector3 m_lastUpdateSize;
    private bool m_needSecondUpdate;
    private bool m_dbgIsTower;
    private bool m_updateStarted;
    private bool m_needResetNodesUnderBuilding;
    private bool m_markNodesUnderBuilding;

    /// <summary>
    /// The nodes this updater has counted in the shared dictionary. ClearMyNodesUnderBuilding
    /// releases them.
    /// </summary>
    private List<GraphNode> m_myNodesUnderBuilding = new List<GraphNode>();

    private BaseBuilding m_building;

    private static List<GraphUpdater> m_graphUpdaters = new List<GraphUpdater>();

    /// <summary>
    /// Example: two stacked buildings mark the same node, so its count is 2. Clearing one leaves 1,
    /// and the tag stays. Clearing the other drops it to 0 and restores BASIC_GROUND.
    /// </summary>
    private static Dictionary<GraphNode, uint> allNodesUnderBuilding = new Dictionary<GraphNode, uint>();

    public static bool PERFORMANCE_TEST = false;

    private const int MIN_DEF_STRUCT_TAG_HEIGHT = 4100;

    /// <summary>
    /// Also true when no updater is enabled.
    /// </summary>
    public static bool allUpdatesCompleted
    {
        get
        {
            foreach (var guUpdater in m_graphUpdaters)
            {
                if (!guUpdater.updateCompleted)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public delegate void OnGraphUpdatedHandler();
    public event OnGraphUpdatedHandler OnGraphUpdated;

    /// <summary>
    /// Drops every count without touching the tags of any node.
    /// </summary>
    public static void ClearDictionary()
    {
        allNodesUnderBuilding.Clear();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (updateOnEnable == true)
        {
            UpdateGraph(transform.position, updateOnEnableSize);
        }
        m_graphUpdaters.Add(this);

        m_dbgIsTower = GetComponent<Tower>() != null;

        m_building = GetComponentInParent<BaseBuilding>();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        m_graphUpdaters.Remove(this);

        // Logs an error when the object is disabled while its own update is still pending.
        if (m_updateStarted == true)
        {
            Debug.LogError("GraphUpdater - m_updateStarted - OnDisable");
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (m_updateStarted == true)
        {
            Debug.LogError("GraphUpdater - m_updateStarted - OnDestroy");
        }
    }

    /// <summary>
    /// With twoTimes set, UpdateCompleted repeats the same update once more.
    /// </summary>
    public void UpdateGraph(Vector3 position, Vector3 size, bool twoTimes = false)
    {
        m_updateStarted = true;
        m_needSecondUpdate = twoTimes;
        m_lastUpdatePosition = position;
        m_lastUpdateSize = size;
        // Example: position y=0 with size (4,6,4) gives a centre at y=2, so the box spans -1 to 5
        // and reaches 1 unit below the position.
        m_bounds = new Bounds(position + new Vector3(0f, size.y / 2f - 1f, 0f), size);
        m_lastGuo = new GraphUpdateObject(m_bounds);
        m_lastGuo.updatePhysics = true;
        m_lastGuo.modifyTag = false;
        NNConstraint constraint = NNConstraint.Default;
        // Bits 0 and 3 select graphs 0 and 3.
        constraint.graphMask = (GraphMask)9;
        m_lastGuo.nnConstraint = constraint;
        // This keeps changedNodes filled, which the tag pass needs.
        m_lastGuo.trackChangedNodes = true;

        AstarPath.active.UpdateGraphs(m_lastGuo);
        updateCompleted = false;
        m_canUpdateTags = false;
    }

    public override void OnGraphsPreUpdate() //GraphModifier
    {

    }
    /// <summary>
    /// Tags are not changed here but in the next Update through a work item; with no changed nodes
    /// it finishes once no update is left queued, as this updater's own may still be waiting.
    /// </summary>
    public override void OnGraphsPostUpdate() //GraphModifier
    {
        // This callback fires after any graph update, including other objects' updates, so it acts
        // only while this updater has one pending.
        if (m_updateStarted == true)
        {
            if (m_lastGuo != null && m_lastGuo.changedNodes != null)
            {
                m_canUpdateTags = true;
            }
            else if (!AstarPath.active.IsAnyGraphUpdateQueued)
            {
                UpdateCompleted();
            }
        }
    }

    void Update()
    {
        if (m_canUpdateTags == true)
        {
            // The flag is cleared first, so each post-update callback queues at most one tag pass.
            m_canUpdateTags = false;
            GraphUpdateObject guo = m_lastGuo;
            if (!PERFORMANCE_TEST)
            {
                AstarPath.active.AddWorkItem(new AstarWorkItem(() =>
                {
                    // The captured object is compared with the current one. If a newer UpdateGraph
                    // or UpdateCompleted has replaced it since, this stale pass does nothing.
                    if (guo != m_lastGuo)
                    {
                        return;
                    }
                    List<GraphNode> nodesToUpdate = guo.changedNodes;
                    if (nodesToUpdate != null)
                    {
                        //load existing node tags (It was aded to fix spawning visual traps on bridges in tutorial)
                        foreach (GraphNode node in nodesToUpdate)
                        {
                            LoadNodeTag(node);
                        }
                    }

                    //Get nodes under building parts. So, we can disable their walkable in ImpassabilityPostProcessor
                    if (useNodeUnderTransform)
                    {
                        // This runs after the changed nodes got their tags back, and it swaps in
                        // the nodes under the transform as the set to mark.
                        nodesToUpdate = HandyFunctions.GetNodesUnderTransform(transform, new Bounds(Vector3.zero, nodesUnderTransformAreaSize));
                    }

                    if (nodesToUpdate != null) //nodes from changedNodes or nodes under transform
                    {
                        foreach (GraphNode node in nodesToUpdate)
                        {
                            if (m_markNodesUnderBuilding == true)
                            {
                                AddNodeUnderBuilding(node);
                            }
                        }

                        if (m_markNodesUnderBuilding)
                        {
                            m_markNodesUnderBuilding = false;
                            ClearMyNodesUnderBuilding(); //need for stack x2 building, example II bridges tutorial
                            // Old counts are released only after the new ones are added. Example:
                            // a node this updater already marked goes 1 to 2, then back to 1, so
                            // its tag never flips.
                            m_myNodesUnderBuilding.AddRange(nodesToUpdate);
                        }
                        else if (m_needResetNodesUnderBuilding == true)
                        {
                            m_needResetNodesUnderBuilding = false;
                            ClearMyNodesUnderBuilding(); //Problem: Callback functions that are called when updates are completed can be executed after Destroy()
                            //so, I decided to remove nodes directly when BaseBuilding calls ResetNodesUnderBuilding()
                        }
                    }

                    // Completion runs even when there were no nodes to process.
                    UpdateCompleted();
                }, null));
            }
        }
    }

    private void UpdateCompleted()
    {
        // Handlers run before the state is reset, so they still see updateCompleted as false.
        OnGraphUpdated?.Invoke();

        m_lastGuo = null;
        // A tag pass asked for by another graph update that ran before this one completed has nothing left to tag.
        m_canUpdateTags = false;
        updateCompleted = true;
        m_updateStarted = false;

        if (!PERFORMANCE_TEST)
        {
            // The modifiers get the update box widened by 4 units on x and z, which is 2 per side.
            GraphNodesFromTextureWalkableModifier.AllModifiersModifyNodes(new Bounds(m_bounds.center, m_bounds.size + new Vector3(4f, 0f, 4f)));
        }

        // Destroying takes priority, and a pending second update is dropped.
        if (destroyOnUpdate)
        {
            Destroy(gameObject);
        }
        else if (m_needSecondUpdate)
        {
            // The flag is cleared before the call, and the call passes twoTimes as false, so at
            // most two updates run.
            m_needSecondUpdate = false;
            UpdateGraph(m_lastUpdatePosition, m_lastUpdateSize); //As there may be shelves with dynamic height. Nodes will be ignored during the first update
        }
    }

    private void AddNodeUnderBuilding(GraphNode node)
    {
        if (allNodesUnderBuilding.ContainsKey(node) == false)
        {
            allNodesUnderBuilding.Add(node, 1);
        }
        else
        {
            allNodesUnderBuilding[node]++;
        }

        // The tag is set on every call, even when the node was already counted.
        node.Tag = (uint)Consts.NavTags.BUILDING_MESH;
    }

    /// <summary>
    /// Puts the building tag back on a changed node that is still counted, whatever tag the update
    /// left on it.
    /// </summary>
    private void LoadNodeTag(GraphNode node)
    {
        if (allNodesUnderBuilding.ContainsKey(node))
        {
            node.Tag = (uint)Consts.NavTags.BUILDING_MESH;
        }
    }

    /// <summary>
    /// Returns true only when the count reaches zero and the tag goes back to BASIC_GROUND.
    /// </summary>
    private bool RemoveNodeUnderBuilding(GraphNode node)
    {
        // A node missing from the dictionary is left untouched.
        if (allNodesUnderBuilding.ContainsKey(node))
        {
            allNodesUnderBuilding[node]--;
            if (allNodesUnderBuilding[node] == 0)
            {
                node.Tag = (uint)Consts.NavTags.BASIC_GROUND;
                allNodesUnderBuilding.Remove(node);
                return true;
            }
        }
        return false;
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireCube(transform.position - new Vector3(0, 1, 0), updateOnEnableSize);
    }

    /// <summary>
    /// This only sets a flag. The release happens in a later tag pass, and only if no mark is also
    /// pending. ClearMyNodesUnderBuilding releases the nodes at once.
    /// </summary>
    public void ResetNodesUnderBuilding()
    {
        m_needResetNodesUnderBuilding = true;
    }

    public void MarkNodesUnderBuilding()
    {
        m_markNodesUnderBuilding = true;
    }

    /// <summary>
    /// Each owned node's count goes down once, and the list is emptied.
    /// </summary>
    public void ClearMyNodesUnderBuilding()
    {

        Profiler.BeginSample("ClearMyNodesUnderBuilding");
        int restored = 0;
        foreach (GraphNode node in m_myNodesUnderBuilding)
        {
            if (RemoveNodeUnderBuilding(node))
            {
                restored++;
            }
        }
        m_myNodesUnderBuilding.Clear();
        Profiler.EndSample();
    }
}
