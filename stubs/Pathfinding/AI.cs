// Stand-in for the A* Pathfinding Project: the movement scripts (AIBase, AIPath, RichAI) and their path interpolator. Not the vendor's code; written from the game's calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    /// <summary>
    /// Moves the transform along the current path at maxSpeed each frame (the height follows the
    /// path points; off the path it walks onto it) and turns it towards the movement at
    /// rotationSpeed degrees a second. Paths come back through the Seeker's pathCallback, which
    /// the component joins while enabled. With canSearch it asks for a new path to destination
    /// every repathRate seconds.
    /// </summary>
    public abstract class AIBase : VersionedMonoBehaviour
    {
        public float radius = 0.5f;
        public float height = 2f;
        public bool canMove = true;
        public bool canSearch = true;
        public float repathRate = 0.5f;
        public float maxSpeed = 1f;
        public float maxAcceleration = -2.5f;
        public float rotationSpeed = 360f;
        public bool enableRotation = true;
        public bool updatePosition = true;
        public bool updateRotation = true;
        public float pickNextWaypointDist = 2f;
        public bool constrainInsideGraph;
        public RVODestinationCrowdedBehavior rvoDensityBehavior = new RVODestinationCrowdedBehavior();

        // The end of the path counts as reached this close to it.
        const float ArriveDistance = 0.2f;

        protected Seeker seeker;
        protected readonly PathInterpolator interpolator = new PathInterpolator();

        Vector3 m_destination = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
        Vector3 m_simulatedPosition;
        Vector3 m_velocity;
        float m_lastRepath = float.NegativeInfinity;

        public Vector3 destination { get { return m_destination; } set { m_destination = value; } }

        public Vector3 position { get { return updatePosition ? transform.position : m_simulatedPosition; } }

        public Vector3 velocity { get { return m_velocity; } }

        public bool isStopped { get; set; }

        public bool reachedEndOfPath { get; protected set; }

        public Vector3 steeringTarget { get { return interpolator.valid ? interpolator.nextPoint : position; } }

        public float remainingDistance
        {
            get { return interpolator.valid ? interpolator.remainingDistance + XZ(interpolator.position - position).magnitude : float.PositiveInfinity; }
        }

        public bool reachedDestination
        {
            get { return reachedEndOfPath && interpolator.valid && remainingDistance + XZ(destination - interpolator.endPoint).magnitude <= ArriveDistance; }
        }

        protected virtual bool shouldRecalculatePath
        {
            get { return canSearch && Time.time - m_lastRepath >= repathRate && !seeker.pending && !float.IsPositiveInfinity(destination.x); }
        }

        public virtual void FindComponents()
        {
            seeker = GetComponent<Seeker>();
        }

        protected virtual void OnEnable()
        {
            FindComponents();
            m_simulatedPosition = transform.position;
            seeker.pathCallback += OnPathComplete;
        }

        protected virtual void OnDisable()
        {
            ClearPath();
            seeker.pathCallback -= OnPathComplete;
            m_velocity = Vector3.zero;
        }

        protected virtual void Update()
        {
            if (shouldRecalculatePath) SearchPath();
            float dt = Time.deltaTime;
            Vector3 from = position;
            if (!canMove || isStopped || !interpolator.valid || dt <= 0f)
            {
                m_velocity = Vector3.zero;
                return;
            }
            // Off its path (as when a new path from the middle of stairs starts at the nearest node) it walks onto the path
            // ahead of the nearest point rather than being put there.
            float walk = maxSpeed * dt;
            if ((interpolator.position - from).sqrMagnitude > walk * walk) interpolator.MoveToClosestPoint(from);
            interpolator.MoveAlong(walk);
            Vector3 next = Vector3.MoveTowards(from, interpolator.position, walk);
            m_velocity = (next - from) / dt;
            m_simulatedPosition = next;
            if (updatePosition) transform.position = next;
            Vector3 move = XZ(next - from);
            if (updateRotation && enableRotation && move.sqrMagnitude > 1e-8f)
            {
                float yaw = transform.eulerAngles.y;
                float target = (float)(Math.Atan2(move.x, move.z) * 180.0 / Math.PI);
                float delta = ((target - yaw) % 360f + 540f) % 360f - 180f;
                float step = rotationSpeed * dt;
                transform.rotation = Quaternion.Euler(0f, yaw + Math.Max(-step, Math.Min(step, delta)), 0f);
            }
            if (remainingDistance <= ArriveDistance) reachedEndOfPath = true;
        }

        /// <summary>Asks the Seeker for a path from the current position to destination (nothing while destination is unset).</summary>
        public virtual void SearchPath()
        {
            if (float.IsPositiveInfinity(destination.x)) return;
            m_lastRepath = Time.time;
            seeker.StartPath(position, destination, null, seeker.graphMask);
        }

        /// <summary>null clears the path and cancels the pending request; a computed path is followed at once.</summary>
        public void SetPath(Path path)
        {
            if (path == null) ClearPath();
            else OnPathComplete(path);
        }

        public virtual void Teleport(Vector3 newPosition, bool clearPath = true)
        {
            if (clearPath) ClearPath();
            m_simulatedPosition = newPosition;
            if (updatePosition) transform.position = newPosition;
            if (clearPath) SearchPath();
        }

        /// <summary>Follows the new path from the point nearest the agent; a failed path stops the agent.</summary>
        protected virtual void OnPathComplete(Path newPath)
        {
            if (newPath.error)
            {
                ClearPath();
                return;
            }
            interpolator.SetPath(newPath.vectorPath);
            interpolator.MoveToClosestPoint(position);
            reachedEndOfPath = remainingDistance <= ArriveDistance;
        }

        void ClearPath()
        {
            if (seeker != null) seeker.CancelCurrentPathRequest();
            interpolator.SetPath(null);
            reachedEndOfPath = false;
        }

        static Vector3 XZ(Vector3 v)
        {
            return new Vector3(v.x, 0f, v.z);
        }
    }

    public class AIPath : AIBase
    {
    }

    public class RichAI : AIBase
    {
        public bool slowWhenNotFacingTarget = true;
    }

    /// <summary>A point moving along a polyline.</summary>
    public class PathInterpolator
    {
        List<Vector3> m_path;
        int m_segment;
        float m_along;

        public List<Vector3> path { get { return m_path; } }

        public bool valid { get { return m_path != null; } }

        public int segmentIndex { get { return m_segment; } }

        public Vector3 position
        {
            get
            {
                Vector3 a = m_path[m_segment], b = m_path[m_segment + 1];
                float length = (b - a).magnitude;
                return length > 0f ? a + (b - a) * (m_along / length) : a;
            }
        }

        public Vector3 endPoint { get { return m_path[m_path.Count - 1]; } }

        internal Vector3 nextPoint { get { return m_path[m_segment + 1]; } }

        public float remainingDistance
        {
            get
            {
                float d = (m_path[m_segment + 1] - m_path[m_segment]).magnitude - m_along;
                for (int i = m_segment + 1; i < m_path.Count - 1; i++) d += (m_path[i + 1] - m_path[i]).magnitude;
                return Math.Max(0f, d);
            }
        }

        internal void SetPath(List<Vector3> points)
        {
            m_path = points == null || points.Count == 0 ? null : new List<Vector3>(points);
            if (m_path != null && m_path.Count == 1) m_path.Add(m_path[0]);
            m_segment = 0;
            m_along = 0f;
        }

        internal void MoveToClosestPoint(Vector3 p)
        {
            float best = float.PositiveInfinity;
            for (int i = 0; i < m_path.Count - 1; i++)
            {
                Vector3 a = m_path[i], ab = m_path[i + 1] - a;
                float length = ab.magnitude;
                float t = length > 0f ? Math.Max(0f, Math.Min(length, Vector3.Dot(p - a, ab) / length)) : 0f;
                float d = (length > 0f ? a + ab * (t / length) - p : a - p).sqrMagnitude;
                if (d < best)
                {
                    best = d;
                    m_segment = i;
                    m_along = t;
                }
            }
        }

        internal void MoveAlong(float distance)
        {
            while (true)
            {
                float length = (m_path[m_segment + 1] - m_path[m_segment]).magnitude;
                if (m_along + distance <= length || m_segment >= m_path.Count - 2)
                {
                    m_along = Math.Min(length, m_along + distance);
                    return;
                }
                distance -= length - m_along;
                m_segment++;
                m_along = 0f;
            }
        }
    }

    /// <summary>Settings kept for the agents' crowding behaviour; the stand-in does not push agents.</summary>
    [Serializable]
    public class RVODestinationCrowdedBehavior
    {
        public bool enabled;
        public float densityThreshold = 0.5f;
        public bool returnAfterBeingPushedAway;
    }
}

namespace Pathfinding.RVO
{
    [Flags]
    public enum RVOLayer
    {
        DefaultAgent = 1 << 0,
        Layer3 = 1 << 3,
    }

    /// <summary>Local avoidance settings; agents are not pushed apart.</summary>
    public class RVOController : VersionedMonoBehaviour
    {
        public RVOLayer collidesWith = (RVOLayer)(-1);
        public bool locked;
        public int maxNeighbours = 10;
        public float agentTimeHorizon = 2f;
        public float priority = 0.5f;

        public float radius { get; set; } = 0.5f;
    }
}
