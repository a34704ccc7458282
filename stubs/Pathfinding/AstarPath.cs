// Stand-in for the A* Pathfinding Project: the AstarPath component (graphs, scans, work items, graph updates, path queue). Not the vendor's code; written from the game's calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

/// <summary>
/// Holds the graphs. Scans them at Start or on Scan(). Work items and graph
/// updates run in this component's Update (or at once on FlushWorkItems); paths requested by seekers
/// are computed and returned in its first Update of a later frame.
/// </summary>
public class AstarPath : VersionedMonoBehaviour
{
    internal const float MaxNearestNodeDistance = 100f;

    public static AstarPath active;

    public static OnScanDelegate OnLatePostScan;

    public static OnScanDelegate OnGraphsUpdated;

    public AstarData data = new AstarData();

    internal static bool s_areasDirty = true;

    sealed class QueuedWorkItem
    {
        internal AstarWorkItem item;
        internal bool initialized;
    }

    readonly List<QueuedWorkItem> m_workItems = new List<QueuedWorkItem>();
    readonly List<GraphUpdateObject> m_graphUpdates = new List<GraphUpdateObject>();
    readonly List<Path> m_paths = new List<Path>();
    bool m_processingWorkItems;

    public NavGraph[] graphs { get { return data.graphs; } }

    void Awake()
    {
        active = this;
    }

    void Start()
    {
        Scan();
    }

    void OnDestroy()
    {
        if (active == this) active = null;
    }

    void Update()
    {
        PerformWorkItems(false);
        CalculatePaths();
    }

    public void Scan()
    {
        foreach (NavGraph graph in graphs) graph.Scan();
        s_areasDirty = true;
        GraphModifier.Trigger(m => m.OnPostScan());
        if (OnLatePostScan != null) OnLatePostScan(this);
        if (OnGraphsUpdated != null) OnGraphsUpdated(this);
    }

    public void AddWorkItem(Action callback)
    {
        AddWorkItem(new AstarWorkItem(callback));
    }

    public void AddWorkItem(Action<IWorkItemContext> callback)
    {
        AddWorkItem(new AstarWorkItem(() => callback(null)));
    }

    public void AddWorkItem(AstarWorkItem item)
    {
        m_workItems.Add(new QueuedWorkItem { item = item });
    }

    public void FlushWorkItems()
    {
        PerformWorkItems(true);
    }

    /// <summary>Queues the update; it is applied with the work items, between OnGraphsPreUpdate and OnGraphsPostUpdate of the graph modifiers.</summary>
    public void UpdateGraphs(GraphUpdateObject ob)
    {
        if (m_graphUpdates.Count == 0) AddWorkItem(ApplyGraphUpdates);
        m_graphUpdates.Add(ob);
    }

    /// <summary>True while an update waits for its batch; a batch takes its updates off the queue before it applies them.</summary>
    public bool IsAnyGraphUpdateQueued { get { return m_graphUpdates.Count > 0; } }

    public NNInfo GetNearest(Vector3 position, NNConstraint constraint)
    {
        if (constraint == null) constraint = NNConstraint.None;
        NNInfoInternal best = new NNInfoInternal { sqrDistance = float.PositiveInfinity };
        foreach (NavGraph graph in graphs)
        {
            if (!constraint.graphMask.Contains(graph.m_index)) continue;
            NNInfoInternal info = graph.GetNearestForce(position, constraint);
            if (info.node != null && info.sqrDistance < best.sqrDistance) best = info;
        }
        return best.node == null ? default(NNInfo) : new NNInfo(best.node, best.node.ClosestPointOnNode(position));
    }

