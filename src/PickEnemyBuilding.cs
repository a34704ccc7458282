/*
 * Chooses an enemy building for the agent to attack, and Update reports the result as FAILED,
 * COMPLETED or NOT_COMPLETED. Enter sets up a node-lookup constraint and calls PickBuilding on the
 * candidate list. PickBuilding keeps up to four buildings that have a free nearby position. It
 * sets the enemy at once when exactly one is kept, and starts a multi-target path search when
 * several are kept. When none is kept and the agent has a main target, it paths toward that target
 * once, finds the wall segment the path crosses, and retries PickBuilding on buildings around that
 * crossing. Path callbacks either set m_pathFound or call PathFail, which widens
 * m_additionalRadius.
 */
using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using UnityEngine;

public class PickEnemyBuilding : BaseTask
{
    /// <summary>
    /// Set once an enemy is chosen, either directly in PickBuilding or in OnMultiPathFound, and
    /// turned into COMPLETED by Update.
    /// </summary>
    protected bool m_pathFound;
    /// <summary>
    /// Set only by PathFail. Update checks it before m_pathFound, so a failure outranks a success.
    /// </summary>
    protected bool m_pathFail;

    /// <summary>
    /// Live buildings that had a free near position, in input-list order, capped at
    /// MAX_REACHABLE_BUILDINGS_CHECK entries.
    /// </summary>
    List<BaseBuilding> m_reachableBuildings;
    /// <summary>
    /// Maps each free position found to its building. PickBuilding reads the entries by index to
    /// build the path target points.
    /// </summary>
    Dictionary<NearBuildingPosition, BaseBuilding> m_reachablePositions;
    /// <summary>
    /// Holds the same buildings as m_reachableBuildings in the same order, so index i of the
    /// multi-target path result refers to m_searchTargets[i].
    /// </summary>
    List<BaseBuilding> m_searchTargets;

    protected BaseBuilding m_target;
    protected Dictionary<Vector3, BaseBuilding> targets;

    protected Agent m_agent;

    /// <summary>
    /// Set true on every Enter and cleared before the retry in OnPathToMainTargetFound, so the
    /// through-walls search runs at most once per Enter.
    /// </summary>
    bool m_tryFindPathThroughtWalls;

    /// <summary>
    /// Grows by 5 on each PathFail, up to 120, and is added to the search radius around a wall
    /// crossing. PickBuilding resets it to 0 whenever it finds a candidate.
    /// </summary>
    protected float m_additionalRadius;

    const float BASE_FIND_BUILDINGS_RADIUS = 6f;

    /// <summary>
    /// Built on the first Enter and reused on later Enters of the same task object.
    /// </summary>
    NNConstraint cachedNNConstraint;

    /// <summary>
    /// Caps the candidate count, so the multi-target search gets at most four targets.
    /// </summary>
    const int MAX_REACHABLE_BUILDINGS_CHECK = 4;

    /// <summary>
    /// State of the wall-crossing scan in OnPathToMainTargetFound: the crossed building, its 2D
    /// crossing point, the graph node before the wall, and whether the scan is now checking the far
    /// side.
    /// </summary>
    BaseBuilding buildingToCheck;
    GraphNode prevNode;
    Vector2 intersectionToCheck;
    bool findNextPointAfterBuilding;

    public static PickEnemyBuilding Instance()
    {
        return new PickEnemyBuilding();
    }

    public override void Enter(BaseAgent baseAgent)
    {
        m_agent = baseAgent as Agent;
        m_tryFindPathThroughtWalls = true;
        if (cachedNNConstraint == null)
        {
            //Двери не должны быть обработаны как застолбенные
            cachedNNConstraint = NNConstraint.Default;
            // The graph mask is a bit field. Main graph type 0 selects graph index 0 (mask 1), and
            // any other type selects graph index 3 (mask 8).
            cachedNNConstraint.graphMask = (int)m_agent.mainGraphType == 0 ? 1 : 8;
            cachedNNConstraint.constrainTags = false;
        }

        PickBuilding(buildingToPickFrom);
    }

