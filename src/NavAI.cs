using UnityEngine;

namespace Pathfinding
{
    /// <summary>
    /// The agents' mover: AIPath plus the nearest units and terrain graph nodes, kept fresh as the
    /// agent moves, and the ground raycast under the agent that surface checks read.
    /// </summary>
    public class NavAI : AIPath
    {
        /// <summary>
        /// Automatic repath every repathRate seconds (with canSearch); when off, paths are only
        /// searched on request or for a new destination.
        /// </summary>
        public bool useAutoRepath = true;

        private WithGraphNodeNoMono m_graphNodes = new WithGraphNodeNoMono();
        private bool m_graphNodesUpdated = false;
        private Vector3 m_lastGraphNodesPosition;

        private bool m_repathASAP = false;
        private Vector3 m_searchedDestination;

        private RaycastHit m_lastRaycastHit;
        private bool m_raycastedOnce = false;
        private Vector3 m_lastRaycastPosition;

        private Vector3 m_lastPosition;
        private bool m_inVerticalMove = false;

        protected override void OnEnable()
        {
            base.OnEnable();
            m_lastPosition = position;
        }

        protected override void Update()
        {
            base.Update();

            Vector3 pos = position;
            Vector3 delta = pos - m_lastPosition;
            float horizontal = new Vector2(delta.x, delta.z).magnitude;
            // Climbing stairs inside towers moves the agent more up or down than sideways.
            m_inVerticalMove = canMove && Mathf.Abs(delta.y) > horizontal && Mathf.Abs(delta.y) > 0.0001f;
            m_lastPosition = pos;

            if (!m_raycastedOnce || pos != m_lastRaycastPosition)
            {
                RaycastGround(pos);
            }

            if (!m_graphNodesUpdated || Vector3.Distance(pos, m_lastGraphNodesPosition) > Consts.MIN_UPDATE_AGENT_CELL_DISTANCE)
            {
                UdateNearestNode(pos);
            }
        }

        protected override bool shouldRecalculatePath
        {
            get
            {
                // A new destination is searched at once, with or without auto repath.
                if (m_repathASAP || (destination != m_searchedDestination && !float.IsPositiveInfinity(destination.x)))
                {
                    return true;
                }
                return useAutoRepath && base.shouldRecalculatePath;
            }
        }

        public override void SearchPath()
        {
            m_repathASAP = false;
            m_searchedDestination = destination;
            base.SearchPath();
        }

        /// <summary>
        /// The next Update searches a new path, whether or not auto repath is on.
        /// </summary>
        public void RepathASAP()
        {
            m_repathASAP = true;
        }

        /// <summary>
        /// Hands a path to NavAI; agents own the seeker callback and forward the paths they accept.
        /// </summary>
        public void _OnPathComplete(Path p)
        {
            OnPathComplete(p);
        }

        public void Teleport(Vector3 newPosition, bool clearPath, bool updateNearestNode)
        {
            Teleport(newPosition, clearPath);
            if (updateNearestNode)
            {
                UdateNearestNode(newPosition);
            }
        }

        public void UdateNearestNode(Vector3 pos)
        {
            m_graphNodesUpdated = true;
            m_lastGraphNodesPosition = pos;
            m_graphNodes.position = pos;
            m_graphNodes.UpdateNode();
        }

        /// <summary>
        /// Casts down from half the agent's height to as far below its feet, and keeps the nearest
        /// hit that is not a trigger, an agent, or this agent's own collider.
        /// </summary>
        private void RaycastGround(Vector3 pos)
        {
            m_raycastedOnce = true;
            m_lastRaycastPosition = pos;
            m_lastRaycastHit = new RaycastHit();

            float bestDistance = float.PositiveInfinity;
            RaycastHit[] hits = Physics.RaycastAll(new Ray(pos + Vector3.up * height * 0.5f, Vector3.down), height, -1);
            foreach (RaycastHit hit in hits)
            {
                int layer = hit.collider.gameObject.layer;
                if (hit.collider.isTrigger || layer == Consts.LAYER_PLAYER_INT || layer == Consts.LAYER_ENEMY_INT || IsOwnCollider(hit.collider))
                {
                    continue;
                }
                if (hit.distance < bestDistance)
                {
                    bestDistance = hit.distance;
                    m_lastRaycastHit = hit;
                }
            }
        }

        private bool IsOwnCollider(Collider collider)
        {
            for (Transform t = collider.transform; t != null; t = t.parent)
            {
                if (t == transform)
                {
                    return true;
                }
            }
            return false;
        }

        public GraphNode unitsGraphNode
        {
            get
            {
                if (!m_graphNodesUpdated)
                {
                    UdateNearestNode(position);
                }
                return m_graphNodes.unitsGraphNode;
            }
        }

        public GraphNode terrainGraphNode
        {
            get
            {
                if (!m_graphNodesUpdated)
                {
                    UdateNearestNode(position);
                }
                return m_graphNodes.terrainGraphNode;
            }
        }

        public RaycastHit lastRaycastHit
        {
            get
            {
                return m_lastRaycastHit;
            }
        }

        public bool raycastedOnce
        {
            get
            {
                return m_raycastedOnce;
            }
        }

        public bool inVerticalMove
        {
            get
            {
                return m_inVerticalMove;
            }
        }

        public new PathInterpolator interpolator
        {
            get
            {
                return base.interpolator;
            }
        }
    }
}
