/*
 * Siege ladder that moves as an agent until it reaches a wall. The near-wall animation event then
 * makes its walkable objects solid and asks a child GraphUpdater to update a box around the
 * ladder. When that update reports back, OnGraphUpdated activates the node links and character
 * positions and links them both ways to the enemy wall segment. It then marks the ladder inactive
 * and releases its agents. Die reverses this: it hides links and positions, resets the
 * near-building positions it holds, and rebuilds the graph without its walkable objects if it had
 * reached the wall. SiegeLadderBaseAnimatorEvents forwards the animation event from the animated
 * child to this class.
 */
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

public class SiegeLadderBase : SiegeBase
{
    // all this vars are in inspector!!!!
    [SerializeField]
    protected Vector3 m_graphRebuildSize = Vector3.one;
    [SerializeField]
    protected Vector3 m_graphRebuildOffset = Vector3.zero;

    [SerializeField]
    protected GameObject m_graphUpdater_prefab;

    /// <summary>
    /// Switched on only by RebuildGraph(true, ...); they are switched off on enable, in Die and by
    /// RebuildGraph(false, ...).
    /// </summary>
    [SerializeField]
    protected GameObject m_graphWalkable;
    [SerializeField]
    protected GameObject m_agentWalkable;

    [Space(10)]
    [SerializeField]
    protected List<NodeLinkSiegeLadder> m_links = new List<NodeLinkSiegeLadder>();
    [Space(10)]
    [SerializeField]
    List<CharacterWallPosition> m_positions = new List<CharacterWallPosition>();
    [SerializeField]
    List<CharacterWallPosition> m_positionsConnectedWithWall = new List<CharacterWallPosition>();
    /// <summary>
    /// Positions held by this ladder; FreeBlockedPositionNearWall skips null entries, releases the
    /// rest and clears the list.
    /// </summary>
    List<NearBuildingPosition> m_blockedPositions = new List<NearBuildingPosition>();

    [Space(10)]
    [SerializeField]
    PenaltyChanger m_penaltyChanger;

    /// <summary>
    /// Managers that name this ladder as the main agent of their positions; Die resets them and
    /// empties the list.
    /// </summary>
    List<NearBuildingPositionsManager> m_additionalOccupiedNearBuildingPositions = new List<NearBuildingPositionsManager>();

    BaseWallSegment m_closestSegmentToMainTarget;

    protected GraphUpdater m_graphUpdater;

    bool m_queueFull = false;
    bool m_positionNearWallBlocked = false;

    /// <summary>
    /// Set by the near-wall animation event; OnGraphUpdated does its work only once this is true.
    /// </summary>
    bool m_animEnd = false;

    public override void OnEnable(){
        base.OnEnable();

        if(m_graphWalkable){
            m_graphWalkable.SetActive(false);
        }
        if(m_agentWalkable){
            m_agentWalkable.SetActive(false);
        }

        m_graphUpdater = Instantiate(m_graphUpdater_prefab, transform).GetComponent<GraphUpdater>();
        m_graphUpdater.OnGraphUpdated += OnGraphUpdated;

        // Ladder shouldn't stand on other buildings!
        m_excludeBuildingsInRadius = null;

        // Both building filters below hold only STONE_WALL and WOOD_WALL, each mapped to true.
        m_filterBuildingsInRadius = new Dictionary<BuildingType, bool>();
        m_filterBuildingsInRadius.Add(BuildingType.STONE_WALL, true);
        m_filterBuildingsInRadius.Add(BuildingType.WOOD_WALL, true);

        // Clearing removeConnectionsOnDisable lets the positions stay hidden here without losing
        // connections; OnGraphUpdated activates them.
        foreach (CharacterWallPosition position in m_positions){
            position.removeConnectionsOnDisable = false;
            position.gameObject.SetActive(false);
        }

        // just dirt units shouldn't break ladder/tower
        m_pickBuildingsWhenNoPathFilter = new Dictionary<BuildingType, bool>();
        m_pickBuildingsWhenNoPathFilter.Add(BuildingType.WOOD_WALL, true);
        m_pickBuildingsWhenNoPathFilter.Add(BuildingType.STONE_WALL, true);
    }