    /// <summary>
    /// Clears both result flags and rebuilds all three lists on every call, including the retry
    /// made from OnPathToMainTargetFound.
    /// </summary>
    void PickBuilding(List<BaseBuilding> buildingList)
    {
        m_pathFail = false;
        m_pathFound = false;

        m_reachableBuildings = new List<BaseBuilding>();
        m_reachablePositions = new Dictionary<NearBuildingPosition, BaseBuilding>();
        m_searchTargets = new List<BaseBuilding>();

        foreach (BaseBuilding baseBuilding in buildingList)
        {
            if (baseBuilding == null || baseBuilding.dead)
            {
                continue;
            }

            // A null result means the building has no free position for this agent, so the
            // building is left out.
            NearBuildingPosition nearBuildingPosition =
                baseBuilding.nearBuildingPositionsManager.GetFreeNearBuildingPositions(m_agent.nearBuildingPositionType,
                       m_agent.mainGraphType, m_agent.mainGraphNode, true);
            if (nearBuildingPosition != null)
            {
                m_reachableBuildings.Add(baseBuilding);
                if (nearBuildingPosition)
                {
                    m_reachablePositions.Add(nearBuildingPosition, baseBuilding);
                }

                // Example: with ten live buildings that all have free positions, the loop stops
                // after the fourth one.
                if (m_reachableBuildings.Count >= MAX_REACHABLE_BUILDINGS_CHECK)
                {
                    break;
                }
            }
        }

        // A single candidate needs no path comparison, so it becomes the enemy at once and the
        // next Update returns COMPLETED.
        if (m_reachableBuildings.Count == 1)
        {
            m_agent.SetEnemy(m_reachableBuildings[0]);
            m_pathFound = true;
            m_additionalRadius = 0;
        }

        else if (m_reachableBuildings.Count > 1)
        {
            var positions = new Vector3[m_reachableBuildings.Count];
            for (var index = 0; index < m_reachableBuildings.Count; index++)
            {
                BaseBuilding building = m_reachableBuildings[index];
                // Target point i is the graph node of the i-th entry in m_reachablePositions on
                // the agent's main graph.
                positions[index] = (Vector3)m_reachablePositions.ElementAt(index).Key.GetGraphNode(m_agent.mainGraphType).position;

                m_searchTargets.Add(building);
            }

            // The result arrives later in OnMultiPathFound. Until then both flags stay false and
            // Update returns NOT_COMPLETED.
            m_additionalRadius = 0;

            //path
            m_agent.closestEnemySeeker.StartMultiTargetPath(m_agent.position, positions, true, OnMultiPathFound, 1);
        }

        else if (m_reachableBuildings.Count == 0)
        {
            // The fallback runs only on the first pass and only when the agent has a main target.
            // Otherwise the pick fails.
            if (m_tryFindPathThroughtWalls && m_agent.HaveCondition(Conditions.ENEMY_HAVE_MAIN_TARGET))
            {
                // Mask 2 selects graph index 1 for this search, and the result is handled by
                // OnPathToMainTargetFound.
                m_agent.buildingHelperGraphSeeker.StartPath(m_agent.position, m_agent.mainTarget.position,
                    OnPathToMainTargetFound, (GraphMask)2);
            }
            else
            {
                PathFail();
            }
        }
    }

    /// <summary>
    /// Keeps the targets the search reached whose building is still alive, then picks one of them.
    /// </summary>
    void OnMultiPathFound(Path path)
    {
        if (path.error)
        {
            PathFail();
            return;
        }

        var multiTargetPath = (MultiTargetPath)path;

        var buildingVectorPaths = new Dictionary<BaseBuilding, List<Vector3>>();

        for (int i = 0; i < m_searchTargets.Count; i++)
        {
            BaseBuilding building = m_searchTargets[i];

            if (multiTargetPath.targetsFound[i] && building != null && !building.dead)
            {
                buildingVectorPaths.Add(building, multiTargetPath.vectorPaths[i]);
            }
        }

        if (buildingVectorPaths.Count > 0)
        {
            // Buildings are sorted by the number of path points, not by distance in world units,
            // and only the first is taken. Example: paths with 12, 5 and 9 points choose the
            // building with 5.
            foreach (var vp in buildingVectorPaths.OrderBy(key => key.Value.Count))
            {
                m_agent.SetEnemy(vp.Key);
                m_pathFound = true;
                break;
            }
        }
        else
        {
            PathFail();
        }
    }

