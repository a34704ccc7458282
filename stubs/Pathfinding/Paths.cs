// Stand-in for the A* Pathfinding Project: paths and the A* search over graph nodes. Not the vendor's code; written from the game's calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    /// <summary>
    /// Each path is computed in a single call to Calculate. It finds the start and end nodes
    /// through AstarPath.active.GetNearest, runs the shared heap search in PathSearch, and writes
    /// nodes and points into path and vectorPath. A failure only records the message that error
    /// reports.
    /// </summary>
    public abstract class Path
    {
        public List<Vector3> vectorPath = new List<Vector3>();
        public List<GraphNode> path = new List<GraphNode>();

        internal Seeker m_seeker;
        internal GraphMask m_graphMask = -1;
        internal int m_tags = -1;
        internal int[] m_tagPenalties;
        internal float m_queuedAt;
        internal bool m_done;
        internal bool m_canceled;
        string m_errorLog;

        public bool error { get { return m_errorLog != null; } }

        internal abstract void Calculate();

        internal void Fail(string message)
        {
            m_errorLog = message;
        }

        /// <summary>Walkable nodes of a traversable tag on the masked graphs.</summary>
        internal NNConstraint Constraint()
        {
            return new NNConstraint { graphMask = m_graphMask, tags = m_tags };
        }

        internal bool CanTraverse(GraphNode node)
        {
            return node.Walkable && ((m_tags >> (int)node.Tag) & 1) != 0;
        }

        internal uint TraversalCost(GraphNode node)
        {
            int tagPenalty = m_tagPenalties != null && node.Tag < m_tagPenalties.Length ? m_tagPenalties[node.Tag] : 0;
            return node.Penalty + (uint)Math.Max(0, tagPenalty);
        }

        /// <summary>Nodes from the search start to node, and their positions with the ends moved to the requested points on the end nodes.</summary>
        internal static void Trace(GraphNode node, Vector3 from, Vector3 to, List<GraphNode> nodes, List<Vector3> points)
        {
            for (GraphNode n = node; n != null; n = n.m_parent) nodes.Add(n);
            nodes.Reverse();
            foreach (GraphNode n in nodes) points.Add((Vector3)n.position);
            if (points.Count == 1) points.Add(points[0]);
            // The end points are moved onto the requested points here. In the A* Pathfinding
            // Project the path itself keeps node positions, and the Seeker's start/end modifier
            // moves the ends.
            points[0] = nodes[0].ClosestPointOnNode(from);
            points[points.Count - 1] = node.ClosestPointOnNode(to);
        }
    }

    /// <summary>A path from a start point to an end point. An end in another area is moved to the nearest node reachable from the start.</summary>
    public class ABPath : Path
    {
        public Vector3 originalEndPoint;
        internal Vector3 m_originalStartPoint;

        internal ABPath(Vector3 start, Vector3 end)
        {
            m_originalStartPoint = start;
            originalEndPoint = end;
        }

        internal override void Calculate()
        {
            NNConstraint nn = Constraint();
            GraphNode start = AstarPath.active.GetNearest(m_originalStartPoint, nn).node;
            if (start == null)
            {
                Fail("Couldn't find a node close to the start point");
                return;
            }
            nn.constrainArea = true;
            nn.area = (int)start.Area;
            GraphNode end = AstarPath.active.GetNearest(originalEndPoint, nn).node;
            if (end == null)
            {
                Fail("Couldn't find a node close to the end point");
                return;
            }
            GraphNode found = PathSearch.Run(this, start, end, n => n == end);
            if (found == null)
            {
                Fail("Searched whole area but could not find target");
                return;
            }
            Trace(found, m_originalStartPoint, originalEndPoint, path, vectorPath);
        }
    }

    /// <summary>
    /// Only a start and an end are used here. The A* Pathfinding Project's XPath also takes an
    /// ending condition, which can stop the search at a node other than the end.
    /// </summary>
    public class XPath : ABPath
    {
        internal XPath(Vector3 start, Vector3 end) : base(start, end)
        {
        }
    }

    /// <summary>
    /// Paths from one start to several targets. With pathsForAll the search runs until every
    /// reachable target is found, otherwise it stops at the cheapest one; chosenTarget is the
    /// cheapest target found, whose path is also in vectorPath/path.
    /// </summary>
    public class MultiTargetPath : ABPath
    {
        public List<Vector3>[] vectorPaths;
        public List<GraphNode>[] nodePaths;
        public int chosenTarget = -1;
        public bool[] targetsFound;
        public Vector3[] originalTargetPoints;
        readonly bool m_pathsForAll;

        internal MultiTargetPath(Vector3 start, Vector3[] targets, bool pathsForAll) : base(start, start)
        {
            originalTargetPoints = targets;
            m_pathsForAll = pathsForAll;
            vectorPaths = new List<Vector3>[targets.Length];
            nodePaths = new List<GraphNode>[targets.Length];
            targetsFound = new bool[targets.Length];
        }

        internal override void Calculate()
        {
            NNConstraint nn = Constraint();
            GraphNode start = AstarPath.active.GetNearest(m_originalStartPoint, nn).node;
            if (start == null)
            {
                Fail("Couldn't find a node close to the start point");
                return;
            }
            Dictionary<GraphNode, List<int>> targets = new Dictionary<GraphNode, List<int>>();
            for (int i = 0; i < originalTargetPoints.Length; i++)
            {
                GraphNode node = AstarPath.active.GetNearest(originalTargetPoints[i], nn).node;
                if (node == null || node.Area != start.Area) continue;
                List<int> list;
                if (!targets.TryGetValue(node, out list)) targets[node] = list = new List<int>();
                list.Add(i);
            }
            int remaining = targets.Count;
            if (remaining > 0)
            {
                PathSearch.Run(this, start, null, n =>
                {
                    List<int> list;
                    if (!targets.TryGetValue(n, out list)) return false;
                    foreach (int i in list)
                    {
                        targetsFound[i] = true;
                        nodePaths[i] = new List<GraphNode>();
                        vectorPaths[i] = new List<Vector3>();
                        Trace(n, m_originalStartPoint, originalTargetPoints[i], nodePaths[i], vectorPaths[i]);
                        if (chosenTarget < 0) chosenTarget = i;
                    }
                    return !m_pathsForAll || --remaining == 0;
                });
            }
            if (chosenTarget < 0)
            {
                Fail("No target was reachable");
                return;
            }
            originalEndPoint = originalTargetPoints[chosenTarget];
            path = nodePaths[chosenTarget];
            vectorPath = vectorPaths[chosenTarget];
        }
    }

    /// <summary>A* (Dijkstra without an end node) over node connections, honouring walkability, traversable tags and penalties.</summary>
    internal static class PathSearch
    {
        static uint s_searchId;
        static readonly List<GraphNode> s_heap = new List<GraphNode>();

        /// <summary>Returns the first closed node for which isTarget is true, or null when the reachable nodes run out.</summary>
        internal static GraphNode Run(Path p, GraphNode start, GraphNode end, Func<GraphNode, bool> isTarget)
        {
            uint id = ++s_searchId;
            s_heap.Clear();
            start.m_searchId = id;
            start.m_g = 0;
            start.m_parent = null;
            start.m_f = Heuristic(start, end);
            Push(start);
            GraphNode current = null;
            ConnectionVisitor relax = (other, cost) =>
            {
                if (!p.CanTraverse(other)) return;
                uint g = current.m_g + cost + p.TraversalCost(other);
                if (other.m_searchId != id)
                {
                    other.m_searchId = id;
                    other.m_g = g;
                    other.m_parent = current;
                    other.m_f = g + Heuristic(other, end);
                    Push(other);
                }
                else if (other.m_heapIndex >= 0 && g < other.m_g)
                {
                    other.m_f -= other.m_g - g;
                    other.m_g = g;
                    other.m_parent = current;
                    Up(other.m_heapIndex);
                }
            };
            while (s_heap.Count > 0)
            {
                current = Pop();
                if (isTarget(current))
                {
                    s_heap.Clear();
                    return current;
                }
                current.VisitConnections(relax);
            }
            return null;
        }

        static uint Heuristic(GraphNode node, GraphNode end)
        {
            return end == null ? 0 : (uint)(node.position - end.position).costMagnitude;
        }

        static void Push(GraphNode node)
        {
            node.m_heapIndex = s_heap.Count;
            s_heap.Add(node);
            Up(node.m_heapIndex);
        }

        static GraphNode Pop()
        {
            GraphNode top = s_heap[0];
            GraphNode last = s_heap[s_heap.Count - 1];
            s_heap.RemoveAt(s_heap.Count - 1);
            top.m_heapIndex = -1;
            if (s_heap.Count > 0)
            {
                s_heap[0] = last;
                last.m_heapIndex = 0;
                Down(0);
            }
            return top;
        }

        static void Up(int i)
        {
            GraphNode node = s_heap[i];
            while (i > 0)
            {
                int parent = (i - 1) / 2;
                if (s_heap[parent].m_f <= node.m_f) break;
                s_heap[i] = s_heap[parent];
                s_heap[i].m_heapIndex = i;
                i = parent;
            }
            s_heap[i] = node;
            node.m_heapIndex = i;
        }

        static void Down(int i)
        {
            GraphNode node = s_heap[i];
            int count = s_heap.Count;
            while (true)
            {
                int child = 2 * i + 1;
                if (child >= count) break;
                if (child + 1 < count && s_heap[child + 1].m_f < s_heap[child].m_f) child++;
                if (s_heap[child].m_f >= node.m_f) break;
                s_heap[i] = s_heap[child];
                s_heap[i].m_heapIndex = i;
                i = child;
            }
            s_heap[i] = node;
            node.m_heapIndex = i;
        }
    }
}