    public override void OnDisable(){
        base.OnDisable();

        m_graphUpdater.OnGraphUpdated -= OnGraphUpdated;
    }

    public override void Init(){
        base.Init();

        // Ladders do not refresh their closest-enemy list.
        RemoveCondition(Conditions.CAN_UPDATE_CLOSEST_ENEMIES);

        // The behavior is created after base.Init and bound to this ladder.
        m_aiBehavior = new LadderSiegeBehavior();
        m_aiBehavior.Init(this);
    }

    protected override void Think(){
        // An enemy in the main target cell turns the ladder inactive, so the movement cycle below
        // is skipped from this tick on.
        if(HaveCondition(Conditions.ENEMY_IN_MAIN_TARGET_CELL)){
            AddCondition(Conditions.SIEGE_INACTIVE);
        }

        // working cycle only for active ladder
        if(!HaveCondition(Conditions.SIEGE_INACTIVE)){
            SiegeBaseThink();

            UpdateSurfaceType();
            UpdateCellUnderAgent();
            UpdateMainTarget();

            FindBuildingsInRadius();

            ChopTreesInRadius();
        }

        // check queue full on old ladders
        if(HaveCondition(Conditions.SIEGE_STAND_NEAR_WALL)){
            // The check is queued as an A* work item so it runs at a point where the graph may be
            // touched; a ladder that died before then skips it.
            AstarPath.active.AddWorkItem(context => {
                if(dead){
                    return;
                }

                foreach (NodeLinkSiegeLadder link in m_links){
                    link.CheckQueueSize();
                }
            });
        }
        
        // BaseThink runs every tick, active or inactive.
        BaseThink();
    }

    protected override void OnDrawGizmosSelected(){
        base.OnDrawGizmosSelected();

        Gizmos.color = Color.white;
        // adding y for ladder standing and pointed to wall
        Gizmos.DrawWireCube(transform.TransformPoint(m_graphRebuildOffset) + new Vector3(0, m_graphRebuildSize.y / 2f - 1f, 0), new Vector3(m_graphRebuildSize.x, m_graphRebuildSize.y, m_graphRebuildSize.z));
    }

    /// <summary>
    /// The walkable objects are toggled before the update is requested, so the update runs against
    /// the new state.
    /// </summary>
    protected void RebuildGraph(bool enablePhysics, bool destroyOnUpdate){
        m_graphWalkable.SetActive(enablePhysics);
        m_agentWalkable.SetActive(enablePhysics);
        
        m_graphUpdater.destroyOnUpdate = destroyOnUpdate;
        m_graphUpdater.UpdateGraph(transform.TransformPoint(m_graphRebuildOffset), m_graphRebuildSize);
    }

    protected override void Die(){
        base.Die();

        // Detached from the ladder so the updater outlives the collapse; the RebuildGraph(false,
        // true) below passes destroyOnUpdate as true.
        m_graphUpdater.transform.parent = null;

        m_unityAnimator.enabled = false;

        m_graphWalkable.SetActive(false);
        m_agentWalkable.SetActive(false);

        foreach (NodeLinkSiegeLadder link in m_links){
            link.gameObject.SetActive(false);
        }

        foreach (CharacterWallPosition position in m_positions){
            position.ClearConnections();
            position.gameObject.SetActive(false);
        }

        foreach (var item in m_additionalOccupiedNearBuildingPositions){
            item.ResetMainAgentOfAllPositions(this);
        }
        m_additionalOccupiedNearBuildingPositions.Clear();
        
        // Only a ladder that reached the wall made the graph walkable, so only then is it rebuilt
        // with the walkable objects off.
        if(HaveCondition(Conditions.SIEGE_STAND_NEAR_WALL)){
            // SiegeLadder after collapse deleted before graph is updated.
            // So we need to set all nodes under the ladder without walkable flags
            RebuildGraph(false, true);
        }
        
        FreeBlockedPositionNearWall();
    }