    void OnPathToMainTargetFound(Path path)
    {
        // At least two points are needed to form a single segment.
        if (path.error || path.vectorPath.Count < 2)
        {
            PathFail();
            return;
        }

        // The path is sampled every second point. With 7 points, i takes the values 0, 2 and 4,
        // which gives segments 0-2, 2-4 and 4-6.
        int d = 2;
        // Scan state is reset on each callback, so nothing from an earlier attempt carries over.
        buildingToCheck = null;
        prevNode = null;
        intersectionToCheck = new Vector2(float.NaN, float.NaN);
        findNextPointAfterBuilding = false;

        for (int i = 0; i < path.vectorPath.Count - d; i += d)
        {
            Vector3 from = path.vectorPath[i];
            Vector3 to = path.vectorPath[i + d];

            // Each segment is tested against wall segments in the start cell first, then its
            // neighbours, then the neighbours of those, stopping at the first hit.
            MapCell cell = Map.instance.GetCell(from);
            Vector2 intersection = new Vector2(float.NaN, float.NaN);
            // Tracks the cells already tested, so the second ring skips the start cell and the
            // first-ring cells.
            List<MapCell> checkedCells = new List<MapCell>();

            BaseBuilding intersectionBuilding = null;

            intersectionBuilding = FindIntersectionWithBuilding(cell, from, to, out intersection);

            checkedCells.Add(cell);

            if (intersectionBuilding == null)
            {
                foreach (MapCell cell2 in cell.neighbors)
                {
                    checkedCells.Add(cell2);
                    intersectionBuilding = FindIntersectionWithBuilding(cell2, from, to, out intersection);
                    if (intersectionBuilding != null)
                    {
                        break;
                    }
                }

                if (intersectionBuilding == null)
                {
                    foreach (MapCell cell2 in cell.neighbors)
                    {
                        foreach (MapCell cell3 in cell2.neighbors)
                        {
                            if (!checkedCells.Contains(cell3))
                            {
                                checkedCells.Add(cell3);
                                intersectionBuilding = FindIntersectionWithBuilding(cell3, from, to, out intersection);
                                if (intersectionBuilding != null)
                                {
                                    break;
                                }
                            }
                        }

                        if (intersectionBuilding != null)
                        {
                            break;
                        }
                    }
                }
            }

            if (findNextPointAfterBuilding)
            {
                //после пересечения, следующая нода всегда необходима для построения пути.
                //если если следующей ноды нет или есть или путь существует,
                //то можно атаковать первое здание пересечения

                if (intersectionBuilding == null)
                {
                    // This segment crosses nothing, so its start lies past the wall. If that point
                    // connects to the node before the wall, the recorded building stays chosen and
                    // the scan ends. If not, the crossing is dropped and a later segment may
                    // record a new one.
                    Vector3 intersectionPoint = path.vectorPath[i];
                    GraphNode intersectionNode =
                        AstarPath.active.GetNearest(intersectionPoint, cachedNNConstraint).node;
                    if (PathUtilities.IsPathPossible(intersectionNode, prevNode))
                    {
                        break;
                    }

                    buildingToCheck = null;
                    intersectionToCheck.Set(float.NaN, float.NaN);
                    prevNode = null;
                    findNextPointAfterBuilding = false;
                }
            }
            else if (i > 0 && intersectionBuilding != null && !float.IsNaN(intersection.x))
            {
                // A crossing on the first segment is ignored because there is no earlier point to
                // use. prevNode comes from the sampled point two path points back.
                buildingToCheck = intersectionBuilding;
                intersectionToCheck = intersection;
                Vector3 prevPoint = path.vectorPath[i - d];
                prevNode = AstarPath.active.GetNearest(prevPoint, cachedNNConstraint).node;


                // If no non-ignorable on-wall position connects to prevNode, the loop stops here
                // with this building recorded. If one does connect, the scan goes on to test the
                // far side.
                bool havePathToOuterOnWallPos = false;
                foreach (CharacterWallPosition onWallPos in buildingToCheck.onWallPositionsList)
                {
                    if (onWallPos.ignorable == false)
                    {
                        GraphNode checkNode = onWallPos.GetGraphNode(m_agent.mainGraphType);
                        if (PathUtilities.IsPathPossible(onWallPos.GetGraphNode(m_agent.mainGraphType), prevNode))
                        {
                            havePathToOuterOnWallPos = true;
                            break;
                        }
                    }
                }

                if (!havePathToOuterOnWallPos)
                {
                    break;
                }

                findNextPointAfterBuilding = true;
            }
        }

        // A crossing is also still recorded when the loop ran out while checking the far side of a
        // building.
        if (buildingToCheck != null && !float.IsNaN(intersectionToCheck.x))
        {
            Vector2 intersection = intersectionToCheck;

            Vector3 intersection3 =
                HandyFunctions.XYtoXYZ(intersection, 4f); //плюс 4 чтобы гарантировано найдет наземный узел

            //адаптируем высоту под рельеф для правильного поиска в радиусе
            intersection3.y = TerrainEditor.instance.terrain.SampleHeight(intersection3);

            // Radius is 6 plus m_additionalRadius. Example: after two failures without a reset,
            // the radius is 16.
            List<BaseBuilding> units = Map.instance.GetBuildingsInRadius(intersection3,
                6 + m_additionalRadius, m_agent.pickBuildingsWhenNoPathFilter, null);

            // Cleared first, so an empty result in this second PickBuilding fails instead of
            // searching through walls again.
            m_tryFindPathThroughtWalls = false;
            PickBuilding(units);
        }
        else
        {
            PathFail();
        }
    }

