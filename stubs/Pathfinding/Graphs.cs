// Stand-in for the A* Pathfinding Project: grid, layered grid and point graphs. Not the vendor's code; written from the game's calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    /// <summary>
    /// Grid, layered grid and point graphs are built and queried here in a reduced form. A grid
    /// scan takes its heights and obstacles only from rays cast straight down through each cell
    /// centre, so a collider blocks a cell only when that centre ray hits it. The grid is always
    /// axis-aligned. The A* Pathfinding Project's grid graph tests obstacles with a capsule or
    /// sphere of the collision diameter by default, and it can be rotated.
    /// </summary>
    public abstract class NavGraph
    {
        internal int m_index;

        /// <summary>The node nearest to the position, whatever its walkability or tag.</summary>
        public NNInfoInternal GetNearest(Vector3 position)
        {
            return GetNearestUnconstrained(position);
        }

        /// <summary>The nearest node that the constraint accepts (the graph mask is not checked here).</summary>
        public virtual NNInfoInternal GetNearestForce(Vector3 position, NNConstraint constraint)
        {
            return default(NNInfoInternal);
        }

        internal virtual NNInfoInternal GetNearestUnconstrained(Vector3 position)
        {
            return GetNearestForce(position, NNConstraint.None);
        }

        internal abstract void GetNodes(Action<GraphNode> action);

        internal abstract void Scan();

        internal abstract void UpdateArea(GraphUpdateObject guo);

        internal static float SqrDistance(Vector3 a, Vector3 b, bool xz)
        {
            float dx = a.x - b.x, dy = xz ? 0f : a.y - b.y, dz = a.z - b.z;
            return dx * dx + dy * dy + dz * dz;
        }
    }

    /// <summary>Height and obstacle checks of a grid scan.</summary>
    public class GraphCollision
    {
        public LayerMask heightMask = -1;
        public bool collisionCheck = true;
        public LayerMask mask;
        public float height = 2f;
    }

    /// <summary>
    /// A grid of nodes on the surfaces found by rays cast straight down from RayHeight above the
    /// graph centre (colliders of collision.heightMask). A node is unwalkable when no surface is found
    /// or when a collider of collision.mask stands in the column of collision.height above it.
    /// Neighbours (8 directions, diagonals only past two walkable sides) connect when their height
    /// difference is at most maxClimb.
    /// </summary>
    public class GridGraph : NavGraph
    {
        static readonly int[] s_dx = { 0, 1, 0, -1, 1, 1, -1, -1 };
        static readonly int[] s_dz = { -1, 0, 1, 0, -1, 1, 1, -1 };
        const float RayHeight = 100f;

        public Vector3 center;
        public int width;
        public int depth;
        public float nodeSize = 1f;
        public float maxClimb = 0.4f;
        public GraphCollision collision = new GraphCollision();
        public GridNodeBase[] nodes;

        internal readonly uint[] m_costs = new uint[8];
        int m_layerCount = 1;

        public int LayerCount { get { return m_layerCount; } }

        public void SetDimensions(int width, int depth, float nodeSize)
        {
            this.width = width;
            this.depth = depth;
            this.nodeSize = nodeSize;
        }

        internal virtual bool layered { get { return false; } }

        Vector3 origin { get { return center - new Vector3(width * nodeSize * 0.5f, 0f, depth * nodeSize * 0.5f); } }

        internal GridNodeBase NodeAt(int x, int z, int layer)
        {
            return nodes[z * width + x + layer * width * depth];
        }

        internal override void GetNodes(Action<GraphNode> action)
        {
            if (nodes == null) return;
            foreach (GridNodeBase node in nodes)
            {
                if (node != null) action(node);
            }
        }

        internal override void Scan()
        {
            if (nodes != null)
            {
                foreach (GridNodeBase node in nodes)
                {
                    if (node != null) node.Destroy();
                }
            }
            uint straight = (uint)Math.Round(nodeSize * Int3.Precision);
            uint diagonal = (uint)Math.Round(nodeSize * Int3.Precision * Math.Sqrt(2.0));
            for (int i = 0; i < 8; i++) m_costs[i] = i < 4 ? straight : diagonal;

            m_layerCount = 1;
            nodes = new GridNodeBase[width * depth];
            RecalculateCells(0, 0, width - 1, depth - 1);
            AstarPath.s_areasDirty = true;
        }

        void RecalculateCells(int x0, int z0, int x1, int z1)
        {
            for (int z = z0; z <= z1; z++)
            {
                for (int x = x0; x <= x1; x++) RecalculateCell(x, z);
            }
            for (int z = Math.Max(0, z0 - 1); z <= Math.Min(depth - 1, z1 + 1); z++)
            {
                for (int x = Math.Max(0, x0 - 1); x <= Math.Min(width - 1, x1 + 1); x++) CalculateConnections(x, z);
            }
        }

        void RecalculateCell(int x, int z)
        {
            Vector3 cell = origin + new Vector3((x + 0.5f) * nodeSize, 0f, (z + 0.5f) * nodeSize);
            List<float> surfaces = new List<float>();
            List<Vector2> obstacles = new List<Vector2>();
            int heightMask = collision.heightMask;
            int obstacleMask = collision.collisionCheck ? (int)collision.mask : 0;
            RaycastHit[] hits = Physics.RaycastAll(new Ray(cell + Vector3.up * RayHeight, Vector3.down), RayHeight + 0.005f, heightMask | obstacleMask);
            Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
            foreach (RaycastHit hit in hits)
            {
                if (hit.collider.isTrigger) continue;
                int layerBit = 1 << hit.collider.gameObject.layer;
                if ((layerBit & obstacleMask) != 0) obstacles.Add(new Vector2(hit.collider.bounds.min.y, hit.point.y));
                if ((layerBit & heightMask) == 0) continue;
                if (surfaces.Count == 0 || (layered && surfaces[surfaces.Count - 1] - hit.point.y >= characterHeight)) surfaces.Add(hit.point.y);
            }
            bool noGround = surfaces.Count == 0;
            if (noGround) surfaces.Add(center.y);
            surfaces.Reverse();

            List<GridNodeBase> old = new List<GridNodeBase>();
            for (int l = 0; l < m_layerCount; l++)
            {
                GridNodeBase n = NodeAt(x, z, l);
                if (n != null) old.Add(n);
            }
            GridNodeBase[] cellNodes = new GridNodeBase[surfaces.Count];
            for (int l = 0; l < surfaces.Count; l++)
            {
                GridNodeBase match = null;
                float best = 0.5f;
                foreach (GridNodeBase n in old)
                {
                    float d = Math.Abs(((Vector3)n.position).y - surfaces[l]);
                    if (d < best)
                    {
                        best = d;
                        match = n;
                    }
                }
                if (match == null)
                {
                    match = new GridNodeBase { m_gridGraph = this, m_graph = this };
                }
                old.Remove(match);
                match.position = (Int3)new Vector3(cell.x, surfaces[l], cell.z);
                match.Walkable = !noGround && !Blocked(surfaces[l], obstacles);
                cellNodes[l] = match;
            }
            foreach (GridNodeBase n in old) n.Destroy();

            if (cellNodes.Length > m_layerCount)
            {
                GridNodeBase[] grown = new GridNodeBase[width * depth * cellNodes.Length];
                Array.Copy(nodes, grown, nodes.Length);
                nodes = grown;
                m_layerCount = cellNodes.Length;
            }
            for (int l = 0; l < m_layerCount; l++)
            {
                nodes[z * width + x + l * width * depth] = l < cellNodes.Length ? cellNodes[l] : null;
            }
        }

        bool Blocked(float y, List<Vector2> obstacles)
        {
            foreach (Vector2 o in obstacles)
            {
                if (o.y > y + 0.01f && o.x < y + collision.height) return true;
            }
            return false;
        }

        internal virtual float characterHeight { get { return 0f; } }

        void CalculateConnections(int x, int z)
        {
            for (int l = 0; l < m_layerCount; l++)
            {
                GridNodeBase node = NodeAt(x, z, l);
                if (node == null) continue;
                if (node.m_grid == null) node.m_grid = new GridNodeBase[8];
                else Array.Clear(node.m_grid, 0, 8);
                if (!node.Walkable) continue;
                for (int dir = 0; dir < 8; dir++)
                {
                    // A diagonal needs both side neighbours here, as with cutCorners turned off in
                    // the A* Pathfinding Project. That library's default lets a single walkable
                    // side allow the diagonal.
                    if (dir >= 4 && (node.m_grid[dir - 4] == null || node.m_grid[(dir - 3) % 4] == null)) continue;
                    int nx = x + s_dx[dir], nz = z + s_dz[dir];
                    if (nx < 0 || nz < 0 || nx >= width || nz >= depth) continue;
                    GridNodeBase best = null;
                    float bestDy = maxClimb;
                    for (int ol = 0; ol < m_layerCount; ol++)
                    {
                        GridNodeBase other = NodeAt(nx, nz, ol);
                        if (other == null || !other.Walkable) continue;
                        float dy = Math.Abs(other.position.y - node.position.y) / Int3.Precision;
                        if (dy <= bestDy)
                        {
                            bestDy = dy;
                            best = other;
                        }
                    }
                    node.m_grid[dir] = best;
                }
            }
            AstarPath.s_areasDirty = true;
        }

        void CellOf(Vector3 p, out int x, out int z)
        {
            Vector3 o = origin;
            x = Math.Max(0, Math.Min(width - 1, (int)Math.Floor((p.x - o.x) / nodeSize)));
            z = Math.Max(0, Math.Min(depth - 1, (int)Math.Floor((p.z - o.z) / nodeSize)));
        }

        internal override NNInfoInternal GetNearestUnconstrained(Vector3 position)
        {
            NNInfoInternal info = new NNInfoInternal { sqrDistance = float.PositiveInfinity };
            if (nodes == null) return info;
            int x, z;
            CellOf(position, out x, out z);
            for (int l = 0; l < m_layerCount; l++)
            {
                GridNodeBase n = NodeAt(x, z, l);
                if (n == null) continue;
                float d = SqrDistance(position, (Vector3)n.position, false);
                if (d < info.sqrDistance)
                {
                    info.node = n;
                    info.sqrDistance = d;
                }
            }
            return info;
        }

        /// <summary>Searches square rings of cells around the position, up to the nearest-node distance limit.</summary>
        public override NNInfoInternal GetNearestForce(Vector3 position, NNConstraint constraint)
        {
            float limit = AstarPath.MaxNearestNodeDistance;
            NNInfoInternal info = new NNInfoInternal { sqrDistance = limit * limit };
            if (nodes == null) return info;
            bool xz = constraint != null && constraint.distanceXZ;
            int cx, cz;
            CellOf(position, out cx, out cz);
            int maxRing = (int)(limit / nodeSize) + 2;
            for (int r = 0; r <= maxRing; r++)
            {
                float ringDistance = (r - 1) * nodeSize;
                if (ringDistance > 0f && ringDistance * ringDistance > info.sqrDistance) break;
                for (int z = cz - r; z <= cz + r; z++)
                {
                    if (z < 0 || z >= depth) continue;
                    int step = (z == cz - r || z == cz + r) ? 1 : Math.Max(1, 2 * r);
                    for (int x = cx - r; x <= cx + r; x += step)
                    {
                        if (x < 0 || x >= width) continue;
                        for (int l = 0; l < m_layerCount; l++)
                        {
                            GridNodeBase n = NodeAt(x, z, l);
                            if (n == null || (constraint != null && !constraint.Suitable(n))) continue;
                            float d = SqrDistance(position, (Vector3)n.position, xz);
                            if (d < info.sqrDistance)
                            {
                                info.node = n;
                                info.sqrDistance = d;
                            }
                        }
                    }
                }
            }
            return info;
        }

        internal override void UpdateArea(GraphUpdateObject guo)
        {
            if (nodes == null) return;
            Vector3 o = origin;
            Vector3 min = guo.bounds.min, max = guo.bounds.max;
            int x0 = Math.Max(0, (int)Math.Floor((min.x - o.x) / nodeSize));
            int z0 = Math.Max(0, (int)Math.Floor((min.z - o.z) / nodeSize));
            int x1 = Math.Min(width - 1, (int)Math.Floor((max.x - o.x) / nodeSize));
            int z1 = Math.Min(depth - 1, (int)Math.Floor((max.z - o.z) / nodeSize));
            if (x0 > x1 || z0 > z1) return;
            if (guo.updatePhysics) RecalculateCells(x0, z0, x1, z1);
            for (int z = z0; z <= z1; z++)
            {
                for (int x = x0; x <= x1; x++)
                {
                    for (int l = 0; l < m_layerCount; l++)
                    {
                        GridNodeBase n = NodeAt(x, z, l);
                        if (n != null) guo.Apply(n);
                    }
                }
            }
        }
    }

    /// <summary>A grid graph that keeps every surface found in a cell as its own layer, lowest first.</summary>
    public class LayerGridGraph : GridGraph
    {
        internal override bool layered { get { return true; } }

        // Surfaces closer than this below the one above are dropped.
        internal override float characterHeight { get { return 0.5f; } }

        public GridNodeBase GetNode(int x, int z, int layer)
        {
            if (x < 0 || z < 0 || x >= width || z >= depth || layer < 0 || layer >= LayerCount) return null;
            return NodeAt(x, z, layer);
        }
    }

    /// <summary>Nodes added by code, joined by explicit connections.</summary>
    public class PointGraph : NavGraph
    {
        readonly List<PointNode> m_nodes = new List<PointNode>();

        public PointNode AddNode(Int3 position)
        {
            PointNode node = new PointNode { position = position, m_graph = this };
            m_nodes.Add(node);
            AstarPath.s_areasDirty = true;
            return node;
        }

        internal override void GetNodes(Action<GraphNode> action)
        {
            foreach (PointNode node in m_nodes) action(node);
        }

        /// <summary>
        /// Scan does nothing here, so the nodes added by AddNode stay in the graph. The A*
        /// Pathfinding Project's PointGraph builds its nodes on scan from a root transform's
        /// children or from tagged objects.
        /// </summary>
        internal override void Scan()
        {
        }

        public override NNInfoInternal GetNearestForce(Vector3 position, NNConstraint constraint)
        {
            float limit = AstarPath.MaxNearestNodeDistance;
            NNInfoInternal info = new NNInfoInternal { sqrDistance = limit * limit };
            bool xz = constraint != null && constraint.distanceXZ;
            foreach (PointNode n in m_nodes)
            {
                if (constraint != null && !constraint.Suitable(n)) continue;
                float d = SqrDistance(position, (Vector3)n.position, xz);
                if (d < info.sqrDistance)
                {
                    info.node = n;
                    info.sqrDistance = d;
                }
            }
            return info;
        }

        internal override void UpdateArea(GraphUpdateObject guo)
        {
            foreach (PointNode n in m_nodes)
            {
                if (guo.bounds.Contains((Vector3)n.position)) guo.Apply(n);
            }
        }
    }

    public class AstarData
    {
        public NavGraph[] graphs = new NavGraph[0];

        public LayerGridGraph layerGridGraph { get; private set; }

        /// <summary>Adds a graph of the given type (GridGraph, LayerGridGraph or PointGraph) at the next index.</summary>
        public NavGraph AddGraph(Type type)
        {
            NavGraph graph = (NavGraph)Activator.CreateInstance(type);
            graph.m_index = graphs.Length;
            Array.Resize(ref graphs, graphs.Length + 1);
            graphs[graph.m_index] = graph;
            if (layerGridGraph == null && graph is LayerGridGraph) layerGridGraph = (LayerGridGraph)graph;
            return graph;
        }
    }
}
