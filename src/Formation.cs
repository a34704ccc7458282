/*
 * Moves a group of agents as one body: a NavAI steers the formation's own transform toward a
 * target, while a rectangular shape lays out slots behind it for agents to occupy. Setup runs
 * Init, then InitAgents. InitAgents either searches paths from the target to every agent and moves
 * the formation to the closest one when the search returns, or goes straight to OnMultipathFound.
 * Both routes end in SetTarget and later OnPathComplete. Each Update then refreshes the slots, the
 * rotation, target following, wall splitting and approach, the closest-agent teleport and wait,
 * and the sound, and ApplySaveData and Load carry this state through FormationSave.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Pathfinding;


public class Formation : CachedMonoBehaviour
{
    /// <summary>
    /// Init disables this component and OnMultipathFound enables it again, so the formation does
    /// not move before its agents are set.
    /// </summary>
    private NavAI m_navAI;
    private Seeker m_seeker;
    private Vector3 m_target = Vector3.zero;
    /// <summary>
    /// When following an agent, the destination is refreshed only after the agent has moved more
    /// than 0.5 from m_lastTargetPos. SetTargetObject resets it to zero, so the next update
    /// refreshes the destination unless the agent stands within 0.5 of the origin.
    /// </summary>
    private Agent m_targetAgent;
    private Vector3 m_lastTargetPos = Vector3.zero;
    public FormationType type;
    public float rowSpace = 0.6f;
    public float columnSpace = 0.6f;
    /// <summary>
    /// Member list. Its order matters because the multi-target search callback maps its results
    /// back to agents by index.
    /// </summary>
    [SerializeField]
    private List<Agent> m_agents = new List<Agent>();

    [SerializeField]
    private AudioSource m_audioSource;
    [Range(0f, 1f)]
    [SerializeField]
    private float m_maxVolume = 1f;
    private float m_targetVolume;

    /// <summary>
    /// Parent of the selection markers. OnEnable hides it until ShowAgentsPosition is called.
    /// </summary>
    [SerializeField]
    private Transform m_agentsPositions;
    [Space]
    [SerializeField]
    private GameObject m_agentSelection_prefab;

    /// <summary>
    /// Cleared by every new target and set by OnPathComplete. reachedEndOfPath and the wall
    /// approach wait on it, so the NavAI state from an earlier path is not read as arrival.
    /// </summary>
    private bool m_pathFound = false;
    private bool m_useSmallTeleportation = true;
    /// <summary>
    /// When set, the next completed path moves the formation up to 3.5 units along that path at
    /// once; see OnPathComplete.
    /// </summary>
    private bool m_needSmallTeleportationInTargetDirrection = false;
    private bool m_needTeleportToClosestAgentPathPosition = false;

    private static int NEXT_ID = 0;

    public bool m_needDestroy;

    /// <summary>
    /// Starts true, so the first CheckIfAgentsChanged after InitAgents rebuilds the shape. AddAgent
    /// and RemoveAgent set it again.
    /// </summary>
    private bool m_agentsChanged = true;
    /// <summary>
    /// While set, UpdateSplit waits for every agent to have a wall path and then splits the group
    /// into one new formation per wall position. It also keeps OnPathComplete from waking agents.
    /// </summary>
    private bool m_trySplitWhenAllAgentsHaveOnWallPath;
    private CharacterWallPosition m_approachingOnWallPosition;
    /// <summary>
    /// The closest agents are ranked by path node count. The formation moves to the first one and,
    /// while this flag holds, keeps NavAI movement off until that agent is moving in formation.
    /// </summary>
    private bool m_waitingForClosestAgent;
    private List<Agent> m_closestAgents = new List<Agent>();
    private Agent m_closestAgent;
    /// <summary>
    /// Becomes true once the formation has reached its path end and turned to face m_aimDirection.
    /// The stopped property needs it.
    /// </summary>
    private bool m_lookAtDirection = false;
    private Vector3 m_aimDirection = Vector3.forward;
    private Transform m_aimTransform;
    private FormationShape m_formationShape;
    private bool m_followTargetObject = false;
    private int m_frames = 0;
    private bool m_autoDestroy = true;
    /// <summary>
    /// Number of agents moving in formation at which the sound reaches m_maxVolume.
    /// </summary>
    private float m_agentsMaxVolume = 10f;
    /// <summary>
    /// While a multi-target search is pending, UpdateTargetAgent does nothing.
    /// </summary>
    private bool m_startMultiPathSearch = true;
    private bool m_multiTargetPathFound;
    private bool m_agentsInited;
    private bool m_canBeFollowedByAgents;
    private Color gizmoColor = new Color(1f, 1f, 1f, 0.5f);

    /// <summary>
    /// Registers with the manager and creates the rectangle shape here, so the shape exists before
    /// Init calls into it.
    /// </summary>
    private void OnEnable()
    {
        FormationManager.instance.AddFormation(this);
        m_formationShape = new FormationRectangle(this);

        m_agentsPositions.gameObject.SetActive(false);
    }

    private void OnDisable()
    {
        FormationManager.instance.RemoveFormation(this);
    }

    /// <summary>
    /// Must run before InitAgents. It caches the Seeker and NavAI, keeps navigation disabled and
    /// without automatic repath, sizes the shape for the expected count and places the formation on
    /// the target.
    /// </summary>
    public void Init(int _agentsCount, Vector3 _target, bool autoDestroy = true)
    {
        NEXT_ID++;

        type = FormationType.QUAD;
        m_autoDestroy = autoDestroy;

        m_seeker = GetComponent<Seeker>();
        m_navAI = GetComponent<NavAI>();
        m_navAI.useAutoRepath = false;
        m_navAI.enabled = false;

        m_formationShape.SetAgentsCount(_agentsCount);
        m_formationShape.RecalculatePositionsToAgentsCount();

        m_target = _target;
        position = m_target;
    }

    /// <summary>
    /// Runs only once until ClearAgents resets the flag. Each agent is bound to this formation.
    /// Agents not yet moving in formation and without a final wall position take the formation
    /// target as their own, and then every agent occupies a slot.
    /// </summary>
    public void InitAgents(List<Agent> agents, bool startMultiPathSearch = true)
    {
        if (m_agentsInited)
        {
            return;
        }
        m_agentsInited = true;

        m_agents.Clear();
        m_agents.AddRange(agents);

        foreach (Agent agent in m_agents)
        {
            agent.SetFormation(this);
            agent.RemoveCondition(Conditions.OUT_OF_STAND_POSITION);

            if (!agent.HaveCondition(Conditions.MOVE_IN_FORMATION) && agent.finalTargetWallPosition == null)
            {
                agent.SetTargetPos(m_target, true);
            }
        }
        UpdateAgentsFormationPosition();

        m_startMultiPathSearch = startMultiPathSearch;
        // In the search branch, the formation is parked at the target and paths are searched from
        // there to every agent; OnMultiTargetPathFound continues the setup. Otherwise setup
        // continues at once, with no mirror check.
        if (m_startMultiPathSearch)
        {
            // Positions are stored in m_agents order, because the callback reads nodePaths[i] and
            // chosenTarget as indices into m_agents.
            Vector3[] array = new Vector3[m_agents.Count];
            for (int i = 0; i < m_agents.Count; i++)
            {
                array[i] = m_agents[i].position;
            }

            m_multiTargetPathFound = false;
            transform.position = m_target;
            m_needSmallTeleportationInTargetDirrection = true;

            m_seeker.StartMultiTargetPath(m_target, array, true, OnMultiTargetPathFound);
            return;
        }

        OnMultipathFound(false);
    }

    public void AddNeedReachFormationCondition()
    {
        foreach (Agent agent in m_agents)
        {
            agent.AddCondition(Conditions.NEED_REACH_FORMATION);
        }
    }

    public void SetTargetObject(Agent targetAgent)
    {
        m_targetAgent = targetAgent;
        m_lastTargetPos = Vector3.zero;
        m_followTargetObject = true;
        CheckIfAgentsChanged();
    }

    public void ResetTargetObject()
    {
        m_targetAgent = null;
        m_followTargetObject = false;
        m_navAI.useAutoRepath = false;
    }

    /// <summary>
    /// Rebuilds only after agents are initialised and something changed. It resizes the shape to
    /// the current count, recomputes the slots and frees all of them, so every agent can then pick
    /// a slot from a fully free layout.
    /// </summary>
    private void CheckIfAgentsChanged()
    {
        if (m_agentsChanged && agentsInited)
        {
            m_agentsChanged = false;
            m_formationShape.SetAgentsCount(m_agents.Count);
            m_formationShape.RecalculatePositionsToAgentsCount();
            m_formationShape.ResetOccupation();
            UpdateAgentsFormationPosition();
        }
    }

    public void SetSize(int columns, int rows)
    {
        m_formationShape.SetRectangleConstantSize(columns, rows);
    }

    public void SetMaxAgentsCount(int maxAgents)
    {
        m_formationShape.SetMaxAgentsCount(maxAgents);
    }

    /// <summary>
    /// A non-null agent switches the formation to following it; UpdateTargetAgent picks up the
    /// agent's position. Otherwise following stops and the fixed point becomes the target.
    /// </summary>
    public void SetTarget(Agent targetObject, Vector3 target)
    {
        if (targetObject != null)
        {
            SetTargetObject(targetObject);
        }
        else
        {
            ResetTargetObject();
            SetTarget(target);
        }
    }

    /// <summary>
    /// If the target lies behind the formation, the slot layout is mirrored and a small hop is
    /// requested. Example: with forward (0,0,1) and a target 5 units behind, the dot product is -5,
    /// so mirrorPositions flips. A path search follows, and then the shape is rebuilt if the agents
    /// changed.
    /// </summary>
    public void SetTarget(Vector3 _target, bool checkMirror = true)
    {
        Vector3 dir = _target - position;
        if (checkMirror && Vector3.Dot(forward, dir) < 0f)
        {
            m_formationShape.mirrorPositions = !m_formationShape.mirrorPositions;
            m_needSmallTeleportationInTargetDirrection = true;
        }

        SetTargetBase(_target);

        m_navAI.FindComponents();
        m_navAI.SearchPath();

        CheckIfAgentsChanged();
    }

    /// <summary>
    /// Used for moving targets. It enables navigation if needed and leaves later path updates to
    /// NavAI's automatic repath instead of starting a search.
    /// </summary>
    public void SetTarget2(Vector3 _target)
    {
        if (!m_navAI.enabled)
        {
            m_navAI.enabled = true;
        }
        SetTargetBase(_target);
        m_navAI.useAutoRepath = true;
    }

    private void SetTargetBase(Vector3 _target)
    {
        m_target = _target;

        m_pathFound = false;

        m_navAI.destination = m_target;
    }

    /// <summary>
    /// Destroys the formation when it is flagged, or, with autoDestroy, when one agent or none is
    /// left after initialisation. Otherwise the steps below run in a fixed order every frame.
    /// </summary>
    protected void Update()
    {
        if ((m_needDestroy) || (m_autoDestroy && agentsInited && m_agents.Count <= 1))
        {
            DestroyNow();
            return;
        }

        m_formationShape.UpdatePositions();

        RotateToLookDirection();

        // Reaching the path end requests another small hop, which OnPathComplete performs on the
        // next completed path.
        if (reachedEndOfPath && m_useSmallTeleportation)
        {
            m_needSmallTeleportationInTargetDirrection = true;
        }

        UpdateTargetAgent();

        UpdateSplit();

        UpdateApproachOnWallPath();

        UpdateTeleportToClosestAgent();

        UpdateWaitForClosestAgent();

        UpdateSound();

        m_frames++;
    }

    /// <summary>
    /// Does nothing until a pending multi-target search has returned. If the followed agent is
    /// null, following ends only once no member has any enemies left.
    /// </summary>
    private void UpdateTargetAgent()
    {
        if (m_startMultiPathSearch && m_multiTargetPathFound == false)
        {
            return;
        }

        if (m_followTargetObject == false)
        {
            return;
        }

        if (m_targetAgent != null)
        {
            float dist = Vector3.Distance(m_targetAgent.position, m_lastTargetPos);
            if (dist > 0.5f)
            {
                SetTarget2(m_targetAgent.position);
                m_lastTargetPos = m_targetAgent.position;
            }
        }
        else
        {
            bool noEnemies = true;
            foreach (Agent agent in m_agents)
            {
                if (agent.enemies.Count > 0)
                {
                    noEnemies = false;
                    break;
                }
            }
            if (noEnemies)
            {
                ResetTargetObject();
            }
        }
    }

    /// <summary>
    /// While an aim transform is set and the formation is still moving, NavAI rotates it. At the
    /// path end, NavAI rotation is switched off and the formation turns toward the aim direction at
    /// 2 radians per second. Once the dot product reaches 0.99 (about 8 degrees off), it snaps to
    /// the aim direction exactly and sets m_lookAtDirection.
    /// </summary>
    private void RotateToLookDirection()
    {
        if (m_aimTransform && reachedEndOfPath == false && m_navAI.enableRotation == false)
        {
            m_navAI.enableRotation = true;
            m_lookAtDirection = false;
        }

        if (reachedEndOfPath && m_lookAtDirection == false)
        {
            if (m_navAI.enableRotation)
            {
                m_navAI.enableRotation = false;
            }

            if (m_aimTransform)
            {
                m_aimDirection = m_aimTransform.forward;
            }

            if (Vector3.Dot(forward, m_aimDirection) < .99f)
            {
                float step = 2f;
                Vector3 dir = Vector3.RotateTowards(forward, m_aimDirection, Time.deltaTime * step, 0f);
                transform.rotation = Quaternion.LookRotation(dir);
            }
            else
            {
                transform.forward = m_aimDirection;
                m_lookAtDirection = true;
            }
        }
    }

    /// <summary>
    /// Calls ResetFormation on every agent before the GameObject is destroyed.
    /// </summary>
    public void DestroyNow()
    {
        ClearAgents();
        Destroy(gameObject);
        m_needDestroy = false;
    }

    private void ClearAgents()
    {
        if (m_agentsInited)
        {
            // A copy is iterated, so the loop survives m_agents changing during the calls.
            List<Agent> agents_tmp = new List<Agent>(m_agents);
            {
                foreach (Agent agent in agents_tmp)
                {
                    agent.ResetFormation();
                }
            }

            m_agents.Clear();
            m_agentsInited = false;
        }
    }

    void OnDrawGizmosSelected()
    {
        if (m_formationShape != null)
            m_formationShape.DrawGizmos();
    }

    public Vector3 GetPosition(int formationId)
    {
        return m_formationShape.GetPosition(formationId);
    }

    public int agentsCount
    {
        get
        {
            return (m_agents.Count);
        }
    }

    public int GetFreeOccupation()
    {
        return (m_formationShape.GetFreePosition());
    }

    public void OccupyPosition(int id)
    {
        m_formationShape.OccupyPosition(id);
    }

    /// <summary>
    /// Marks the search done even when it returns early with one agent or fewer, or with a path
    /// error, so UpdateTargetAgent stops waiting. In those cases navigation stays disabled, as Init
    /// left it.
    /// </summary>
    private void OnMultiTargetPathFound(Pathfinding.Path path)
    {
        m_multiTargetPathFound = true;

        if (m_agents.Count <= 1)
        {
            return;
        }

        if (path.error)
        {
            return;
        }

        MultiTargetPath multi = (MultiTargetPath)path;

        bool haveAgentsOnWall = false;
        foreach (Agent agent in m_agents)
        {
            if (agent.alive && agent.haveOnWallPosition)
            {
                haveAgentsOnWall = true;
                break;
            }
        }

        // If any live agent has a wall position, live agents are ranked by path node count, fewest
        // first. The formation then moves onto the closest one with movement off. Otherwise it
        // jumps to the agent the search itself chose.
        if (haveAgentsOnWall)
        {
            m_closestAgents.Clear();

            Dictionary<Agent, int> dict = new Dictionary<Agent, int>();
            // Example: node counts A=12, B=4, C=7 give the ranking B, C, A.
            for (int i = 0; i < m_agents.Count; i++)
            {
                if (m_agents[i] != null && m_agents[i].alive == true)
                {
                    dict.Add(m_agents[i], multi.nodePaths[i].Count);
                }
            }

            var mySortedDict = from entry in dict orderby entry.Value ascending select entry;
            foreach (var elem in mySortedDict)
            {
                m_closestAgents.Add(elem.Key);
            }

            // With an empty ranking, PickClosestAgent destroys the formation and setup stops here.
            if (PickClosestAgent() == false)
                return;

            m_needSmallTeleportationInTargetDirrection = false;
            m_navAI.canMove = false;
            transform.position = m_closestAgent.position;
        }
        else
        {
            int bestTarget = multi.chosenTarget;
            Agent closestAgent = m_agents[bestTarget];
            transform.position = closestAgent.position;
        }

        OnMultipathFound(true);
    }

    /// <summary>
    /// Subscribes OnPathComplete to the seeker before the first SetTarget, so that first path's
    /// result reaches OnPathComplete.
    /// </summary>
    private void OnMultipathFound(bool checkMirror)
    {
        m_navAI.enabled = true;
        m_seeker.pathCallback += OnPathComplete;
        SetTarget(m_target, checkMirror);
    }

    /// <summary>
    /// Takes the head of the ranked list and raises the wait and teleport flags together. An empty
    /// list clears both flags, destroys the formation and returns false.
    /// </summary>
    private bool PickClosestAgent()
    {
        if (m_closestAgents.Count > 0)
        {
            m_closestAgent = m_closestAgents[0];
            m_waitingForClosestAgent = true;
            m_needTeleportToClosestAgentPathPosition = true;
        }
        else
        {
            m_waitingForClosestAgent = false;
            m_needTeleportToClosestAgentPathPosition = false;
            DestroyNow();
            return false;
        }
        return true;
    }

    /// <summary>
    /// Duplicates are ignored. A new agent triggers an immediate rebuild, once agents are
    /// initialised.
    /// </summary>
    public void AddAgent(Agent agent)
    {
        if (m_agents.Contains(agent) == false)
        {
            m_agentsChanged = true;
            m_agents.Add(agent);
            CheckIfAgentsChanged();
        }
    }

    /// <summary>
    /// Frees the agent's slot and lowers the shape count, but does not recompute positions. The
    /// full rebuild waits for the next CheckIfAgentsChanged, run by SetTarget, SetTargetObject or
    /// AddAgent.
    /// </summary>
    public void RemoveAgent(Agent agent)
    {
        m_agentsChanged = true;
        m_formationShape.ResetPositionOccypation(agent.formationPosId);
        m_agents.Remove(agent);
        m_formationShape.SetAgentsCount(m_agents.Count);
    }

    private void UpdateAgentsFormationPosition()
    {
        m_agents.ForEach(x => x.OccupyNewPositionInFormation());
    }

    /// <summary>
    /// When a hop is pending, the path points are walked until one lies farther than 3.5 in a
    /// straight line from the current position. The formation then moves 3.5 along the segment that
    /// crosses that radius. Example: from (0,0,0) with points (0,0,2) and (0,0,6), newDist is 3.5 -
    /// 2 = 1.5, so the destination is (0,0,3.5).
    /// </summary>
    protected virtual void OnPathComplete(Pathfinding.Path newPath)
    {
        if (m_needSmallTeleportationInTargetDirrection)
        {
            m_needSmallTeleportationInTargetDirrection = false;
            ABPath path = (ABPath)newPath;
            float distance = 3.5f;
            Vector3 pos = transform.position;
            Vector3 lastPathPos = pos;
            Vector3 firstPathPos = pos;
            float rDist = 0f;
            bool out_from_radius = false;
            foreach (Vector3 v in path.vectorPath)
            {
                lastPathPos = firstPathPos;
                firstPathPos = v;
                rDist = Vector3.Distance(pos, v);

                if (rDist > distance)
                {
                    out_from_radius = true;
                    break;
                }
            }

            // rDist stays 0 for an empty path, or when the last point visited is the current
            // position; in both cases no hop happens.
            if (rDist > 0f)
            {
                Vector3 destination;
                if (out_from_radius == false)
                {
                    destination = firstPathPos;
                }
                else
                {
                    float distToFirstPos = Vector3.Distance(pos, lastPathPos);
                    float newDist = distance - distToFirstPos;
                    Vector3 dirr = firstPathPos - lastPathPos;
                    destination = dirr.normalized * newDist + lastPathPos;
                }

                transform.position = destination;

                // The formation faces along the hop, flattened to the horizontal plane.
                Vector3 forward = destination - pos;
                forward.y = 0;
                transform.forward = forward;

                // A new path is searched from the moved position, and every agent is flagged to
                // search its own path on its next target.
                m_navAI.enabled = false;
                m_navAI.enabled = true;
                m_navAI.SearchPath();
                foreach (Agent agent in m_agents)
                {
                    agent.AddCondition(Conditions.SEARCH_PATH_ON_NEXT_SET_TARGET);
                }
            }
        }

        // Unless a split is pending, the formation is marked as followable once it has a path.
        if (m_trySplitWhenAllAgentsHaveOnWallPath == false)
        {
            m_canBeFollowedByAgents = true;
            //wake up agents who doesnt have path to get best path
            {
                foreach (Agent agent in m_agents)
                {
                    if (agent.HaveCondition(Conditions.MOVE_IN_FORMATION) == false &&
                        agent.HaveCondition(Conditions.NEED_MOVE_IN_FORMATION) == false)
                    {
                        agent.ThinkOnNextFrame();
                    }
                }
            }
        }

        m_pathFound = true;
    }

    /// <summary>
    /// Once every agent has a wall path, agents are grouped by the wall position they head for.
    /// That is the next path's first position for agents that already approached, and the farthest
    /// wall position for the rest. Example: targets P, P, Q, P give a formation of three at P and
    /// one at Q. The one at Q removes itself on its next Update, because autoDestroy defaults to
    /// true.
    /// </summary>
    private void UpdateSplit()
    {
        if (m_trySplitWhenAllAgentsHaveOnWallPath)
        {
            bool haveAll = true;
            foreach (Agent agent in m_agents)
            {
                if (agent.onWallPath.pathSet == false)
                {
                    haveAll = false;
                }
            }

            if (haveAll)
            {
                m_trySplitWhenAllAgentsHaveOnWallPath = false;

                Dictionary<CharacterWallPosition, List<Agent>> dict = new Dictionary<CharacterWallPosition, List<Agent>>();
                foreach (Agent agent in m_agents)
                {
                    CharacterWallPosition wallPos;
                    if (agent.HaveCondition(Conditions.ON_WALL_PATH_APPROACHED))
                    {
                        wallPos = agent.onWallPath.NextPathFirstPosition();
                    }
                    else
                    {
                        wallPos = agent.onWallPath.farestWallPosition;
                    }

                    if (dict.ContainsKey(wallPos) == false)
                    {
                        dict.Add(wallPos, new List<Agent>());
                    }
                    dict[wallPos].Add(agent);
                }

                // Agents are released before the new formations bind them in InitAgents.
                ClearAgents();

                foreach (var item in dict)
                {
                    Formation tmp = FormationManager.instance.CreateFormation(item.Value.Count, item.Key.position);
                    tmp.InitAgents(item.Value);
                    tmp.SetApproachOnWallPosition(item.Key);
                }

                DestroyNow();
            }
        }
    }

    public void SetApproachOnWallPosition(CharacterWallPosition cwPos)
    {
        m_approachingOnWallPosition = cwPos;
    }

    /// <summary>
    /// Once a path exists and under 3 units remain, agents that have not approached their wall path
    /// update their wall target, and the formation is destroyed.
    /// </summary>
    private void UpdateApproachOnWallPath()
    {
        if (m_approachingOnWallPosition != null && m_pathFound)
        {
            if (m_navAI.remainingDistance < 3f)
            {
                foreach (Agent agent in m_agents)
                {
                    if (agent.HaveCondition(Conditions.ON_WALL_PATH_APPROACHED) == false)
                        agent.onWallPath.UpdateTargetOnWallPosition(true);
                }

                DestroyNow();
                m_approachingOnWallPosition = null;
                m_needDestroy = true;
            }
        }
    }

    /// <summary>
    /// A missing or dead closest agent is dropped and the next one is picked, which can destroy the
    /// formation. With a wall path and a found path, the formation jumps to the agent's last wall
    /// position. Without a wall path but with a found path, it jumps onto the agent, requests a hop
    /// and searches again. Otherwise it polls again next frame.
    /// </summary>
    private void UpdateTeleportToClosestAgent()
    {
        if (m_needTeleportToClosestAgentPathPosition)
        {
            if (m_closestAgent == null || m_closestAgent.dead)
            {
                m_closestAgents.Remove(m_closestAgent);
                PickClosestAgent();
                return;
            }

            if (m_closestAgent.onWallPath.pathSet && m_closestAgent.HaveCondition(Conditions.PATH_FOUND))
            {
                m_navAI.Teleport(m_closestAgent.onWallPath.lastWallPosition.position);
                m_needTeleportToClosestAgentPathPosition = false;
            }
            else if (m_closestAgent.HaveCondition(Conditions.HAVE_ON_WALL_PATH) == false &&
                m_closestAgent.HaveCondition(Conditions.PATH_FOUND))
            {
                m_navAI.Teleport(m_closestAgent.position);
                m_needSmallTeleportationInTargetDirrection = true;
                m_navAI.SearchPath();
                m_needTeleportToClosestAgentPathPosition = false;
            }
        }
    }

    /// <summary>
    /// After the teleport is done, movement stays off until the closest agent moves in formation.
    /// Then movement resumes with a hop and a fresh search.
    /// </summary>
    private void UpdateWaitForClosestAgent()
    {
        if (m_waitingForClosestAgent)
        {
            if (m_needTeleportToClosestAgentPathPosition == false)
            {
                if (m_closestAgent.HaveCondition(Conditions.MOVE_IN_FORMATION))
                {
                    m_navAI.canMove = true;
                    m_waitingForClosestAgent = false;
                    m_needSmallTeleportationInTargetDirrection = true;
                    m_navAI.SearchPath();
                }
            }
        }
    }

    /// <summary>
    /// The target volume is min(count / 10 * maxVolume, maxVolume), so 4 moving agents at maxVolume
    /// 1 give 0.4. Playback starts at a random point in the clip. Drops, and gaps under 0.001,
    /// apply at once, while rises ease by half the gap per second. The source stops once the volume
    /// and the target are both zero.
    /// </summary>
    private void UpdateSound()
    {
        float count = 0;
        foreach (Agent agent in m_agents)
        {
            if (agent.HaveCondition(Conditions.MOVE_IN_FORMATION))
            {
                count++;
            }
        }

        if (count > 0)
        {
            if (m_audioSource.isPlaying == false)
            {
                m_audioSource.Play();
                m_audioSource.time = UnityEngine.Random.Range(0f, m_audioSource.clip.length);
            }
        }

        if (m_audioSource.isPlaying)
        {
            m_targetVolume = Mathf.Min(count / m_agentsMaxVolume * m_maxVolume, m_maxVolume);
            float diff = m_targetVolume - m_audioSource.volume;
            if (diff < 0.001f)
            {
                m_audioSource.volume += diff;
            }
            else
            {
                m_audioSource.volume += diff * Time.deltaTime / 2f;
            }
            if (m_audioSource.volume == 0f && m_targetVolume == 0f)
            {
                m_audioSource.Stop();
            }
        }
    }

    /// <summary>
    /// Writes into the given save rather than reading from it. Agent references are stored as ids,
    /// with -1 for a missing one.
    /// </summary>
    public void ApplySaveData(FormationSave save)
    {
        save.agents = new List<int>(m_agents.Count);
        foreach (var agent in m_agents)
        {
            save.agents.Add(agent.id);
        }

        save.closestAgents = new List<int>(m_agents.Count);
        save.closestAgent = m_closestAgent != null ? m_closestAgent.id : -1;
        foreach (var agent in m_closestAgents)
        {
            save.closestAgents.Add(agent.id);
        }

        save.rotation = transform.eulerAngles.y;
        save.position.V = position;
        save.target.V = m_target;
        save.trySplitWhenAllAgentsHaveOnWallPath = m_trySplitWhenAllAgentsHaveOnWallPath;
        save.approachingOnWallPositionId = m_approachingOnWallPosition != null ? m_approachingOnWallPosition.id : -1;
        save.formationShapeMirrorPosition = m_formationShape.mirrorPositions;
        save.formationShapeMirrorPosition = m_formationShape.mirrorPositions; ;
        save.needTeleportToClosestAgentPathPosition = m_needTeleportToClosestAgentPathPosition;
        save.waitingForClosestAgent = m_waitingForClosestAgent;
        save.followTargetObject = m_followTargetObject;
        save.targetAgentId = m_targetAgent != null ? m_targetAgent.id : -1;
        save.lastTargetAgentPos.V = m_lastTargetPos;
    }

    /// <summary>
    /// The order matters here. Agent ids are resolved first, and unknown ones are logged and
    /// skipped. The mirror flag is set before Init. Init moves the transform to the target, so the
    /// saved position is applied again afterwards. InitAgents skips the multi-target search and
    /// does no mirror check, so the saved mirroring is kept.
    /// </summary>
    public void Load(FormationSave save)
    {
        transform.position = save.position.V;
        transform.eulerAngles = new Vector3(0f, save.rotation, 0f);

        List<Agent> agents_tmp = new List<Agent>();
        foreach (int agentId in save.agents)
        {
            var tmp = Game.instance.GetAgentById(agentId);
            if (save.closestAgent == agentId)
            {
                m_closestAgent = tmp;
            }
            if (tmp)
            {
                agents_tmp.Add(tmp);
            }
            else
            {
                Debug.LogError("Agent tmp == null!");
            }
        }

        m_closestAgents = new List<Agent>();
        foreach (int agentId in save.closestAgents)
        {
            m_closestAgents.Add(Game.instance.GetAgentById(agentId));
        }

        m_formationShape.mirrorPositions = save.formationShapeMirrorPosition;

        Init(agents_tmp.Count, save.target.V);
        transform.position = save.position.V;
        InitAgents(agents_tmp, startMultiPathSearch: false);

        m_trySplitWhenAllAgentsHaveOnWallPath = save.trySplitWhenAllAgentsHaveOnWallPath;

        if (save.approachingOnWallPositionId != -1)
        {
            m_approachingOnWallPosition = OnWallPositionsManager.instance.GetPosition(save.approachingOnWallPositionId);
        }

        m_needTeleportToClosestAgentPathPosition = save.needTeleportToClosestAgentPathPosition;

        m_waitingForClosestAgent = save.waitingForClosestAgent;
        // A formation restored while waiting keeps movement off until UpdateWaitForClosestAgent
        // releases it.
        if (m_waitingForClosestAgent)
        {
            m_navAI.canMove = false;
        }

        m_followTargetObject = save.followTargetObject;
        if (m_followTargetObject)
        {
            if (save.targetAgentId != -1)
            {
                m_targetAgent = Game.instance.GetAgentById(save.targetAgentId);
            }
            m_lastTargetPos = save.lastTargetAgentPos.V;
            SetTarget2(m_lastTargetPos);
        }
    }

    public void SetAimTransform(Transform transform)
    {
        m_aimTransform = transform;
    }

    public void SetSpeed(float speed)
    {
        m_navAI.maxSpeed = speed;
    }

    /// <summary>
    /// Stays false from each new target until OnPathComplete has run.
    /// </summary>
    public bool reachedEndOfPath
    {
        get
        {
            if (!m_pathFound)
                return false;

            return m_navAI.reachedEndOfPath;
        }
    }

    /// <summary>
    /// True only after arrival and after the turn toward the aim direction has finished.
    /// </summary>
    public bool stopped
    {
        get
        {
            return (reachedEndOfPath && m_lookAtDirection);
        }
    }

    public bool HaveAgent(Agent agent)
    {
        return m_agents.Contains(agent);
    }

    public Vector3 target
    {
        get
        {
            return m_target;
        }
    }

    public float distanceToTarget
    {
        get
        {
            return Vector3.Distance(position, m_target);
        }
    }

    public FormationShape shape
    {
        get { return m_formationShape; }
    }

    public bool canBeFollowedByAgents
    {
        get
        {
            return m_canBeFollowedByAgents;
        }
        set
        {
            m_canBeFollowedByAgents = value;
        }
    }

    public bool agentsInited
    {
        get { return m_agentsInited; }
    }

    public bool useSmallTeleportation
    {
        get
        {
            return m_useSmallTeleportation;
        }
        set
        {
            m_useSmallTeleportation = value;
        }
    }

    public List<Agent> agents
    {
        get
        {
            return m_agents;
        }
    }

    public bool trySplitWhenAllAgentsHaveOnWallPath
    {
        get
        {
            return m_trySplitWhenAllAgentsHaveOnWallPath;
        }
        // Setting the flag to either value also drops any wall position being approached.
        set
        {
            m_approachingOnWallPosition = null;
            m_trySplitWhenAllAgentsHaveOnWallPath = value;
        }
    }

    public Vector3 aimDirection
    {
        // Stored normalized. Clearing m_lookAtDirection makes the formation turn again at its path
        // end.
        set
        {
            m_aimDirection = value.normalized;
            m_lookAtDirection = false;
        }
    }

    public Vector3 GetMiddleAgentsPosition()
    {
        Vector3 tmp = new Vector3();
        foreach (Agent agent in m_agents)
        {
            tmp += agent.position;
        }
        tmp /= m_agents.Count;
        return tmp;
    }

    public bool canAddAgent
    {
        get
        {
            return m_formationShape.CanAddAgent();
        }
    }

    /// <summary>
    /// Creates one marker per shape agent count and occupies a slot for each. The markers stay
    /// hidden until ShowAgentsPosition, because OnEnable deactivated their parent.
    /// </summary>
    public void CreateAgentsSelections()
    {
        for (int i = 0; i < m_formationShape.agentsCount; i++)
        {
            GameObject tmpGO = Instantiate(m_agentSelection_prefab, m_agentsPositions);
            int id = GetFreeOccupation();
            OccupyPosition(id);
            tmpGO.transform.localPosition = GetPosition(id);
        }
    }

    public void ShowAgentsPosition()
    {
        m_agentsPositions.gameObject.SetActive(true);
    }
}