    /// <summary>
    /// Triggers the near-wall animation; SiegeLadderBaseAnimatorEvents forwards its
    /// NearWallAnimationEnded event back to this class.
    /// </summary>
    public void PlayNearWallAnim(){
        m_unityAnimator.SetTrigger("nearWall");

        BlockNearBuildingPosition(position);
    }

    public bool positionNearWallBlocked{
        get{
            return m_positionNearWallBlocked;
        }
    }
    /// <summary>
    /// m_animEnd is set before the rebuild is requested, so OnGraphUpdated sees it when the update
    /// reports back; RVO is turned off for the standing ladder.
    /// </summary>
    public void NearWallAnimationEnded(){
        m_animEnd = true;

        RebuildGraph(true, false);
        DisableRVO();
    }

    public void BlockNearBuildingPosition(Vector3 ladderPos){
    }

    /// <summary>
    /// Also runs when the list is empty: the blocked flag is reset and the nodes under the building
    /// are reset on the updater every time.
    /// </summary>
    public void FreeBlockedPositionNearWall(){
        foreach (NearBuildingPosition position in m_blockedPositions){
            if(position != null){
                position.RemoveAgent(this, true);
            }
        }
        m_blockedPositions.Clear();
        m_positionNearWallBlocked = false;

        m_graphUpdater.ResetNodesUnderBuilding();
    }

    /// <summary>
    /// Handles a single callback: the handler unsubscribes at the end whether or not the animation
    /// had ended.
    /// </summary>
    private void OnGraphUpdated(){
        if(m_animEnd){
            foreach (NodeLinkSiegeLadder link in m_links){
                link.gameObject.SetActive(true);
            }

            foreach (CharacterWallPosition position in m_positions){
                position.gameObject.SetActive(true);
                
                // set this position to graph walkable - old ladders have invalid position
                position.UpdateNode();
            }

            ////////////////////////
            // create connection to enemy
            /////////////////////////
            foreach (CharacterWallPosition wallPosition in m_positionsConnectedWithWall) {
                // The enemy is cast to BaseWallSegment, so the ladder's enemy must be a wall
                // segment here; each pair is then connected in both directions.
                CharacterWallPosition enemyWallPosition = ((BaseWallSegment)enemy).GetClosestCharacterWallPositoin(wallPosition.position);
                wallPosition.AddConnection(enemyWallPosition);
                enemyWallPosition.AddConnection(wallPosition);
            }

            // Zones are recomputed once, after all connections exist.
            OnWallPositionsManager.instance.UpdateZones();

            AddCondition(Conditions.SIEGE_GRAPH_UPDATED);
            AddCondition(Conditions.SIEGE_INACTIVE);

            // stop seeking mind - is not negative and doesnt have death so slack until death is not always correct
            // moved to animation events. need only for ladders
            SetConditionFast(Conditions.SIEGE_NEED_AGENT_IN_PLACE, false);

            ReleaseAgents();
        }


        m_graphUpdater.OnGraphUpdated -= OnGraphUpdated;
    }

    /// <summary>
    /// No duplicate check is made; a manager added twice is reset twice in Die.
    /// </summary>
    public void AddAdditionalOccupiedNearBuildingPositions(NearBuildingPositionsManager nbpManager){
        m_additionalOccupiedNearBuildingPositions.Add(nbpManager);
    }
}

/// <summary>
/// Sits on the animated child, finds the SiegeLadderBase among its parents when enabled, and
/// forwards the animation event to it.
/// </summary>
public class SiegeLadderBaseAnimatorEvents : MonoBehaviour{
    SiegeLadderBase m_siegeLadderBase;

    private void OnEnable(){
        m_siegeLadderBase = GetComponentInParent<SiegeLadderBase>();
    }

    public void NearWallAnimationEnded(){
        m_siegeLadderBase.NearWallAnimationEnded();
    }
}
