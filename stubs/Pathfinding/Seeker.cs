// Stand-in for the A* Pathfinding Project: Seeker, path modifiers, graph modifiers and node links. Not the vendor's code; written from the game's calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    /// <summary>
    /// Requests paths for its GameObject. A new request cancels the pending one (a cancelled path
    /// never calls back). When a path returns, the enabled modifiers of this GameObject run on it in
    /// their Order (not on multi-target paths), then the request's callback and pathCallback are called.
    /// </summary>
    public class Seeker : VersionedMonoBehaviour
    {
        public int traversableTags = -1;
        public int[] tagPenalties = new int[32];
        public GraphMask graphMask = -1;
        public OnPathDelegate pathCallback;
        public bool drawGizmos = true;
        public bool debugFlag;

        internal readonly List<MonoModifier> m_modifiers = new List<MonoModifier>();
        Path m_path;
        OnPathDelegate m_callback;

        internal bool pending { get { return m_path != null && !m_path.m_done && !m_path.m_canceled; } }

        public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback, GraphMask graphMask)
        {
            return StartPath(new ABPath(start, end), callback, graphMask);
        }

        /// <summary>Without a mask (-1) the search keeps to this Seeker's graphs, as a path request of the Seeker does.</summary>
        public MultiTargetPath StartMultiTargetPath(Vector3 start, Vector3[] endPoints, bool pathsForAll, OnPathDelegate callback = null, int graphMask = -1)
        {
            return (MultiTargetPath)StartPath(new MultiTargetPath(start, endPoints, pathsForAll), callback, graphMask == -1 ? this.graphMask : graphMask);
        }

        Path StartPath(Path p, OnPathDelegate callback, GraphMask mask)
        {
            CancelCurrentPathRequest();
            p.m_seeker = this;
            p.m_graphMask = mask;
            p.m_tags = traversableTags;
            p.m_tagPenalties = tagPenalties;
            m_path = p;
            m_callback = callback;
            AstarPath.active.QueuePath(p);
            return p;
        }

        public void CancelCurrentPathRequest(bool pool = true)
        {
            if (pending) m_path.m_canceled = true;
        }

        internal void OnPathComplete(Path p)
        {
            if (p != m_path) return;
            if (!p.error && !(p is MultiTargetPath))
            {
                List<MonoModifier> modifiers = new List<MonoModifier>(m_modifiers);
                modifiers.Sort((a, b) => a.Order.CompareTo(b.Order));
                foreach (MonoModifier modifier in modifiers) modifier.Apply(p);
            }
            OnPathDelegate callback = m_callback;
            m_callback = null;
            if (callback != null) callback(p);
            if (pathCallback != null) pathCallback(p);
        }
    }

    /// <summary>A path post-processor; while enabled it runs on the paths of the first Seeker of its GameObject.</summary>
    public abstract class MonoModifier : VersionedMonoBehaviour
    {
        Seeker m_seeker;

        public abstract int Order { get; }

        public abstract void Apply(Path path);

        protected virtual void OnEnable()
        {
            m_seeker = GetComponent<Seeker>();
            if (m_seeker != null) m_seeker.m_modifiers.Add(this);
        }

        protected virtual void OnDisable()
        {
            if (m_seeker != null) m_seeker.m_modifiers.Remove(this);
        }
    }

    /// <summary>Keeps the path as it is.</summary>
    public class RaycastModifier : MonoModifier
    {
        public bool useGraphRaycasting;

        public override int Order { get { return 40; } }

        public override void Apply(Path path)
        {
        }
    }

    /// <summary>Enabled graph modifiers hear of scans and of each batch of graph updates.</summary>
    public abstract class GraphModifier : VersionedMonoBehaviour
    {
        static readonly List<GraphModifier> s_enabled = new List<GraphModifier>();

        protected virtual void OnEnable()
        {
            s_enabled.Add(this);
        }

        protected virtual void OnDisable()
        {
            s_enabled.Remove(this);
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual void OnPostScan()
        {
        }

        public virtual void OnGraphsPreUpdate()
        {
        }

        public virtual void OnGraphsPostUpdate()
        {
        }

        internal static void Trigger(Action<GraphModifier> hook)
        {
            foreach (GraphModifier modifier in s_enabled.ToArray())
            {
                try
                {
                    hook(modifier);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    /// <summary>
    /// While enabled, connects the walkable node nearest to this transform with the one nearest to
    /// end (both ways), at the straight-line cost times costFactor; after every graph
    /// update it links the nodes nearest then (a surface made since may be nearer).
    /// </summary>
    public class NodeLink2 : GraphModifier
    {
        public Transform end;
        public float costFactor = 1f;

        GraphNode m_start;
        GraphNode m_end;

        protected override void OnEnable()
        {
            base.OnEnable();
            if (AstarPath.active != null) AstarPath.active.AddWorkItem(Link);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            Unlink();
        }

        public override void OnPostScan()
        {
            Link();
        }

        public override void OnGraphsPostUpdate()
        {
            Link();
        }

        void Link()
        {
            Unlink();
            if (end == null || !isActiveAndEnabled) return;
            GraphNode a = AstarPath.active.GetNearest(transform.position, NNConstraint.Default).node;
            GraphNode b = AstarPath.active.GetNearest(end.position, NNConstraint.Default).node;
            if (a == null || b == null || a == b) return;
            uint cost = (uint)Math.Round(Vector3.Distance((Vector3)a.position, (Vector3)b.position) * Int3.Precision * costFactor);
            a.AddConnection(b, cost);
            b.AddConnection(a, cost);
            m_start = a;
            m_end = b;
        }

        void Unlink()
        {
            if (m_start == null) return;
            m_start.RemoveConnection(m_end);
            m_end.RemoveConnection(m_start);
            m_start = m_end = null;
        }
    }

    /// <summary>Blocks nothing.</summary>
    public class SingleNodeBlocker : VersionedMonoBehaviour
    {
        public void BlockAtCurrentPosition()
        {
        }
    }

    /// <summary>Sets the AI's destination to the target's position every frame.</summary>
    public class AIDestinationSetter : VersionedMonoBehaviour
    {
        public Transform target;

        AIBase m_ai;

        protected virtual void OnEnable()
        {
            m_ai = GetComponent<AIBase>();
        }

        protected virtual void Update()
        {
            if (target != null && m_ai != null) m_ai.destination = target.position;
        }
    }
}
