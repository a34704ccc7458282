/*
 * Keeps a registry of standing positions on buildings and serves a group of agents that are sent
 * onto the walls. UpdatePositionForShowWallPositions sets a focus point. ShowAllOnWallPositions
 * then gathers free positions nearest to that point and selects one per agent, checking space and
 * reachability before it shows indicators. AssignPositions turns that selection into per-agent
 * targets, using FindPathAStar node counts within each zone that UpdateZones numbered. Ids are
 * used as indexes into m_positions, so AddPosition, RemovePosition and SortAfterLoad keep each id
 * equal to its list index; the search arrays and the sorted queue are shared between FindPathAStar
 * and its helpers. The parallel job and the closest-position queries are standalone helpers over
 * the same data.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Drawing;
using Unity.Jobs;
using Unity.Collections;
using Unity.Burst;
using Unity.Mathematics;
using Unity.Profiling;

public class OnWallPositionsManager : MonoBehaviour
{

    /// <summary>
    /// Backing field for the singleton; it is assigned in Start, so it is null until some instance
    /// has started, and the last instance to start wins.
    /// </summary>
    static OnWallPositionsManager m_instance;

    public bool debugTest;
    public int dbg_i;
    public int dbg_j;
    public int dbg_pos;
    /// <summary>
    /// Written by ShowOnWallPositions and read back through pathPossible; it is combined with
    /// m_haveSpace to choose the indicator state.
    /// </summary>
    public bool m_pathPossible;
    public bool m_haveSpace;
    public CharacterWallPosition m_testSrearchStart;
    public CharacterWallPosition m_testSrearchEnd;
    /// <summary>
    /// Heuristic for the h term in FindPathAStar: DIAGONAL uses straight-line distance, MATHAN sums
    /// the absolute axis differences, and any other value leaves h at 0.
    /// </summary>
    public OWPMHeuristic m_heuristic;
    /// <summary>
    /// MarkOnWallPositionsAlongThePath runs its position scan only when this is false.
    /// </summary>
    public bool m_useJobs = true;
    Vector3 gizmoOffset = new Vector3(0, 0.4f, 0); //used to draw waypoints so that they are not overlapping with the links in the editor
    /// <summary>
    /// Open list for FindPathAStar, with the f value as Key and the position id as Value.
    /// AddToSortedQueue keeps it ascending by Key, so index 0 is always the cheapest entry to
    /// expand next.
    /// </summary>
    private List<KeyValuePair<float, int>> m_queue = new List<KeyValuePair<float, int>>();
    private bool m_needDestroyOverlapingOnWallPositions;
    /// <summary>
    /// Buildings registered through AddBuilding, with no duplicates; all overlap, link and show
    /// passes walk this list.
    /// </summary>
    private List<BaseBuilding> m_buildings = new List<BaseBuilding>();
    /// <summary>
    /// Every registered position. Outside save/load each position's id equals its index here, which
    /// FindPathAStar, BuildLastPath and the m_tree/m_distances arrays rely on when they index by
    /// id.
    /// </summary>
    List<CharacterWallPosition> m_positions = new List<CharacterWallPosition>();

    /// <summary>
    /// Positions picked for the current group by ShowOnWallPositions, with their indicators shown.
    /// AssignPositions hands them out, and the delayed hide in Update clears them.
    /// </summary>
    List<CharacterWallPosition> m_selectedPositions = new List<CharacterWallPosition>();
    List<CharacterWallPosition> m_notAssignedPositions = new List<CharacterWallPosition>();
    /// <summary>
    /// Candidate pool for the last ShowOnWallPositions call, sorted nearest-first to
    /// m_positionForShowWallPositions.
    /// </summary>
    List<CharacterWallPosition> m_positionsInRadius = new List<CharacterWallPosition>();
    Vector3 m_positionForShowWallPositions;
    /// <summary>
    /// Countdown for the delayed hide: -1 means no hide is pending. HideOnWallPositions sets it to
    /// 5, and Update goes 5,4,3,2,1,0,-1, so the hide happens on the sixth Update.
    /// ShowOnWallPositions resets it to -1, which cancels a pending hide.
    /// </summary>
    int m_hideWallPositionInFrames = -1;
    /// <summary>
    /// Result of the last FindPathAStar. Each search assigns a new list, so a list returned by an
    /// earlier call is not altered by later searches.
    /// </summary>
    public List<CharacterWallPosition> m_lastPath = new List<CharacterWallPosition>();
    [SerializeField]
    bool m_drawLastPath;
    [SerializeField]
    bool m_logPathTime;

    /// <summary>
    /// Set by RemovePosition and cleared at the end of every Update. It reflects only the most
    /// recent removal in the current frame.
    /// </summary>
    bool m_anySelectedPositionsWereDeleted;
    /// <summary>
    /// False until AstarPath reports a graph update, and set back to false by WaitForGraphUpdate;
    /// while it is false, ShowOnWallPositions reports that no path is possible without testing.
    /// </summary>
    bool m_graphsUpdated;
    /// <summary>
    /// End points of the building's centre line from UpdatePositionForShowWallPositions.
    /// </summary>
    Vector3 m_testStart;
    Vector3 m_testEnd;
    /// <summary>
    /// Parent id of each position in the last search: -1 means not reached, and the start is its
    /// own parent.
    /// </summary>
    int[] m_tree;
    /// <summary>
    /// Cost from the start (g) of each reached position in the last search.
    /// </summary>
    float[] m_distances;

    /// <summary>
    /// For each on-wall position index, tests whether the position lies within 0.35 of a path
    /// segment and, if so, writes the shortest remaining path distance from it to the last node.
    /// Each Execute writes only its own index in the output arrays, which is what lets the indexes
    /// run in parallel.
    /// </summary>
    [BurstCompile]
    public struct FoundOnWallPositionsOnPathJob : IJobParallelFor
    {
        /// <summary>
        /// onWallPositions, includeInSearch, distanceToEnemy and foundOnWallPositions are parallel
        /// arrays sharing the job index; pathNodes and distanceToNextPathNode share the node index.
        /// </summary>
        [ReadOnly] public NativeArray<float3> onWallPositions;
        [ReadOnly] public NativeArray<float3> pathNodes;
        /// <summary>
        /// Entry j is added as the leg that leaves node j. MarkOnWallPositionsAlongThePath builds
        /// the same layout, with 0 as the last entry.
        /// </summary>
        [ReadOnly] public NativeArray<float> distanceToNextPathNode;
        [ReadOnly] public float3 enemyPosition;
        /// <summary>
        /// Written only for positions found on the path; other entries keep whatever they held
        /// before.
        /// </summary>
        public NativeArray<float> distanceToEnemy;
        public NativeArray<bool> foundOnWallPositions;
        [ReadOnly] public NativeArray<bool> includeInSearch;


        public void Execute(int index)
        {
            if (!includeInSearch[index])
            {
                foundOnWallPositions[index] = false;
                return;
            }
                
            bool foundOnPath = false;
            // Per-index scratch holding the distance found for each segment test; it uses
            // Allocator.Temp and is disposed at the end of Execute.
            NativeArray<float> distances = new NativeArray<float>(pathNodes.Length, Allocator.Temp, NativeArrayOptions.ClearMemory);

            for (int i = 0; i < pathNodes.Length; i++)
            {
                distances[i] = -1;
                // With n nodes the loop runs n times over n-1 segments: i is clamped so the last
                // iteration tests segment n-2..n-1 again. Example with n=4: i=0,1,2 test segments
                // 0-1, 1-2 and 2-3, and i=3 retests 2-3. The clamp needs at least two nodes.
                int line_start_i = i < pathNodes.Length - 1 ? i : pathNodes.Length - 2;
                float3 line_start = pathNodes[line_start_i];
                float3 line_end = pathNodes[line_start_i + 1];
                if (HandyFunctions.IsCircleInsideLineSegment(pathNodes[line_start_i], pathNodes[line_start_i + 1], onWallPositions[index], 0.35f))
                {
                    foundOnPath = true;

                    float dist = 0;
                    // On the clamped last iteration dist stays 0, so a position lying on the final
                    // segment always ends with distance 0.
                    if (i < pathNodes.Length - 1)
                    {
                        // Straight line to the segment's end node plus every remaining leg.
                        // Example with n=4 and a hit on segment 1-2: dist = |p - node2| + d[2] +
                        // d[3].
                        dist = math.length(onWallPositions[index] - pathNodes[line_start_i + 1]);
                            for (int j = line_start_i + 1; j < pathNodes.Length; j++)
                        {
                            dist += distanceToNextPathNode[j];
                        }
                    }
                    distances[i] = dist;
                }
            }

            if (foundOnPath)
            {
                // The smallest recorded distance among the segments that hit wins; -1 entries are
                // the segments that missed.
                int minI = -1;
                float minDist = 0;
                for (int i = 0; i < pathNodes.Length; i++)
                {
                    float dist = distances[i];
                    if (dist != -1)
                    {
                        if (minI == -1 || (dist < minDist))
                        {
                            minDist = dist;
                            minI = i;
                        }
                    }
                }
                foundOnWallPositions[index] = true;
                distanceToEnemy[index] = minDist;
            }
            distances.Dispose();
        }
    }

    public static OnWallPositionsManager instance 
    { 
        get { return m_instance; }
    }

    // Start is called before the first frame update
    void Start()
    {
        // Registers the singleton and subscribes to A* graph updates, which drive m_graphsUpdated.
        m_instance = this;
        AstarPath.OnGraphsUpdated += OnGraphsUpdated;
    }

    // Update is called once per frame
    void Update()
    {
        // Advances the delayed hide started by HideOnWallPositions; when the count drops below
        // zero, the indicators are hidden and the selection is dropped.
        if (m_hideWallPositionInFrames >= 0)
        {
            m_hideWallPositionInFrames--;
            if (m_hideWallPositionInFrames < 0)
            {
                foreach (var pos in m_selectedPositions)
                {
                    pos.HideIndicator();
                }
                m_selectedPositions.Clear();
                m_positionsInRadius.Clear();
            }
        }

        // The deletion flag is only meaningful between a RemovePosition call and the next Update.
        m_anySelectedPositionsWereDeleted = false;
    }


    public void AddBuilding(BaseBuilding wall)
    {
        if (!m_buildings.Contains(wall))
        {
            m_buildings.Add(wall);
        }
    }

    public void RemoveBuilding(BaseBuilding wall)
    {
        m_buildings.Remove(wall);
    }

    /// <summary>
    /// Outside save/load the new id is the current count, which becomes the position's index once
    /// it is added. During a load the saved id is kept, and SortAfterLoad restores the index order
    /// afterwards.
    /// </summary>
    public void AddPosition(CharacterWallPosition position)
    {
        if (!Game.IN_SAVE_LOAD_GAME)
        {
            position.SetPosID(m_positions.Count);
        }

        m_positions.Add(position);
    }

    /// <summary>
    /// The position is also removed from the selection lists, and outside save/load every id is
    /// renumbered so that ids again match the shifted indexes.
    /// </summary>
    public void RemovePosition(CharacterWallPosition position)
    {
        m_positions.Remove(position);
        var removed1= m_selectedPositions.Remove(position);
        var removed2= m_positionsInRadius.Remove(position);
        m_anySelectedPositionsWereDeleted = removed1 || removed2;
        if (!Game.IN_SAVE_LOAD_GAME)
        {
            for (int i = 0; i < m_positions.Count; i++)
            {
                m_positions[i].SetPosID(i);
            }
        }
    }

    /// <summary>
    /// Visits buildings nearest-first to the focus point and collects their free, usable positions.
    /// It stops after the first building that takes the total above 1.5 times the agent count; with
    /// 4 agents, it stops once there are more than 6 positions. The check runs after a whole
    /// building, so the total can overshoot by one building's positions.
    /// </summary>
    public void ShowAllOnWallPositions(List<CharacterWallPosition> currentFinalPositions, List<Agent> agents)
    {
        List<BaseBuilding> selectedWalls = new List<BaseBuilding>();
        Vector3 mousePos = Map.instance.mousePositionForAgents;
        List<BaseBuilding> sortedBuildings = new List<BaseBuilding>();
        sortedBuildings.AddRange(m_buildings);
        // Nearest first by squared distance to m_positionForShowWallPositions, which
        // UpdatePositionForShowWallPositions must have set beforehand.
        sortedBuildings.Sort(delegate (BaseBuilding a, BaseBuilding b) {
            float distA = HandyFunctions.DistanceSqr3D(m_positionForShowWallPositions, a.position);
            float distB = HandyFunctions.DistanceSqr3D(m_positionForShowWallPositions, b.position);
            if (distA < distB) return -1;
            else return 1;
        });

        List<CharacterWallPosition> onWallPositions = new List<CharacterWallPosition>();
        foreach (var wall in sortedBuildings)
        {
            if (wall.alive && wall.builded)
            {
                
                selectedWalls.Add(wall);
                foreach (var pos in wall.onWallPositionsList)
                {
                    // A position qualifies only if the player can use it, it is not ignorable, and
                    // no agent has it as a final target.
                    if (pos.canBeUsedByPlayer && !pos.ignorable && pos.usedAsFinalTargetPositionByAgent == null)
                    {
                        onWallPositions.Add(pos);
                    }
                }
                if (onWallPositions.Count > agents.Count*1.5f)
                {
                    break;
                }
            }
        }
        ShowOnWallPositions(onWallPositions, currentFinalPositions, agents);
    }

    /// <summary>
    /// Picks positions for the agents from the candidates plus their current targets, then decides
    /// m_haveSpace and m_pathPossible and shows the indicators with that outcome.
    /// </summary>
    private void ShowOnWallPositions(List<CharacterWallPosition> onWallPositions, List<CharacterWallPosition> currentFinalPositions, List<Agent> agents)
    {
        //code for finding CharacterWallPositions destinations for agents
        m_hideWallPositionInFrames = -1;
        m_positionsInRadius.Clear();
        m_positionsInRadius.AddRange(onWallPositions);
        // Positions the agents already target are merged in without the usability filter, so they
        // can be selected again.
        m_positionsInRadius.AddRange(currentFinalPositions);
        m_positionsInRadius.Sort(ComparePositionsDistance);

        // Indicators from the previous selection are hidden before the selection is rebuilt.
        if (m_selectedPositions.Count > 0)
        {
            foreach (var pos in m_selectedPositions)
            {
                if (pos != null) pos.HideIndicator();
            }
            m_selectedPositions.Clear();
        }
        // Walks nearest-first and adds each position, then its neighbour if that neighbour is
        // free, stopping as soon as the selection size equals the agent count. With an empty agent
        // list the size never equals 0 after the first add, so every candidate is selected.
        for (int i = 0; i < m_positionsInRadius.Count; i++)
        {
            CharacterWallPosition pos = m_positionsInRadius[i];
            CharacterWallPosition pos2 = m_positionsInRadius[i].neighbour;
            if (!m_selectedPositions.Contains(pos)) m_selectedPositions.Add(pos);
            if (m_selectedPositions.Count == agents.Count) break;
            if (pos2 != null && pos2.canBeUsedByPlayer && !pos2.ignorable && pos2.usedAsFinalTargetPositionByAgent == null)
            {
                if (!m_selectedPositions.Contains(pos2)) m_selectedPositions.Add(pos2);
            }
            if (m_selectedPositions.Count == agents.Count) break;
        }

        m_pathPossible = true;
        m_haveSpace = true;

        // Before a graph update, the path is reported impossible without running any test.
        if (!m_graphsUpdated)
        {
            m_pathPossible = false;
        } else
        {
            bool doPathTest = true;
            // Fewer selected positions than agents means there is no space, and the reachability
            // test is skipped.
            if (agents.Count > m_selectedPositions.Count)
            {
                m_haveSpace = false;
                doPathTest = false;
            }
            if (doPathTest && m_selectedPositions.Count > 0)
            {
                // Every agent is tested against every selected position on the units graph; one
                // unreachable pair marks the whole selection impossible.
                foreach (var agent in agents)
                {
                    Pathfinding.GraphNode from = agent.navAI.unitsGraphNode;
                    foreach (var to in m_selectedPositions)
                    {
                        if (!Pathfinding.PathUtilities.IsPathPossible(from, to.unitsGraphNode))
                        {
                            m_pathPossible = false;
                            break;
                        }
                    }
                }
            }
        }

        foreach (var pos in m_selectedPositions)
        {
            pos.ShowIndicator(m_pathPossible && m_haveSpace);
        }
    }

    /// <summary>
    /// Assigns the selected positions to agents and returns the agents that received a leftover
    /// position instead of a zone match. Positions are grouped by wallZoneID, and each group is
    /// matched only with agents whose current on-wall position is in that zone.
    /// </summary>
    public List<Agent> AssignPositions(List<Agent> agents)
    {
        m_notAssignedPositions.Clear();
        m_notAssignedPositions.AddRange(m_selectedPositions);
        List<Agent> notAssignedAgents = new List<Agent>(agents);
        List<Agent> unassignedAgents = new List<Agent>();

        //divide not assigned positions by wallZoneID
        Dictionary<int, List<CharacterWallPosition>> dictByWallZoneID = new Dictionary<int, List<CharacterWallPosition>>();
        
        foreach (var pos in m_notAssignedPositions)
        {
            if (!dictByWallZoneID.ContainsKey(pos.wallZoneID))
            {
                dictByWallZoneID.Add(pos.wallZoneID, new List<CharacterWallPosition>());   
            }
            dictByWallZoneID[pos.wallZoneID].Add(pos);
        }

        foreach (var kvp in dictByWallZoneID)
        {
            List<Agent> zoneAgents = new List<Agent>();
            foreach (var agent in notAssignedAgents)
            {
                // Agents without an on-wall position, or in a zone with no selected position, skip
                // matching and fall through to the leftover loop.
                if (agent.haveOnWallPosition && agent.onWallPosition.wallZoneID == kvp.Key)
                {
                    zoneAgents.Add(agent);
                }
            }

            if (zoneAgents.Count > 0)
            {
                //find paths to each selected position
                //sort available final positions by path distance (total path distance to all available final dest?)
                //for each agent sort destination positions by path distance to that particular position
                //temporarily remove position with shortest distance from available positions
                //repeat until there are no more agents or positions

                //get agents distance data for each final position (using A*)
                List<AgentDistanceData> distData = GetAgentsDistanceData(zoneAgents, kvp.Value);


                //dictionary for available positions to speed up the search
                Dictionary<CharacterWallPosition, bool> availablePositions = new Dictionary<CharacterWallPosition, bool>();

                // One round per agent in the zone; each round assigns at most one position.
                int count = distData.Count;
                for (int j = 0; j < count; j++)
                {
                    bool done = false;

                    //need to find the agent with the longest total distance mesaure, but only which still havent been assigned any positions
                    foreach (var agentData in distData.OrderByDescending(key => key.totalDistance))
                    {
                        //if agent still havent been assigned a final position
                        if (!agentData.positionAssigned)
                        {
                            foreach (var posDist in agentData.distances.OrderBy(item => item.Value))
                            {
                                if (!availablePositions.ContainsKey(posDist.Key))
                                {
                                    // Claimed positions are recorded here, so later agents skip
                                    // them when they walk their own sorted distances.
                                    availablePositions.Add(posDist.Key, true);
                                    agentData.positionAssigned = true;

                                    agentData.agent.SetFinalTargetPosition(posDist.Key);
                                    agentData.agent.ResetFormation();
                                    notAssignedAgents.Remove(agentData.agent);
                                    m_notAssignedPositions.Remove(posDist.Key);
                                    done = true;

                                    //this agent is not available anymore for other positions;
                                    foreach (var item in distData)
                                    {
                                        if (!item.positionAssigned)
                                        {
                                            // Raises the claimed position's entry to the agent's
                                            // total, which is never below any single entry.
                                            // Example: distances {A:2, B:5} with total 7 become
                                            // {A:7, B:5} once A is claimed.
                                            item.SetPositionDistanceToMax(posDist.Key);
                                        }
                                    }
                                    break;
                                }
                            }

                            if (done) break;
                        }
                    }
                }
            }
        }

        //if there are remaining agents we just send them to the remaining positions
        for (int i = 0; i < notAssignedAgents.Count; i++)
        {
            notAssignedAgents[i].SetFinalTargetPosition(m_notAssignedPositions[i]);
            unassignedAgents.Add(notAssignedAgents[i]);
        }

        m_notAssignedPositions.Clear();

        return unassignedAgents;
    }

    /// <summary>
    /// Linear scan by squared distance over the current selection; it returns null when nothing is
    /// selected. The -1 sentinel works because squared distances are never negative.
    /// </summary>
    public CharacterWallPosition GetClosestSelectedPosition(Vector3 pos)
    {
        CharacterWallPosition resultPos = null;
        float resultDist = -1;
        foreach (var position in m_selectedPositions)
        {
            float dist = HandyFunctions.DistanceSqr3D(pos, position.position);
            if (resultDist == -1 || dist < resultDist)
            {
                resultDist = dist;
                resultPos = position;
            }
        }

        return resultPos;
    }

    /// <summary>
    /// For each agent and position, runs FindPathAStar from the agent's current on-wall id to the
    /// position id and records the node count of the path. A path of 4 positions gives 4, and the
    /// same position gives 1. An unreachable position returns an empty list and so a count of 0.
    /// Each call replaces m_lastPath.
    /// </summary>
    List<AgentDistanceData> GetAgentsDistanceData(List<Agent> agents, List<CharacterWallPosition> positions)
    {
        List<AgentDistanceData> result = new List<AgentDistanceData>();
        foreach (var agent in agents)
        {
            AgentDistanceData data = new AgentDistanceData();
            data.positionAssigned = false;
            data.agent = agent;
            data.totalDistance = 0;
            data.distances = new Dictionary<CharacterWallPosition, int>();

            for (int i = 0; i < positions.Count; i++)
            {
                CharacterWallPosition pos = positions[i];
                List<CharacterWallPosition> positionsDistance = FindPathAStar(agent.onWallPosition.id, pos.id);
                data.distances.Add(pos, positionsDistance.Count);
                data.totalDistance += positionsDistance.Count;
            }
            result.Add(data);
        }

        return result;
    }

    public class AgentDistanceData
    {
        public bool positionAssigned;
        public Agent agent;
        public int totalDistance;
        public Dictionary<CharacterWallPosition, int> distances;

        /// <summary>
        /// Raises the position's distance to the total, so the position sorts at or after every
        /// other entry.
        /// </summary>
        public void SetPositionDistanceToMax(CharacterWallPosition pos)
        {
            distances[pos] = totalDistance;
        }
    }

    /// <summary>
    /// Hides through the countdown in Update rather than at once, so a ShowOnWallPositions call
    /// within those frames cancels the hide.
    /// </summary>
    public void HideOnWallPositions()
    {
        m_hideWallPositionInFrames = 5;
    }

    /// <summary>
    /// For every ordered pair of distinct buildings, each non-ignorable position of the first is
    /// passed to the second so that the second can remove positions it overlaps. Links are rebuilt
    /// before zones, because UpdateZones follows the connections.
    /// </summary>
    public void DestroyOverlapingOnWallPositions(bool rebuildWallLinks, bool updateWallZones)
    {
        foreach (var wall1 in m_buildings)
        {
            foreach (var wall2 in m_buildings)
            {
                if (wall1 != wall2)
                {
                    foreach (var pos in wall1.onWallPositionsList)
                    {
                        if (!pos.ignorable)
                        {
                            wall2.RemoveOverlapedOnWallPositions(pos);
                        }
                    }
                }
            }
        }
        if (rebuildWallLinks)
        {
            RebuildCharacterWallPositionLinks();
        }
        if (updateWallZones)
        {
            UpdateZones();
        }
    }

    /// <summary>
    /// Three passes: every wall's links are cleared first, then rebuilt, then every building is
    /// notified. Because all links are cleared first, no rebuild sees links from before this call.
    /// </summary>
    public void RebuildCharacterWallPositionLinks()
    {
        foreach (var wall in m_buildings)
        {
            if (wall.isWall)
            {
                ((BaseWallSegment)wall).ClearCharacterWallPositionLinks();
            }
        }
        foreach (BaseBuilding wall in m_buildings)
        {
            if (wall.isWall)
            {
                ((BaseWallSegment)wall).UpdateCharacterWallPositionLinks();
            }
        }
        foreach (var wall in m_buildings)
        {
            wall.AfterWallLinksRebuilded();
        }
    }

    /// <summary>
    /// After a load AddPosition kept the saved ids, so sorting by id restores the rule that a
    /// position's index equals its id.
    /// </summary>
    public void SortAfterLoad()
    {
        m_positions.Sort((a, b) => a.id.CompareTo(b.id));
    }

    /// <summary>
    /// Converts each position into the transform's local space, keeps its XY, and tests a 0.35
    /// radius circle against the rectangle given by (0,0) and (sizeX, sizeY). Positions flagged
    /// becomeIgnorableOnDelete become ignorable instead of being removed, and only real removals
    /// are counted.
    /// </summary>
    public int DestroyOverlapingWithQuadOnWallPositions(Transform _transform, float sizeX, float sizeY)
    {
        int destroyedCount = 0;
        for (int i = 0; i < m_buildings.Count; i++)
        {
            for (int j = 0; j < m_buildings[i].onWallPositionsList.Count; j++)
            {
                CharacterWallPosition pos = m_buildings[i].onWallPositionsList[j];
                bool overlaps = HandyFunctions.CircleWithRectIntersection(HandyFunctions.XYZtoXY(_transform.InverseTransformPoint(pos.position)), 0.35f, new Vector2(0, 0), new Vector2(sizeX, sizeY));
                if (pos.destroyIfOverlap && overlaps)
                {
                    if (pos.becomeIgnorableOnDelete)
                    {
                        pos.ignorable = true;
                    } else
                    {
                        m_buildings[i].RemoveCharacterWallPosition(pos);
                        pos.MyDestroy();
                        // j is stepped back so that the entry which follows is not skipped once
                        // the removed one leaves the list.
                        j--;
                        destroyedCount++;
                    }
                }
            }
        }

        return destroyedCount;
    }

    public CharacterWallPosition GetClosestOnWallPosition(Vector3 pos, List<CharacterWallPosition> ignorePositions = null)
    {
        return GetClosestOnWallPosition(m_positions, pos, ignorePositions);
    }

    /// <summary>
    /// Copies the list, drops the ignored positions, sorts the rest by squared distance and returns
    /// the first one, or null if none remain. The timing is logged when m_logPathTime is set.
    /// </summary>
    public CharacterWallPosition GetClosestOnWallPosition(List<CharacterWallPosition> positions, Vector3 pos, List<CharacterWallPosition> ignorePositions = null)
    {
        float t = Time.realtimeSinceStartup;
        List<CharacterWallPosition> candidates = new List<CharacterWallPosition>(positions);
        if (ignorePositions != null)
        {
            foreach (var ignored in ignorePositions)
            {
                candidates.Remove(ignored);
            }
        }

        candidates.Sort(delegate (CharacterWallPosition a, CharacterWallPosition b) {
            float distA = HandyFunctions.DistanceSqr3D(pos, a.position);
            float distB = HandyFunctions.DistanceSqr3D(pos, b.position);
            if (distA < distB) return -1;
            else return 1;
        });

        t = Time.realtimeSinceStartup - t;
        if (m_logPathTime)
        {
            Debug.Log("GetClosestOnWallPosition in " + t.ToString() + " seconds");
        }

        if (candidates.Count == 0) return null;
        return candidates[0];
    }

    /// <summary>
    /// Keeps only candidates whose direction from dotCenter has a dot product of at least dotLimit
    /// with the direction of pos; a limit of 0.5 keeps directions within 60 degrees. A candidate at
    /// dotCenter normalises to the zero vector, giving a dot of 0. The nearest remaining candidate
    /// is returned.
    /// </summary>
    public CharacterWallPosition GetClosestOnWallPositionWithDotLimit(List<CharacterWallPosition> positions, Vector3 pos, Vector3 dotCenter, float dotLimit)
    {
        float t = Time.realtimeSinceStartup;
        List<CharacterWallPosition> candidates = new List<CharacterWallPosition>(positions);
        Vector3 direction = (pos - dotCenter).normalized;
        for (int i = 0; i < candidates.Count; i++)
        {
            if (Vector3.Dot(direction, (candidates[i].position - dotCenter).normalized) < dotLimit)
            {
                candidates.RemoveAt(i);
                i--;
            }
        }

        candidates.Sort(delegate (CharacterWallPosition a, CharacterWallPosition b) {
            float distA = HandyFunctions.DistanceSqr3D(pos, a.position);
            float distB = HandyFunctions.DistanceSqr3D(pos, b.position);
            if (distA < distB) return -1;
            else return 1;
        });

        t = Time.realtimeSinceStartup - t;
        if (m_logPathTime)
        {
            Debug.Log("GetClosestOnWallPosition in " + t.ToString() + " seconds");
        }

        if (candidates.Count == 0) return null;
        return candidates[0];
    }

    private void OnDrawGizmos()
    {
        // Draws the last path raised by gizmoOffset so it stays readable in the editor.
        if (m_drawLastPath)
        {
            Gizmos.color = Color.green;
            for (int i = 0; i < m_lastPath.Count - 1; i++)
            {
                Gizmos.DrawLine(m_lastPath[i].position + gizmoOffset, m_lastPath[i + 1].position + gizmoOffset);
            }
        }

        Gizmos.color = Color.green;
        
    }

    /// <summary>
    /// Comparer for m_positionsInRadius; it orders by HandyFunctions.Distance2BetweenVector3 from
    /// the focus point.
    /// </summary>
    int ComparePositionsDistance(CharacterWallPosition A, CharacterWallPosition B)
    {
        float distA = HandyFunctions.Distance2BetweenVector3(m_positionForShowWallPositions, A.position);
        float distB = HandyFunctions.Distance2BetweenVector3(m_positionForShowWallPositions, B.position);

        return distA.CompareTo(distB);
    }

    /// <summary>
    /// Matches by id rather than by index, so it still works before SortAfterLoad; it returns null
    /// when no position has that id.
    /// </summary>
    public CharacterWallPosition GetPosition(int id)
    {
        foreach (var item in m_positions)
        {
            if (item.id == id)
            {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first free, usable position in list order within the radius, not the nearest
    /// one; the radius test is strict and uses squared distances.
    /// </summary>
    public CharacterWallPosition GetNewFinalTargetPositionFoAgent(Vector3 pos, float radius)
    {
        float radiusSqr = radius * radius;
        foreach (var position in m_positions)
        {
            if (position.canBeUsedByPlayer && position.usedAsFinalTargetPositionByAgent == null && !position.ignorable && HandyFunctions.DistanceSqr3D(pos, position.position) < radiusSqr) return position;
        }

        return null;
    }

    /// <summary>
    /// Towers use the mouse point directly. For other buildings the mouse point is projected onto
    /// the centre line along the combat axis: forward with m_combatSizeZ for walls, right with
    /// m_combatSizeX otherwise. A size of 10 gives end points 5 units either side of the centre.
    /// The result is lifted back to 3D with HandyFunctions.XYtoXYZ.
    /// </summary>
    public void UpdatePositionForShowWallPositions(BaseBuilding building)
    {
        Vector3 VForward = building.right;
        float size = building.m_combatSizeX;
        if (building.isWall)
        {
            VForward = building.forward;
            size = building.m_combatSizeZ;
        }
        if (building.isTower)
        {
            m_positionForShowWallPositions = Map.instance.mousePositionForAgents;
        } else
        {
            //get the closes posiion on wall segment centerish line using mouse poistion
            m_testStart = building.position + VForward * size / 2;
            m_testEnd = building.position - VForward * size / 2;

            m_positionForShowWallPositions = (Vector3)HandyFunctions.NearestPointOnLine(HandyFunctions.XYZtoXY(m_testStart), HandyFunctions.XYZtoXY(m_testEnd), HandyFunctions.XYZtoXY(Map.instance.mousePositionForAgents));
            m_positionForShowWallPositions = HandyFunctions.XYtoXYZ(m_positionForShowWallPositions, 7);
        }

    }

    /// <summary>
    /// Returns the live selection list, not a copy.
    /// </summary>
    public List<CharacterWallPosition> selectedPositions
    { 
        get { return m_selectedPositions; }
    }

    /// <summary>
    /// Returns the positions lying within 0.35 of a path vertex, ordered by how close the matched
    /// vertex is to the path's last vertex.
    /// </summary>
    public List<CharacterWallPosition> MarkOnWallPositionsAlongThePath(List<Vector3> path)
    {
        float t = Time.realtimeSinceStartup;

        List<KeyValuePair<CharacterWallPosition, int>> positionsAlongThePath = new List<KeyValuePair<CharacterWallPosition, int>>();

        List<float> distPath = new List<float>();

        for (int i = 0; i < path.Count - 1; i++)
        {
            distPath.Add(Vector3.Distance(path[i], path[i+1]));
        }
        distPath.Add(0);

        if (!m_useJobs)
        {
            foreach (var pos in m_positions)
            {
                if (pos.includeInSearch && !pos.ignorable)
                {
                    // The vertices are scanned from the end, so the recorded value is the matching
                    // vertex nearest the end: in a 5-node path, a hit at node 3 stores 5-3-1 = 1,
                    // and the last node stores 0.
                    for (int i = path.Count - 1; i >= 0; i--)
                    {
                        if (HandyFunctions.DistanceSqr3D(path[i], pos.position) <= 0.35f * 0.35f)
                        {
                            positionsAlongThePath.Add(new KeyValuePair<CharacterWallPosition, int>(pos, path.Count - i - 1));
                            break;
                        }
                    }
                }
            }
        }

        // List.Sort is unstable, so positions with equal values may come back in any order.
        positionsAlongThePath.Sort((a, b) => a.Value.CompareTo(b.Value));
        List<CharacterWallPosition> onWallPositions = new List<CharacterWallPosition>();
        foreach (var pair in positionsAlongThePath)
        {
            onWallPositions.Add(pair.Key);
        }

        if (m_logPathTime)
        {
            t = Time.realtimeSinceStartup - t;
            Debug.Log("MarkOnWallPositionsAlongThePath in " + (t * 1000).ToString() + " ms");
        }

        return onWallPositions;
    }

    private static int CompareDistanceOfCharacterWallPosition(KeyValuePair<float, CharacterWallPosition> a, KeyValuePair<float, CharacterWallPosition> b)
    {
        return a.Key.CompareTo(b.Key);
    }

    /// <summary>
    /// A* over the position connections, indexed by id, so every id must equal its index in
    /// m_positions. The returned list runs from the target back to the start. An unreachable target
    /// returns an empty list and logs an error.
    /// </summary>
    public List<CharacterWallPosition> FindPathAStar(int start, int target, bool includeIgnorable = true, bool addConnectionsAtTheStart = false, bool addConnectionsAtTheEnd = false)
    {
        m_lastPath = new List<CharacterWallPosition>();

        float t = Time.realtimeSinceStartup;
        int debugInt = 0;
        bool pathFound = false;

        // When start equals target, BuildLastPath still runs and yields the single position, with
        // the same extension and filter rules.
        if (start == target)
        {
            m_lastPath.Add(m_positions[start]);
            pathFound = true;
        } else
        {
            //create tree of visited positions
            m_tree = new int[m_positions.Count];
            m_distances = new float[m_positions.Count];
            

            for (int i = 0; i < m_positions.Count; i++)
            {
                m_tree[i] = -1;
            }

            CharacterWallPosition targetPosition = m_positions[target];
            m_queue.Clear();

            //insert first position with a value of 0 so its always at the first position
            m_queue.Add(new KeyValuePair<float, int>(0, start));
            m_tree[start] = start;
            m_distances[start] = 0;

            while (m_queue.Count > 0)
            {
                CharacterWallPosition pos = m_positions[m_queue[0].Value];
                m_queue.RemoveAt(0);
                foreach (CharacterWallPosition neighbor in pos.connections)
                {

                    // Skips the position this node was reached from; any other already reached
                    // neighbour is left out of the queue by the m_tree check below.
                    if (neighbor.id != m_tree[pos.id])
                    {
                        int neighborId = neighbor.id;
                        CharacterWallPosition neighborPosition = m_positions[neighborId];
                        //add path penalty if node is in close distance and shouldnt be the part of our calculations or have some type of a penalty in terrain
                        float newDistance = m_distances[pos.id] + Vector3.Distance(pos.position, neighborPosition.position) + neighborPosition.penalty;
                        float hValue = 0;
                        if (m_heuristic == OWPMHeuristic.DIAGONAL)
                        {
                            hValue = Vector3.Distance(targetPosition.position, neighborPosition.position);
                        } else if (m_heuristic == OWPMHeuristic.MATHAN)
                        {
                            Vector3 vec = targetPosition.position - neighborPosition.position;
                            hValue = Mathf.Abs(vec.x) + Mathf.Abs(vec.y) + Mathf.Abs(vec.z);
                        }
                        float fValue = newDistance + hValue;

                        // Each position is queued only the first time it is reached, with its f
                        // value as the queue key.
                        if (m_tree[neighborId] == -1)
                        {
                            AddToSortedQueue(neighborId, fValue);
                            m_distances[neighborId] = newDistance;
                            m_tree[neighborId] = pos.id;
                        }

                        if (fValue < m_distances[neighborId])
                        {
                            m_distances[neighborId] = newDistance;
                            m_tree[neighborId] = pos.id;
                        }
                        debugInt++;
                        // The search stops when the target is first generated as a neighbour, not
                        // when it is taken from the queue; clearing the queue ends the outer loop.
                        if (neighborId == target)
                        {
                            pathFound = true;
                            m_queue.Clear();
                            break;
                        }

                    }
                }
            }
        }

        t = Time.realtimeSinceStartup - t;
        if (pathFound)
        {
            BuildLastPath(start, target, includeIgnorable, addConnectionsAtTheStart, addConnectionsAtTheEnd);

            if (m_logPathTime)
            {
                Debug.Log("OWPM: path found in " + (t * 1000).ToString() + " ms. Path nodes: " + m_lastPath.Count.ToString() + " nodes prcessed: " + debugInt.ToString());
            }
        } else
        {
            m_lastPath = new List<CharacterWallPosition>();
            Debug.LogError("OWPM: path not found in " + (t * 1000).ToString() + " ms.! start: " + start.ToString() + " target: " + target.ToString() + " Path nodes: " + m_lastPath.Count.ToString() + " nodes prcessed: " + debugInt.ToString());
        }
        return m_lastPath;
    }

    /// <summary>
    /// Walks m_tree from the target to the start, so the list comes out ordered target first and
    /// start last; it needs m_tree from the same search.
    /// </summary>
    private void BuildLastPath(int start, int target, bool includeIgnorable, bool addConnectionsAtTheStart, bool addConnectionsAtTheEnd)
    {
        int backtrack = target;
        m_lastPath.Clear();
        m_lastPath.Add(m_positions[target]);
        while (backtrack != start)
        {
            backtrack = m_tree[backtrack];
            m_lastPath.Add(m_positions[backtrack]);
        }

        // When both extension flags are set, neither extension is applied.
        if (!(addConnectionsAtTheStart && addConnectionsAtTheEnd))
        {
            //add a chain of neighbours at the startiof the m_lastPath to be sure no character start or end on the wall segment
            if (addConnectionsAtTheStart && m_lastPath.Count > 0)
            {
                CharacterWallPosition lastPosition = m_lastPath[m_lastPath.Count - 1];
                bool connectionFound = true;
                while (connectionFound)
                {
                    connectionFound = false;
                    foreach (var conn in lastPosition.connections)
                    {
                        if (!m_lastPath.Contains(conn))
                        {
                            m_lastPath.Add(conn);
                            lastPosition = conn;
                            connectionFound = true;
                            break;
                        }
                    }
                }
            }

            // Extends the other end from element 0, which is the target, inserting each new link
            // at the front.
            if (addConnectionsAtTheEnd && m_lastPath.Count > 0)
            {
                CharacterWallPosition lastPosition = m_lastPath[0];
                bool connectionFound = true;
                while (connectionFound)
                {
                    connectionFound = false;
                    foreach (var conn in lastPosition.connections)
                    {
                        if (!m_lastPath.Contains(conn))
                        {
                            m_lastPath.Insert(0, conn);
                            lastPosition = conn;
                            connectionFound = true;
                            break;
                        }
                    }
                }
            }
        }


        // Ignorable positions are removed after the extensions, so positions added by the
        // extensions are filtered too.
        if (!includeIgnorable)
        {
            for (int i = 0; i < m_lastPath.Count; i++)
            {
                if (m_lastPath[i].ignorable)
                {
                    m_lastPath.RemoveAt(i);
                    i--;
                }
            }
        }
    }

    /// <summary>
    /// Moves a queued node to a new key by removing it and inserting it again in order; it does
    /// nothing if the node is not queued.
    /// </summary>
    void UpdateSortedQueue(int node, float distance)
    {
        for (int i = 0; i < m_queue.Count; i++)
        {
            if (m_queue[i].Value == node)
            {
                m_queue.RemoveAt(i);
                AddToSortedQueue(node, distance);
                break;
            }
        }
    }

    /// <summary>
    /// Inserts before the first strictly larger key, so equal keys keep arrival order. Example:
    /// inserting 3 into keys [1,3,3,5] gives [1,3,3,3,5], with the new entry placed just before 5.
    /// </summary>
    void AddToSortedQueue(int node, float distance)
    {
        for (int i = 0; i < m_queue.Count; i++)
        {
            if (m_queue[i].Key > distance)
            {
                m_queue.Insert(i, new KeyValuePair<float, int>(distance, node));
                return;
            }
        }

        m_queue.Add(new KeyValuePair<float, int> (distance, node));
    }

    /// <summary>
    /// Breadth-first flood fill over the connections. It numbers each connected group from 1, in
    /// the order of m_positions, and writes the number to wallZoneID. Example: A and B connected
    /// with C alone gives A and B zone 1 and C zone 2.
    /// </summary>
    public void UpdateZones()
    {
        List<CharacterWallPosition> toProcess = new List<CharacterWallPosition>(m_positions);
        List<int> processed = new List<int>();
        
        int currentZoneID = 1;

        while (toProcess.Count > 0)
        {
            List<CharacterWallPosition> zone = new List<CharacterWallPosition>();
            List<CharacterWallPosition> queue = new List<CharacterWallPosition>();

            queue.Add(toProcess[0]);
            processed.Add(toProcess[0].id);

            while (queue.Count > 0)
            {
                CharacterWallPosition position = queue[0];
                queue.RemoveAt(0);
                toProcess.Remove(position);
                zone.Add(position);

                foreach (CharacterWallPosition neighb in position.connections)
                {
                    // Ids are marked when queued, not when dequeued, so no position is queued
                    // twice.
                    if (!processed.Contains(neighb.id))
                    {
                        processed.Add(neighb.id);
                        queue.Add(neighb);
                    }
                }
            }

            foreach (var pos in zone)
            {
                pos.wallZoneID = currentZoneID;
            }

            currentZoneID++;
        }
    }

    public void TestSearch()
    {
        FindPathAStar(m_testSrearchStart.id, m_testSrearchEnd.id);
    }

    public void OccupyAllTopPositions()
    {

    }

    /// <summary>
    /// Marks the graph as stale; until OnGraphsUpdated runs, ShowOnWallPositions reports that no
    /// path is possible.
    /// </summary>
    public void WaitForGraphUpdate()
    {
        m_graphsUpdated = false;
    }

    /// <summary>
    /// When a selection is showing, it asks SelectionManager to redo the display, so the path test
    /// reruns against the new graph.
    /// </summary>
    private void OnGraphsUpdated(AstarPath astar)
    {
        m_graphsUpdated = true;

        if (m_selectedPositions.Count > 0)
        {
            SelectionManager.instance.UpdateShowOnWallPositions();
        }
    }

    /// <summary>
    /// Only empties the list; indicators are not hidden here.
    /// </summary>
    public void ClearSelectedPositions()
    {
        m_selectedPositions.Clear();
    }

    public void UpdateAllPositionsGraphNode()
    {
        foreach (var pos in m_positions)
        {
            pos.UpdateNode();
        }
    }

    public List<CharacterWallPosition> lastPath
    {
        get { return m_lastPath; }
    }

    public bool pathPossible
    { 
        get { return m_pathPossible; } 
    }

    public bool haveSpace
    { 
        get { return m_haveSpace; } 
    }

    public bool anySelectedPositionsWereDeleted 
    { 
        get { return m_anySelectedPositionsWereDeleted; } 
    }

    /// <summary>
    /// Heuristic choices read by FindPathAStar through m_heuristic.
    /// </summary>
    public enum OWPMHeuristic
    {
        DIAGONAL = 0,
        MATHAN = 1,
    }
}