    void PerformWorkItems(bool force)
    {
        if (m_processingWorkItems) return;
        m_processingWorkItems = true;
        try
        {
            while (m_workItems.Count > 0)
            {
                QueuedWorkItem w = m_workItems[0];
                bool done = true;
                try
                {
                    if (!w.initialized)
                    {
                        w.initialized = true;
                        if (w.item.init != null) w.item.init();
                    }
                    if (w.item.update != null)
                    {
                        done = w.item.update(force);
                        while (force && !done) done = w.item.update(true);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                if (!done) break;
                m_workItems.RemoveAt(0);
            }
        }
        finally
        {
            m_processingWorkItems = false;
        }
    }

    void ApplyGraphUpdates()
    {
        GraphUpdateObject[] updates = m_graphUpdates.ToArray();
        m_graphUpdates.Clear();
        GraphModifier.Trigger(m => m.OnGraphsPreUpdate());
        foreach (GraphUpdateObject guo in updates)
        {
            foreach (NavGraph graph in graphs)
            {
                if (guo.nnConstraint == null || guo.nnConstraint.graphMask.Contains(graph.m_index)) graph.UpdateArea(guo);
            }
        }
        s_areasDirty = true;
        GraphModifier.Trigger(m => m.OnGraphsPostUpdate());
        if (OnGraphsUpdated != null) OnGraphsUpdated(this);
    }

    internal void QueuePath(Path p)
    {
        p.m_queuedAt = Time.realtimeSinceStartup;
        m_paths.Add(p);
    }

    void CalculatePaths()
    {
        List<Path> ready = m_paths.FindAll(p => p.m_queuedAt < Time.realtimeSinceStartup);
        if (ready.Count == 0) return;
        m_paths.RemoveAll(p => p.m_queuedAt < Time.realtimeSinceStartup);
        foreach (Path p in ready)
        {
            if (p.m_canceled) continue;
            try
            {
                p.Calculate();
            }
            catch (Exception e)
            {
                p.Fail(e.Message);
                Debug.LogException(e);
            }
            p.m_done = true;
        }
        foreach (Path p in ready)
        {
            if (p.m_canceled || p.m_seeker == null) continue;
            try
            {
                p.m_seeker.OnPathComplete(p);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    /// <summary>Recomputes the connected areas over walkable nodes of all graphs when something changed.</summary>
    internal static void EnsureAreas()
    {
        if (!s_areasDirty || active == null) return;
        s_areasDirty = false;
        List<GraphNode> all = new List<GraphNode>();
        foreach (NavGraph graph in active.graphs) graph.GetNodes(all.Add);
        foreach (GraphNode n in all) n.m_area = 0;
        uint area = 0;
        Stack<GraphNode> stack = new Stack<GraphNode>();
        ConnectionVisitor visit = (other, cost) =>
        {
            if (other.m_area == 0 && other.Walkable)
            {
                other.m_area = area;
                stack.Push(other);
            }
        };
        foreach (GraphNode start in all)
        {
            if (start.m_area != 0 || !start.Walkable) continue;
            area++;
            start.m_area = area;
            stack.Push(start);
            while (stack.Count > 0) stack.Pop().VisitConnections(visit);
        }
    }
}

namespace Pathfinding
{
    public delegate void OnScanDelegate(AstarPath script);

    public delegate void OnPathDelegate(Path p);

    public abstract class VersionedMonoBehaviour : MonoBehaviour
    {
    }

    public interface IWorkItemContext
    {
    }

    /// <summary>init runs once; update(force) then runs each AstarPath update until it returns true (no update: done after init).</summary>
    public struct AstarWorkItem
    {
        internal Action init;
        internal Func<bool, bool> update;

        public AstarWorkItem(Action init, Func<bool, bool> update = null)
        {
            this.init = init;
            this.update = update;
        }
    }

    /// <summary>
    /// A region of the graphs to update: with updatePhysics the grid cells under the bounds are
    /// scanned again; modifyTag sets the tag of nodes inside the bounds; nnConstraint.graphMask picks
    /// the graphs; trackChangedNodes lists the nodes of the region in changedNodes.
    /// </summary>
    public class GraphUpdateObject
    {
        public Bounds bounds;
        public bool updatePhysics = true;
        public bool modifyTag;
        public int setTag;
        public NNConstraint nnConstraint = NNConstraint.None;
        public bool trackChangedNodes;
        public List<GraphNode> changedNodes;

        public GraphUpdateObject(Bounds b)
        {
            bounds = b;
        }

        internal void Apply(GraphNode node)
        {
            if (trackChangedNodes)
            {
                if (changedNodes == null) changedNodes = new List<GraphNode>();
                changedNodes.Add(node);
            }
            if (modifyTag && bounds.Contains((Vector3)node.position)) node.Tag = (uint)setTag;
        }
    }

    public static class PathUtilities
    {
        /// <summary>True when both nodes are walkable and in the same connected area.</summary>
        public static bool IsPathPossible(GraphNode node1, GraphNode node2)
        {
            if (node1 == null || node2 == null) return false;
            return node1.Walkable && node2.Walkable && node1.Area == node2.Area;
        }
    }

    public static class VectorMath
    {
        /// <summary>
        /// Fraction along linePoint1→linePoint2 where the line leaves the circle (the larger
        /// intersection); where the line misses the circle, the fraction of the point nearest the centre.
        /// </summary>
        public static float LineCircleIntersectionFactor(Vector3 circleCenter, Vector3 linePoint1, Vector3 linePoint2, float radius)
        {
            Vector3 d = linePoint2 - linePoint1;
            float length = d.magnitude;
            if (length < 0.00001f) return 1f;
            d /= length;
            Vector3 f = linePoint1 - circleCenter;
            float b = Vector3.Dot(f, d);
            float disc = b * b - (f.sqrMagnitude - radius * radius);
            return (-b + (float)Math.Sqrt(Math.Max(0f, disc))) / length;
        }
    }
}