    /// <summary>
    /// Each call adds 5 to the radius, capped at 120. Example: the thirteenth failure without a
    /// reset raises it from 60 to 65, the first value above 60. At that point siege towers, ladders
    /// and rams gain SIEGE_INACTIVE.
    /// </summary>
    void PathFail()
    {
        m_agent.DisableBuildingsFindForSomeTime();
        m_pathFail = true;
        m_additionalRadius += 5;
        m_additionalRadius = Mathf.Min(m_additionalRadius, 120);

        if (m_additionalRadius > 60)
        {
            if (m_agent.agentType == AgentType.SIEGE_TOWER ||
                m_agent.agentType == AgentType.LADDER ||
                m_agent.agentType == AgentType.RAM)
            {
                m_agent.AddCondition(Conditions.SIEGE_INACTIVE);
            }
        }
    }


    /// <summary>
    /// Projects A-B and each live wall segment in the cell to 2D and returns the building of the
    /// first segment it crosses. Otherwise it returns null and leaves intersection as NaN.
    /// </summary>
    BaseBuilding FindIntersectionWithBuilding(MapCell cell, Vector3 A, Vector3 B, out Vector2 intersection)
    {
        intersection = new Vector2(float.NaN, float.NaN);

        List<LineSegmentInCell> segments = LineSegmentInCell.GetLineSegments(cell);
        if (segments != null)
        {
            foreach (var segment in segments)
            {
                if (segment.alive)
                {
                    intersection = HandyFunctions.LinesIntersectionOnlyInLine(
                        HandyFunctions.XYZtoXY(segment.start),
                        HandyFunctions.XYZtoXY(segment.end),
                        HandyFunctions.XYZtoXY(A),
                        HandyFunctions.XYZtoXY(B));

                    if (!float.IsNaN(intersection.x))
                    {
                        return segment.building;
                    }
                }
            }
        }

        return null;
    }


    public override TaskStatus Update(BaseAgent baseAgent)
    {
        if (m_pathFail)
        {
            return TaskStatus.FAILED;
        }

        if (m_pathFound)
        {
            return TaskStatus.COMPLETED;
        }

        return TaskStatus.NOT_COMPLETED;
    }

    public override void Exit(BaseAgent baseAgent)
    {
    }

    /// <summary>
    /// Subclasses override this to pick from another list. The base version uses the agent's
    /// enemyBuildingsInAgroRadius.
    /// </summary>
    protected virtual List<BaseBuilding> buildingToPickFrom => m_agent.enemyBuildingsInAgroRadius;
}
