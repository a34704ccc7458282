// Stand-in for the A* Pathfinding Project: graph nodes, Int3, nearest-node constraints. Not the vendor's code; written from the game's calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    /// <summary>Integer position, 1000 units per world unit.</summary>
    public struct Int3
    {
        /// <summary>
        /// Graph nodes keep their own search scratch values, connection lists and area. Every
        /// member that changes walkability, links or destruction sets AstarPath.s_areasDirty. Grid
        /// nodes report their eight neighbours with the owning graph's m_costs, and then any links
        /// added by code.
        /// </summary>
        internal const float Precision = 1000f;

        public int x;
        public int y;
        public int z;

        public Int3(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public float magnitude { get { return (float)Math.Sqrt((double)x * x + (double)y * y + (double)z * z); } }

        public int costMagnitude { get { return (int)Math.Round(magnitude); } }

        public static Int3 operator -(Int3 lhs, Int3 rhs) { return new Int3(lhs.x - rhs.x, lhs.y - rhs.y, lhs.z - rhs.z); }

        public static explicit operator Int3(Vector3 ob)
        {
            return new Int3((int)Math.Round(ob.x * Precision), (int)Math.Round(ob.y * Precision), (int)Math.Round(ob.z * Precision));
        }

        public static implicit operator Vector3(Int3 ob) { return new Vector3(ob.x / Precision, ob.y / Precision, ob.z / Precision); }
    }

    [Serializable]
    public struct GraphMask
    {
        internal int value;

        public static implicit operator GraphMask(int mask) { return new GraphMask { value = mask }; }

        internal bool Contains(int graphIndex) { return ((value >> graphIndex) & 1) != 0; }
    }

    internal delegate void ConnectionVisitor(GraphNode other, uint cost);

    public abstract class GraphNode
    {
        public Int3 position;

        internal NavGraph m_graph;
        internal uint m_area;
        internal List<GraphNode> m_links;
        internal List<uint> m_linkCosts;
        bool m_walkable = true;
        bool m_destroyed;

        // Search state, valid while m_searchId matches the running search.
        internal uint m_searchId;
        internal uint m_g;
        internal uint m_f;
        internal GraphNode m_parent;
        internal int m_heapIndex;

        public uint Tag { get; set; }

        public uint Penalty { get; set; }

        public bool Walkable
        {
            get { return m_walkable; }
            set
            {
                if (m_walkable == value) return;
                m_walkable = value;
                AstarPath.s_areasDirty = true;
            }
        }

        /// <summary>Connected component over walkable nodes; 0 for unwalkable nodes.</summary>
        public uint Area
        {
            get
            {
                AstarPath.EnsureAreas();
                return m_area;
            }
        }

        public bool Destroyed { get { return m_destroyed; } }

        public void GetConnections(Action<GraphNode> action)
        {
            VisitConnections((other, cost) => action(other));
        }

        internal virtual void VisitConnections(ConnectionVisitor visitor)
        {
            if (m_links == null) return;
            for (int i = 0; i < m_links.Count; i++) visitor(m_links[i], m_linkCosts[i]);
        }

        public void AddConnection(GraphNode node, uint cost)
        {
            if (m_links == null)
            {
                m_links = new List<GraphNode>();
                m_linkCosts = new List<uint>();
            }
            int i = m_links.IndexOf(node);
            if (i >= 0)
            {
                m_linkCosts[i] = cost;
                return;
            }
            m_links.Add(node);
            m_linkCosts.Add(cost);
            AstarPath.s_areasDirty = true;
        }

        public bool ContainsConnection(GraphNode node)
        {
            bool found = false;
            VisitConnections((other, cost) => found |= other == node);
            return found;
        }

        internal void RemoveConnection(GraphNode node)
        {
            if (m_links == null) return;
            int i = m_links.IndexOf(node);
            if (i < 0) return;
            m_links.RemoveAt(i);
            m_linkCosts.RemoveAt(i);
            AstarPath.s_areasDirty = true;
        }

        public void ClearConnections(bool alsoReverse)
        {
            if (m_links == null) return;
            if (alsoReverse)
            {
                foreach (GraphNode other in m_links) other.RemoveConnection(this);
            }
            m_links.Clear();
            m_linkCosts.Clear();
            AstarPath.s_areasDirty = true;
        }

        internal virtual void Destroy()
        {
            ClearConnections(true);
            m_destroyed = true;
            m_walkable = false;
            AstarPath.s_areasDirty = true;
        }

        /// <summary>The point of this node nearest to p (for grid nodes: p clamped to the node's cell, at the node's height).</summary>
        internal virtual Vector3 ClosestPointOnNode(Vector3 p)
        {
            return (Vector3)position;
        }
    }

    public class PointNode : GraphNode
    {
        internal PointNode()
        {
        }
    }

    public class GridNodeBase : GraphNode
    {
        internal GridGraph m_gridGraph;
        internal GridNodeBase[] m_grid;

        internal GridNodeBase()
        {
        }

        internal override void VisitConnections(ConnectionVisitor visitor)
        {
            if (m_grid != null)
            {
                for (int i = 0; i < 8; i++)
                {
                    if (m_grid[i] != null) visitor(m_grid[i], m_gridGraph.m_costs[i]);
                }
            }
            base.VisitConnections(visitor);
        }

        internal override void Destroy()
        {
            m_grid = null;
            base.Destroy();
        }

        internal override Vector3 ClosestPointOnNode(Vector3 p)
        {
            Vector3 c = (Vector3)position;
            float h = m_gridGraph.nodeSize * 0.5f;
            return new Vector3(Math.Max(c.x - h, Math.Min(c.x + h, p.x)), c.y, Math.Max(c.z - h, Math.Min(c.z + h, p.z)));
        }
    }

    public class NNConstraint
    {
        public GraphMask graphMask = -1;
        public bool constrainWalkability = true;
        public bool walkable = true;
        public bool constrainTags = true;
        public int tags = -1;
        public bool distanceXZ;
        internal bool constrainArea;
        internal int area = -1;

        public static NNConstraint Default { get { return new NNConstraint(); } }

        public static NNConstraint None
        {
            get { return new NNConstraint { constrainWalkability = false, constrainTags = false }; }
        }

        internal bool Suitable(GraphNode node)
        {
            if (constrainWalkability && node.Walkable != walkable) return false;
            if (constrainArea && area >= 0 && node.Area != (uint)area) return false;
            if (constrainTags && ((tags >> (int)node.Tag) & 1) == 0) return false;
            return true;
        }
    }

    public struct NNInfoInternal
    {
        public GraphNode node;
        internal float sqrDistance;
    }

    public struct NNInfo
    {
        public readonly GraphNode node;
        public readonly Vector3 position;

        internal NNInfo(GraphNode node, Vector3 position)
        {
            this.node = node;
            this.position = position;
        }
    }
}
