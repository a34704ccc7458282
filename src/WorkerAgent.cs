/*
 * Runs a settler agent whose job is held as a set of conditions on the base agent. Each Think pass
 * finds a home if needed, swaps in a new AI behaviour object when WORKER_NEED_CHANGE_WORK is set,
 * refreshes reachability and job-specific conditions, and then runs the base Think. Job requests
 * enter through TryChangeWork, which filters the building and passes it to ChangeWork; ChangeWork
 * clears every job condition, adds the one NewGetWorkConditionByBuilding picks, and binds either a
 * builder target or a work place. Work place, builder target, home, mining place and training
 * place are registered on both sides, so each Set has a Reset, and Die and OnDestroy call those
 * Resets. Saving and loading go through ApplySaveData and Load, which store buildings by id and
 * use -1 for none.
 */
using Drawing;
using Pathfinding;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WorkerAgent : Agent
{
    /// <summary>
    /// Raised with the worker itself as the argument from SetHome and ResetHome, so listeners can
    /// read the home property to see the new value.
    /// </summary>
    public delegate void OnHomeChanged(WorkerAgent worker);
    public event OnHomeChanged onHomeChanged;

    /// <summary>
    /// Played on the agent's audio source by PlayHammerHitSFX.
    /// </summary>
    [Space(10)]
    [SerializeField] private SimpleAudioEvent m_hammerHitSFX;

    //========================================//
    //   Linked Objects
    //========================================//
    #region
    [Space(10)]
    [SerializeField] protected IconRendererObject m_archer_beginner;
    /// <summary>
    /// Together with the field above, these icons are picked by the iconRenderer getter from the
    /// current job condition or, for recruits, from the recruit data type.
    /// </summary>
    [SerializeField] protected IconRendererObject m_bartender;
    [SerializeField] protected IconRendererObject m_farmer;
    [SerializeField] protected IconRendererObject m_fisher;
    [SerializeField] protected IconRendererObject m_healer;
    [SerializeField] protected IconRendererObject m_hunter;
    [SerializeField] protected IconRendererObject m_knight2h_beginner;
    [SerializeField] protected IconRendererObject m_knight_beginner;
    [SerializeField] protected IconRendererObject m_lumberjack;
    [SerializeField] protected IconRendererObject m_mason;
    [SerializeField] protected IconRendererObject m_miller;
    [SerializeField] protected IconRendererObject m_miner;
    [SerializeField] protected IconRendererObject m_pastor;
    [SerializeField] protected IconRendererObject m_spearman_beginner;
    [SerializeField] protected IconRendererObject m_wheet;
    #endregion
    //========================================//

    [Space(10)]
    [SerializeField] private float m_penaltyy = 1f;
    /// <summary>
    /// GetHungryPenalty returns this only while HUNGRY is set and 0 otherwise; GetPenalty returns
    /// the field above with no condition.
    /// </summary>
    [SerializeField] private float m_hungryPenaltyy = 1f;

    /// <summary>
    /// Production building this worker is assigned to. SetWorkPlace also registers the worker with
    /// the building's BuildingWorkingPlace and subscribes to its selection events, and
    /// ResetWorkBuilding undoes both.
    /// </summary>
    private BaseBuilding m_workPlace;
    /// <summary>
    /// Building to construct or repair. SetBuilderTarget registers this agent as the building's
    /// builder in the way, and ResetBuilderTarget releases that registration.
    /// </summary>
    private BaseBuilding m_builderTarget;
    /// <summary>
    /// Residence. FindHome fills it from the first building the map reports with a free place, and
    /// ResetHome releases it on death.
    /// </summary>
    private BaseBuilding m_home;
    /// <summary>
    /// While held, the mining place's m_worker back-reference points at this agent.
    /// </summary>
    private MiningPlace m_miningPlace;
    private RecruitData m_recruitData;
    /// <summary>
    /// Tree being chopped. ChopTree clears it once the tree has fallen, and while it is set a
    /// lumberjack keeps reporting a tree even if the sawmill has none left.
    /// </summary>
    private Tree2 m_currentTree;

    private int m_hunterCountMoveInIdle;

    /// <summary>
    /// Set on every MoveToPoint and by SetLastDayPosition, so it holds the last requested
    /// destination, not the current position.
    /// </summary>
    private Vector3 m_lastDayPosition = Vector3.zero;
    private TrainingPlace m_trainingPlace;
    /// <summary>
    /// When set, MoveToTargetBuilding walks straight to this slot instead of asking a building for
    /// its closest free slot.
    /// </summary>
    private NearBuildingPosition m_targetNearBuildingPos;
    private Vector3 m_posNearBonfire = Vector3.zero;
    private WorkerCart m_cart;
    private WorkerCartType m_cartType;
    /// <summary>
    /// Incremented for each axe swing and for each pickaxe hit at a stone or gold mine. Callers can
    /// read and reset it through workActions.
    /// </summary>
    private int m_workActions;
    /// <summary>
    /// True only while the highlight came from selecting the work place, so deselecting that
    /// building leaves a highlight set any other way in place.
    /// </summary>
    private bool m_selectFromWorkingPlace;
    /// <summary>
    /// Job condition last chosen by ChangeWork or ResetWork. TryChangeWork reads it so that a
    /// builder already beside its site is not moved to the builders guild.
    /// </summary>
    private Condition m_currentWork;

    public enum WorkingAnimationType
    {
        AXE,
        PICKAXE,
        FISHING_POD,
        HAMMER,
        TAKE_WHEAT
    };

    private void OnBecameInvisible()
    {
        Debug.Log("invisible");
    }

    private void OnBecameVisible()
    {
        Debug.Log("visible");
    }

    /// <summary>
    /// The worker flag is set before base.OnEnable runs, so the base setup already sees a worker;
    /// Init sets it again.
    /// </summary>
    public override void OnEnable()
    {
        m_isWorker = true;
        base.OnEnable();
    }

    protected override void Update()
    {
        base.Update();

        if (dead) return;
    }

    /// <summary>
    /// Unregisters from the work place and the builder target so those buildings drop this agent.
    /// It then stops coroutines such as ChangeToWorker, which would otherwise keep adding
    /// conditions.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        ResetWorkBuilding();
        ResetBuilderTarget();
        StopAllCoroutines();
    }
    /// <summary>
    /// Order matters here. ChangeAIBehavior consumes the change flag set by earlier job changes,
    /// reachability is then checked against the current work place or builder target, and job
    /// conditions are refreshed before base.Think runs.
    /// </summary>
    protected override void Think()
    {
        FindHome();
        ChangeAIBehavior();
        CheckReachableWorkPlace();

        ThinkWork();

        // Recomputed on every pass: true only for an agent that has WORKER_IDLE_STAND and is a
        // plain worker or a builder, false in every other case.
        SetCondition(Conditions.WORKER_READY_FOR_WORK, false);
        if (HaveCondition(Conditions.WORKER_IDLE_STAND))
            if ((HaveCondition(Conditions.WORKER) || HaveCondition(Conditions.BUILDER)))
                SetCondition(Conditions.WORKER_READY_FOR_WORK, true);
        base.Think();
    }

    /// <summary>
    /// Refreshes only the conditions the current job uses. One branch runs, chosen by the first job
    /// condition found in this order: hunter, priest, lumberjack, miller, siege builder. Other jobs
    /// change nothing here.
    /// </summary>
    private void ThinkWork()
    {
        if (dead) return;

        if (HaveCondition(Conditions.HUNTER))
        {

            // Hunters look for animals within attackRadius of their own position using the spawner
            // of the work place's cell, and the enemy condition is re-added or removed on each
            // pass.
            if (m_workPlace.cell.animalSpawner && m_workPlace.cell.animalSpawner.HaveAnimalsInRadius(position, attackRadius))
            {
                AddCondition(Conditions.HAVE_ENEMIES_IN_ATTACK_RADIUS);
                return;
            }
            RemoveCondition(Conditions.HAVE_ENEMIES_IN_ATTACK_RADIUS);
            return;
        }
        else if (HaveCondition(Conditions.PRIST))
        {
            if (Game.instance.HaveWarriorNeedResurrecting())
                AddCondition(Conditions.THERE_ARE_SOME_DEAD_WARRIORS);
            else
                RemoveCondition(Conditions.THERE_ARE_SOME_DEAD_WARRIORS);
            
        }
        else if (HaveCondition(Conditions.LUMBERJACK))
        {            
            // The have-a-tree condition holds while the sawmill still has trees to cut or the
            // agent already holds one, and the two tree conditions are always kept opposite to
            // each other.
            if (((Sawmill)m_workPlace).HaveTreesToCut() || (m_currentTree != null))
            {
                RemoveCondition(Conditions.WORKER_LUMMBERJACK_HAVE_NO_TREES);
                AddCondition(Conditions.WORKER_LUMMBERJACK_HAVE_A_TREE);
            }
            else
            {
                AddCondition(Conditions.WORKER_LUMMBERJACK_HAVE_NO_TREES);
                RemoveCondition(Conditions.WORKER_LUMMBERJACK_HAVE_A_TREE);
            }

            // Whether the warehouse takes deliveries depends on the wood limit; once wood is at
            // the limit, the condition is removed.
            if (ResourceManager.instance.IsResourceReachLimit(ResourceType.WOOD))
                RemoveCondition(Conditions.WORKER_CAN_ADD_RES_TO_WAREHOUSE);
            else
                AddCondition(Conditions.WORKER_CAN_ADD_RES_TO_WAREHOUSE);
        }
        else if (HaveCondition(Conditions.MILLER))
        {
            // Cleared first so that the condition is present only when the agent's current cell
            // has a wheat farm on this pass.
            RemoveCondition(Conditions.WORKER_MILLER_HAVE_WHEAT_FARM);
            if (m_cell.HaveBuilding(BuildingType.FARM_WHEAT))
                AddCondition(Conditions.WORKER_MILLER_HAVE_WHEAT_FARM);
        }
        else if (HaveCondition(Conditions.SIEGE_BUILDER))
        {
            // The work place is expected to be a SiegeWorkshop whenever this job is set.
            if ((m_workPlace as SiegeWorkshop).haveSiegeNeedWorker)
                AddCondition(Conditions.SIEGE_BUILDER_HAVE_SIEGE_TO_BUILD);
            else
                RemoveCondition(Conditions.SIEGE_BUILDER_HAVE_SIEGE_TO_BUILD);
        }
    }

    /// <summary>
    /// Removes the reach condition first and re-adds it only when a path exists. Later checks
    /// override earlier ones: for a builder with a target, the target decides over the work place,
    /// and for a lumberjack holding a tree, the tree decides last. With no work place, the builder
    /// target is tested, and with neither, the castle.
    /// </summary>
    private void CheckReachableWorkPlace()
    {
        RemoveCondition(Conditions.WORKER_CAN_REACH_WORK_PLACE);
        if (m_workPlace != null)
        {
            if (HavePathToBuilding(m_workPlace))
            {
                AddCondition(Conditions.WORKER_CAN_REACH_WORK_PLACE);
            }
            if (HaveCondition(Conditions.HAVE_BUILDING_FOR_BUILDING) || HaveConditions(Conditions.HAVE_BUILDING_FOR_REPAIR))
            {
                if (HavePathToBuilding(m_builderTarget))
                    AddCondition(Conditions.WORKER_CAN_REACH_WORK_PLACE);
                else
                    RemoveCondition(Conditions.WORKER_CAN_REACH_WORK_PLACE);
            }
            if (HaveCondition(Conditions.WORKER_LUMMBERJACK_HAVE_A_TREE))
            {
                if (m_currentTree != null)
                {
                    // Trees are tested by graph connectivity between the agent's node and the
                    // tree's node, not by free slots around a building.
                    if (Pathfinding.PathUtilities.IsPathPossible(navAI.unitsGraphNode, m_currentTree.unitsGraphNode))
                        AddCondition(Conditions.WORKER_CAN_REACH_WORK_PLACE);
                    else
                        RemoveCondition(Conditions.WORKER_CAN_REACH_WORK_PLACE);
                }
            }
        }
        else if (m_builderTarget != null)
        {
            if (HavePathToBuilding(m_builderTarget))
                AddCondition(Conditions.WORKER_CAN_REACH_WORK_PLACE);
        }
        else if ((Castle.instance != null))
        {
            if ((HavePathToBuilding(Castle.instance)))
                AddCondition(Conditions.WORKER_CAN_REACH_WORK_PLACE);
        }
    }

    /// <summary>
    /// A building counts as reachable when its near-position manager returns a free agent slot on
    /// the units graph for the agent's current node. A null building or an agent with no graph node
    /// gives false. While a save is loading, every building counts as reachable, so Load can
    /// restore jobs without path checks.
    /// </summary>
    private bool HavePathToBuilding(BaseBuilding building)
    {
        if (Game.IN_SAVE_LOAD_GAME) return true;
        if (building != null && navAI.unitsGraphNode != null)
            if (building.nearBuildingPositionsManager.GetFreeNearBuildingPositions(NearBuildingPositionType.AGENT, GameGraphType.UNITS_GRAPH, navAI.unitsGraphNode, true) != null)
                return true;
        return false;
    }
    /// <summary>
    /// Clears the seeker's penalty for tag 4 and turns off wall paths. The agent then starts as an
    /// idle plain worker with WORKER_NEED_CHANGE_WORK set, so the first Think installs the worker
    /// behaviour.
    /// </summary>
    public override void Init()
    {
        base.Init();
        m_seeker.tagPenalties[4] = 0;
        m_isWorker = true;
        m_useOnWallPath = false;
        FindHome();
        AddCondition(Conditions.WORKER_NEED_CHANGE_WORK);
        AddCondition(Conditions.WORKER);
        AddCondition(Conditions.WORKER_IDLE);
        AddCondition(Conditions.WORKER_READY_FOR_WORK);
    }

    /// <summary>
    /// Expects the building to have a BuildingWorkingPlace component and any previous work place to
    /// have been released by ResetWorkBuilding, as ChangeWork does first. Otherwise the old
    /// building keeps this worker and its event handlers.
    /// </summary>
    public void SetWorkPlace(BaseBuilding newBuilding)
    {
        m_workPlace = newBuilding;
        m_workPlace.GetComponent<BuildingWorkingPlace>().AddWorker(this);
        m_workPlace.onSelect += WorkPlaceOnSelect;
        m_workPlace.onDeselect += WorkPlaceOnDeselect;
    }

    /// <summary>
    /// Highlights this worker while its work place is selected and records that the highlight came
    /// from that building.
    /// </summary>
    private void WorkPlaceOnSelect(AliveObject aliveObject)
    {
        ((ISelectable)this).Highlight(true);
        selectFromWorkingPlace = true;
    }

    /// <summary>
    /// Removes only a highlight that WorkPlaceOnSelect added. ResetWorkBuilding also calls this, so
    /// a worker leaving a selected building loses its highlight.
    /// </summary>
    private void WorkPlaceOnDeselect(AliveObject aliveObject)
    {
        if (selectFromWorkingPlace)
        {
            ((ISelectable)this).Highlight(false);
            selectFromWorkingPlace = false;
        }
    }


    /// <summary>
    /// Returns false whenever the request is refused. It returns true after a job change or a move
    /// order, and in that case runs Think at once so the new conditions are applied immediately. A
    /// null building means a move order to the mouse position.
    /// </summary>
    public bool TryChangeWork(BaseBuilding newBuilding, bool fromUserInput = false)
    {
        if (newBuilding != null)
        {
            // Clicking the current work place again does not change the job. If the worker was
            // walking away on a player order, that state is replaced by an interrupt.
            if (newBuilding == workPlace)
            {
                if (HaveCondition(Conditions.WORKER_MOVE_WHILE_WORKING))
                {
                    RemoveCondition(Conditions.WORKER_MOVE_WHILE_WORKING);
                    AddCondition(Conditions.WORKER_INTERRUPT);
                }
                return false;
            }
            if (newBuilding == builderTarget)
                return false;
            if (newBuilding.dead || newBuilding.needHide)
                return false;
            if (newBuilding.isBuild == false && newBuilding.inBuildingProcess)
                return false;
            // Castles skip the path test. Any other unreachable building is refused and raises a
            // notification naming this worker.
            if (newBuilding.type != BuildingType.CASTLE && HavePathToBuilding(newBuilding) == false)
            {
                if (NotificationsGUI.instance != null)
                    NotificationsGUI.instance.AddTargetsToNotification(NotificationType.WORKER_CANT_REACH_WORK_PLACE, new List<GameObject>() { gameObject });
                return false;
            }

            // Free slots count only for finished buildings that have a WorkingPlace. For example,
            // a built sawmill with an empty slot gives true, while an unfinished building always
            // gives false.
            bool isFreeWorkSpacesExistInWorkshop = false;
            if (newBuilding.isBuild && newBuilding.GetComponent<WorkingPlace>() != null)
                isFreeWorkSpacesExistInWorkshop = newBuilding.GetComponent<WorkingPlace>().haveFreePlace;

            // If another builder is heading to this building but is not yet beside it, and there
            // is no free workshop slot, that builder is released and made ready for work, so this
            // worker takes over.
            if (newBuilding.haveBuilderInWay)
                if (!newBuilding.builderInWay.HaveCondition(Conditions.WORKER_NEAR_BUILDING) && !isFreeWorkSpacesExistInWorkshop)
                {
                    newBuilding.builderInWay.AddCondition(Conditions.WORKER_READY_FOR_WORK);
                    newBuilding.builderInWay.ResetBuilderTarget();
                }

            // A finished castle turns any non-plain worker back into a plain worker. A worker who
            // already has that job gets false.
            if (newBuilding.type == BuildingType.CASTLE && newBuilding.isBuild)
            {
                if (!HaveCondition(Conditions.WORKER))
                    ResetWork();
                else
                    return false;
            }
            else
            {
                // A finished, undamaged building without free slots has nothing to offer. A
                // damaged building without free slots is accepted only by guild builders.
                if (newBuilding.isBuild && !newBuilding.needRepair && !isFreeWorkSpacesExistInWorkshop)
                    return false;
                if (!HaveCondition(Conditions.BUILDER_24_7) && newBuilding.needRepair && !isFreeWorkSpacesExistInWorkshop)
                    return false;
                // A plain builder already standing beside its site is not moved to the builders
                // guild.
                if ((BuildingType)newBuilding.type == BuildingType.BUILDERS_GUILD&& (currentWork as Condition) == Conditions.BUILDER)
                {
                    if (HaveCondition(Conditions.WORKER_NEAR_BUILDING))
                        return false;
                }
                // A guild builder keeps its guild job and takes the building only as a
                // construction or repair target, and only if no other builder is heading there and
                // construction is not already running. Either way it returns false, because the
                // job did not change.
                if (HaveCondition(Conditions.BUILDER_24_7) && (!newBuilding.isBuild || newBuilding.needRepair))
                {
                    if (!newBuilding.haveBuilderInWay && !newBuilding.inBuildingProcess)
                        SetBuilderTarget(newBuilding);
                    return false;
                }
                ChangeWorkAuto(newBuilding);
            }
            
        }
        else
        {
            // Move orders: a plain worker just walks, a worker with changed clothes walks but
            // keeps its job, and anyone else is first reset to a plain worker.
            if (HaveCondition(Conditions.WORKER))
                MoveToUserInputPosition();
            else if (HaveCondition(Conditions.WORKER_CLOTHES_CHANGED))
                MoveToUserInputPosWhileWorking();
            else
            {
                ResetWork();
                MoveToUserInputPosition();
            }
        }

        Think();

        return true;
    }

    /// <summary>
    /// Picks the job from the building's state and type and applies it. A null building is ignored.
    /// </summary>
    private void ChangeWorkAuto(BaseBuilding building)
    {
        if (building == null) return;

        Condition workType = NewGetWorkConditionByBuilding(building);
        ChangeWork(building, workType);
    }

    /// <summary>
    /// WORKER_NEED_CHANGE_WORK is flagged only if the job condition was missing before the reset,
    /// so reassigning the same job type keeps the current behaviour object. For example, a
    /// lumberjack moved to another sawmill keeps LUMBERJACK and gets no flag, while a plain worker
    /// sent to a sawmill gets the flag and a LumberjackAgentBehavior on the next Think.
    /// </summary>
    public void ChangeWork(BaseBuilding building, Condition workType)
    {
        if (building == null) return;

        var have = HaveCondition(workType);

        RemoveCondition(Conditions.WORKER_IDLE);
        RemoveCondition(Conditions.WORKER_READY_FOR_WORK);

        ResetAllBuildingConditions();
        AddCondition(workType);

        m_currentWork = workType;

        if (!have)
            AddCondition(Conditions.WORKER_NEED_CHANGE_WORK);

        // For a builder job, the building becomes the builder target. The BUILDER_24_7 check runs
        // after ResetAllBuildingConditions has removed that condition, so the work place is
        // released here as well. Every other job releases the old work place before binding the
        // new one, so registrations and handlers do not pile up.
        if (workType == Conditions.BUILDER)
        {
            SetBuilderTarget(building);
            if (!HaveCondition(Conditions.BUILDER_24_7))
                ResetWorkBuilding();
        }
        else
        {            
            ResetWorkBuilding();
            SetWorkPlace(building);
        }
    }

    /// <summary>
    /// Releases any previous target first and expects a non-null building. Damage comes first: a
    /// target below full health gets the repair condition, an unfinished one gets the building
    /// condition, and a finished, healthy one gets neither. An interrupt is raised and the
    /// near-site conditions are cleared because the agent has left its old site.
    /// </summary>
    public void SetBuilderTarget(BaseBuilding building)
    {
        ResetBuilderTarget();
        m_builderTarget = building;

        if (!m_builderTarget.fullHealth)
            AddCondition(Conditions.HAVE_BUILDING_FOR_REPAIR);
        else if (!m_builderTarget.isBuild)
            AddCondition(Conditions.HAVE_BUILDING_FOR_BUILDING);
        AddCondition(Conditions.WORKER_INTERRUPT);
        RemoveCondition(Conditions.WORKER_NEAR_BUILDING);
        RemoveCondition(Conditions.GUILD_BUILDER_NEAR_WORKING_PLACE);
        m_builderTarget.AddBuilderInWay(this);
    }

    /// <summary>
    /// Always clears the target conditions. Building-side registrations are released only when a
    /// target exists.
    /// </summary>
    public void ResetBuilderTarget()
    {
        ResetWorkerBuilderTarget();
        RemoveCondition(Conditions.WORKER_NEAR_BUILDING);
        if (m_builderTarget != null)
        {
            m_builderTarget.ResetBuilderInWay();
            m_builderTarget.RemoveBuilder();
        }
        m_builderTarget = null;
    }

    /// <summary>
    /// Records each requested destination as the last day position.
    /// </summary>
    public override void MoveToPoint(Vector3 point)
    {
        base.MoveToPoint(point);
        m_lastDayPosition = point;
    }

    /// <summary>
    /// Prefers an explicit slot, then the closest free slot at the builder target, then the closest
    /// at the work place. It expects at least one of these to be set.
    /// </summary>
    public void MoveToTargetBuilding()
    {
        if (m_targetNearBuildingPos != null)
            MoveToPoint(m_targetNearBuildingPos.position);
        else if (m_builderTarget != null)
            MoveToPoint(m_builderTarget.nearBuildingPositionsManager.GetClosestFreeNearBuildingPosition(NearBuildingPositionType.AGENT, position).position);
        else
            MoveToPoint(workPlace.nearBuildingPositionsManager.GetClosestFreeNearBuildingPosition(NearBuildingPositionType.AGENT, position).position);
    }

    /// <summary>
    /// Sets the target to the map's current mouse position. It leaves idle and raises the
    /// move-from-user-input and interrupt conditions.
    /// </summary>
    public void MoveToUserInputPosition()
    {
        SetTargetPos(Map.instance.mousePosition,true);
        RemoveCondition(Conditions.WORKER_IDLE);
        AddCondition(Conditions.WORKER_MOVE_FROM_USER_INPUT);
        AddCondition(Conditions.WORKER_INTERRUPT);
    }

    /// <summary>
    /// Keeps the job but marks the worker as not in place at its work place and not near the
    /// building, while it walks to the ordered point.
    /// </summary>
    public void MoveToUserInputPosWhileWorking()
    {
        MoveToUserInputPosition();
        AddCondition(Conditions.WORKER_MOVE_WHILE_WORKING);
        RemoveCondition(Conditions.WORKER_NEAR_BUILDING);
        if (workPlace != null)
            workPlace.SetWorkerInPlace(this, false);
    }

    /// <summary>
    /// Clears every job condition and releases the work place, then makes this an idle plain worker
    /// that needs a behaviour change. The builder target is not touched here.
    /// </summary>
    public void ResetWork()
    {
        ResetAllBuildingConditions();
        ResetWorkBuilding();
        AddCondition(Conditions.WORKER_NEED_CHANGE_WORK);
        AddCondition(Conditions.WORKER_IDLE);
        AddCondition(Conditions.WORKER_INTERRUPT);
        AddCondition(Conditions.WORKER);
        m_currentWork = Conditions.WORKER;
    }

    /// <summary>
    /// Undoes SetWorkPlace: clears the highlight, unsubscribes the event handlers and removes the
    /// registration. It does nothing when there is no work place.
    /// </summary>
    public void ResetWorkBuilding()
    {
        if (m_workPlace != null)
        {
            WorkPlaceOnDeselect(this);
            AddCondition(Conditions.WORKER_INTERRUPT);
            RemoveCondition(Conditions.WORKER_NEAR_BUILDING);
            m_workPlace.onSelect -= WorkPlaceOnSelect;
            m_workPlace.onDeselect -= WorkPlaceOnDeselect;
            m_workPlace.GetComponent<BuildingWorkingPlace>().RemoveWorker(this);
            m_workPlace = null;
        }
    }


    /// <summary>
    /// Passes the path to the navigation component before checking for an error, so failed paths
    /// also reach it. PATH_FOUND is added only on success.
    /// </summary>
    protected override void OnPathComplete(Path newPath)
    {
        m_navAI._OnPathComplete(newPath);
        if (newPath.error) return;
        AddCondition(Conditions.PATH_FOUND);
    }

    /// <summary>
    /// Removes every job condition, including plain WORKER and the guild builder, so callers must
    /// add the new job afterwards.
    /// </summary>
    public void ResetAllBuildingConditions()
    {
        RemoveCondition(Conditions.WHEAT_FARMER);
        RemoveCondition(Conditions.MINER);
        RemoveCondition(Conditions.MINER);
        RemoveCondition(Conditions.FISHER);
        RemoveCondition(Conditions.LUMBERJACK);
        RemoveCondition(Conditions.MILLER);
        RemoveCondition(Conditions.HUNTER);
        RemoveCondition(Conditions.PRIST);
        RemoveCondition(Conditions.BARTENDER);
        RemoveCondition(Conditions.HEALER);
        RemoveCondition(Conditions.ANIMAL_FARMER);
        RemoveCondition(Conditions.WORKER);
        RemoveCondition(Conditions.MELEE_RECRUIT);
        RemoveCondition(Conditions.ARCHER_RECRUIT);
        RemoveCondition(Conditions.BUILDER);
        RemoveCondition(Conditions.CITY_TRADER);
        RemoveCondition(Conditions.BUILDER_24_7);
    }

    /// <summary>
    /// An unfinished building always gives BUILDER, whatever its type. Finished buildings map by
    /// type: both mine types give MINER, the guild gives BUILDER_24_7, and any type not listed,
    /// such as the castle, gives plain WORKER.
    /// </summary>
    public Condition NewGetWorkConditionByBuilding(BaseBuilding building)
    {
        if (building.isBuild)
        {
            switch ((BuildingType)building.type)
            {
                case BuildingType.FARM_WHEAT:
                    return Conditions.WHEAT_FARMER; 

                case BuildingType.MINING_GOLD:
                    return Conditions.MINER; 

                case BuildingType.MINING_STONE:
                    return Conditions.MINER; 

                case BuildingType.FISH_HOUSE:
                    return Conditions.FISHER; 

                case BuildingType.SAWMILL:
                    return Conditions.LUMBERJACK; 

                case BuildingType.WINDMILL:
                    return Conditions.MILLER; 

                case BuildingType.CHURCH:
                    return Conditions.PRIST; 

                case BuildingType.TAVERN:
                    return Conditions.BARTENDER;

                case BuildingType.HEAL_HOUSE:
                    return Conditions.HEALER;

                case BuildingType.FARM:
                    return Conditions.ANIMAL_FARMER; 

                case BuildingType.HUNTER_HUT:
                    return Conditions.HUNTER; 

                case BuildingType.BARRACK_MELLEE:
                    return Conditions.MELEE_RECRUIT; 

                case BuildingType.BARRACK_RANGED:
                    return Conditions.ARCHER_RECRUIT; 

                case BuildingType.BUILDERS_GUILD:
                    return Conditions.BUILDER_24_7; 

                case BuildingType.MARKET:
                    return Conditions.CITY_TRADER; 

                case BuildingType.SIEGE_WORKSHOP:
                    return Conditions.SIEGE_BUILDER; 

                default:
                    return Conditions.WORKER; 
            }
        }
        else
            return Conditions.BUILDER;
    }
    /// <summary>
    /// Plays the walk animation scaled by the run speed multiplier.
    /// </summary>
    public void PlayWalkAnim()
    {
        m_animator.PlayWalkAnim(m_runAnimSpeedMul);
    }

    #region==== change worker model ====
    /// <summary>
    /// Each Become method only swaps the visual prototype through ChangeModel. Job conditions are
    /// left untouched.
    /// </summary>
    public void BecomeHunter()
    {
        ChangeModel(PrototypeType.man_hunter);
    }

    public void BecomeHunterWithMeat()
    {
        ChangeModel(PrototypeType.man_hunter_with_meat);
    }

    public void BecomeWorker()
    {
        ChangeModel(PrototypeType.man_worker);
    }

    public void BecomeBartender()
    {
        ChangeModel(PrototypeType.man_bartender);
    }

    public void BecomeMiller()
    {
        ChangeModel(PrototypeType.man_miller);
    }

    public void BecomeFarmer()
    {
        ChangeModel(PrototypeType.man_farmer);
    }

    public void BecomeWheetGatherer()
    {
        ChangeModel(PrototypeType.man_wheet);
    }

    public void BecomeBuilder()
    {
        ChangeModel(PrototypeType.man_mason);
    }

    public void BecomeGoldMiner()
    {
        ChangeModel(PrototypeType.man_miner);
    }

    public void BecomeLumberjack()
    {
        ChangeModel(PrototypeType.man_lumberjack);
    }

    /// <summary>
    /// Counterpart of BecomeEmptyHand: lumberjacks get the lumberjack model back, and any other job
    /// gets the miner model.
    /// </summary>
    public void RestoreEmptyHand()
    {
        if (HaveCondition(Conditions.LUMBERJACK))
            ChangeModel(PrototypeType.man_lumberjack);
        else
            ChangeModel(PrototypeType.man_miner);
    }

    /// <summary>
    /// Used when starting a delivery: lumberjacks switch to the lumberjack empty-hand model, and
    /// every other job to the miner empty-hand model.
    /// </summary>
    public void BecomeEmptyHand()
    {
        if (HaveCondition(Conditions.LUMBERJACK))
            ChangeModel(PrototypeType.man_lumberjack_emptyhand);
        else
            ChangeModel(PrototypeType.man_miner_emptyhand);
    }

    public void BecomeFisher()
    {
        ChangeModel(PrototypeType.man_fisher);
    }

    public void BecomePastor()
    {
        ChangeModel(PrototypeType.man_pastor);
    }

    public void BecomeHealer()
    {
        ChangeModel(PrototypeType.man_healer);
    }

    public void BecomeKnightBeginner()
    {
        ChangeModel(PrototypeType.knight_beginner);
    }

    public void BecomeKnight2HBeginner()
    {
        ChangeModel(PrototypeType.knight2h_beginner);
    }

    public void BecomeSpearmanBeginner()
    {
        ChangeModel(PrototypeType.spearman_beginner);
    }

    public void BecomeArcherBeginner()
    {
        ChangeModel(PrototypeType.archer_beginner);
    }

    public void BecomeCityTrader()
    {
        ChangeModel(PrototypeType.man_merchant);
    }
    #endregion

    /// <summary>
    /// Order matters: the prototype type must change before the old model is destroyed and the new
    /// one built from it. The animator is then reset for the new model.
    /// </summary>
    private void ChangeModel(PrototypeType newType)
    {
        ChangePrototypeType(newType);
        DestroyModel();
        CreateModel();
        m_animator.ResetAnimator();
    }

    /// <summary>
    /// Runs only when a job change was flagged, and clears the flag first so the swap happens once.
    /// The first matching job condition in this order wins; a job with no branch keeps its current
    /// behaviour.
    /// </summary>
    private void ChangeAIBehavior()
    {
        if (HaveCondition(Conditions.WORKER_NEED_CHANGE_WORK))
        {
            RemoveCondition(Conditions.WORKER_NEED_CHANGE_WORK);
            if (HaveCondition(Conditions.WORKER))
            {
                ChangeAIBehavior(new WorkerAgentBehavior());
            }
            else if (HaveCondition(Conditions.LUMBERJACK))
            {
                ChangeAIBehavior(new LumberjackAgentBehavior());
            }
            else if (HaveCondition(Conditions.WHEAT_FARMER))
            {
                ChangeAIBehavior(new WheatGathererAgentBehavior());
            }
            else if (HaveCondition(Conditions.ANIMAL_FARMER))
            {
                ChangeAIBehavior(new FarmAgentBehavior());
            }
            else if (HaveCondition(Conditions.MINER))
            {
                ChangeAIBehavior(new MinerAgentBehavior());
            }
            else if (HaveCondition(Conditions.FISHER))
            {
                ChangeAIBehavior(new FisherAgentBehavior());
            }
            else if (HaveCondition(Conditions.PRIST))
            {
                ChangeAIBehavior(new PristAgentBehavior());
            }
            else if (HaveCondition(Conditions.BARTENDER))
            {
                ChangeAIBehavior(new BartenderAgentBehavior());
            }
            else if (HaveCondition(Conditions.MILLER))
            {
                ChangeAIBehavior(new MillerAgentBehavior());
            }
            else if (HaveCondition(Conditions.HUNTER))
            {
                ChangeAIBehavior(new HunterAgentBehavior());
            }
            else if (HaveCondition(Conditions.BUILDER))
            {
                ChangeAIBehavior(new BuilderAgentBehavior());
            }
            else if (HaveCondition(Conditions.MELEE_RECRUIT))
            {
                ChangeAIBehavior(new MeleeRecruitBehavior());
            }
            else if (HaveCondition(Conditions.ARCHER_RECRUIT))
            {
                ChangeAIBehavior(new ArcherRecruitBehavior());
            }
            else if (HaveCondition(Conditions.CITY_TRADER))
            {
                ChangeAIBehavior(new CityTraderAgentBehavior());
            }
            else if (HaveCondition(Conditions.BUILDER_24_7))
            {
                ChangeAIBehavior(new GuildBuilderAgentBehavior());
            }
            else if (HaveCondition(Conditions.SIEGE_BUILDER))
            {
                ChangeAIBehavior(new SiegeBuilderAgentBehavior());
            }
        }
    }

    /// <summary>
    /// After base.Die, releases every shared registration: the worker manager entry, work place,
    /// builder target and home. HUNGRY is removed so GetHungryPenalty returns 0.
    /// </summary>
    protected override void Die()
    {
        base.Die();
        RemoveCondition(Conditions.HUNGRY);
        WorkerManager.instance.RemoveWorker(this);
        ResetWorkBuilding();
        ResetBuilderTarget();
        ResetHome();
    }

    /// <summary>
    /// Called on every Think but returns at once while loading, when dead, or when a home exists.
    /// Otherwise it takes whatever building the map offers; SetHome ignores null, so a homeless
    /// worker tries again on the next pass.
    /// </summary>
    private void FindHome()
    {
        if (Game.IN_SAVE_LOAD_GAME) return;
        if (dead) return;
        if (m_home != null) return;

        SetHome(Map.instance.GetBuildingsWithFreePlace());
    }

    /// <summary>
    /// Registers the worker as a resident of the new home. The event fires only for a living worker
    /// that had no home before; moving from one home to another fires nothing.
    /// </summary>
    public void SetHome(BaseBuilding building)
    {
        if (building != null)
        {
            bool needInvokeEvent = m_home != null;

            m_home = building;
            m_home.AddResident(this);

            if(!needInvokeEvent && !dead)
                onHomeChanged?.Invoke(this);
        }
    }

    /// <summary>
    /// Returns what the home's RemoveResident reports, or false when there is no home. The event is
    /// raised only for a living worker.
    /// </summary>
    public bool ResetHome()
    {
        bool result = false;

        if (m_home)
        {
            result = m_home.RemoveResident(this);
            m_home = null;

            if (!dead)
                onHomeChanged?.Invoke(this);
        }

        return result;
    }

    /// <summary>
    /// After a 0.1 second delay, flags the agent as a plain worker needing a behaviour change. It
    /// does not clear other job conditions.
    /// </summary>
    private IEnumerator ChangeToWorker()
    {
        yield return new UnityEngine.WaitForSeconds(0.1f);
        AddCondition(Conditions.WORKER_NEED_CHANGE_WORK);
        AddCondition(Conditions.WORKER);
    }

    public float GetPenalty()
    {
        return m_penaltyy;
    }

    public float GetHungryPenalty()
    {
        if (!HaveCondition(Conditions.HUNGRY)) return 0;
        return m_hungryPenaltyy;
    }

    /// <summary>
    /// Counts the swing and plays the axe sound even without a tree. A tree that falls on this chop
    /// is released, so the next ThinkWork relies on the sawmill's remaining trees.
    /// </summary>
    public void ChopTree()
    {
        m_workActions++;
        AudioEventsManager.instance.axeHitTree.Play(m_audioSource);
        if (m_currentTree != null)
        {
            m_currentTree.Chop(forward, false);
            if (m_currentTree.fallen)
                SetTree(null);
        }
    }

    public void SetTree(Tree2 tree)
    {
        m_currentTree = tree;
    }

    /// <summary>
    /// Claims the place by writing this worker into it, and ResetMiningPlace clears that claim.
    /// Expects a non-null place.
    /// </summary>
    public void SetMiningPlace(MiningPlace place)
    {
        m_miningPlace = place;
        m_miningPlace.m_worker = this;
    }

    public void ResetMiningPlace()
    {
        if (m_miningPlace != null)
        {
            m_miningPlace.m_worker = null;
            m_miningPlace = null;
        }
    }

    /// <summary>
    /// Marks the slot as occupied; ResetTrainingPlace marks it free again. Expects a non-null
    /// place.
    /// </summary>
    public void SetTrainingPlace(TrainingPlace place)
    {
        m_trainingPlace = place;
        m_trainingPlace.free = false;
    }

    public void ResetTrainingPlace()
    {
        if (m_trainingPlace != null)
        {
            m_trainingPlace.free = true;
            m_trainingPlace = null;
        }
    }

    public void SetLastDayPosition(Vector3 pos)
    {
        m_lastDayPosition = pos;
    }

    public bool IsWorkingBuildingDeadOrNull()
    {
        // True when there is no work place or it has died.
        return workPlace == null || workPlace.dead;
    }

    public bool IsTargetBuidlingDeadOrNull()
    {
        return m_builderTarget == null || m_builderTarget.dead;
    }

    /// <summary>
    /// Clears only the target conditions. Unlike ResetBuilderTarget, it keeps the target reference
    /// and the building-side registration.
    /// </summary>
    public void ResetWorkerBuilderTarget()
    {
        RemoveCondition(Conditions.HAVE_BUILDING_FOR_BUILDING);
        RemoveCondition(Conditions.HAVE_BUILDING_FOR_REPAIR);
    }

    /// <summary>
    /// Returns the recruit record to an unassigned state (id -1, zero progress) before dropping the
    /// reference.
    /// </summary>
    public void ResetRecruitData()
    {
        if (m_recruitData != null)
        {
            m_recruitData.workerId = -1;
            m_recruitData.trainingPercent = 0;
            m_recruitData = null;
        }
    }

    /// <summary>
    /// Adds deltaTime/15 on each call, so when called every frame, training goes from 0 to 1 in
    /// about 15 seconds; at 60 fps each frame adds about 0.0011. Once progress passes 1, it is
    /// clamped to 1 and completion is flagged. Expects recruit data to be set.
    /// </summary>
    public void UpdateRecruitTraining()
    {
        m_recruitData.trainingPercent += Time.deltaTime / 15f;
        if (m_recruitData.trainingPercent > 1f)
        {
            m_recruitData.trainingPercent = 1f;
            AddCondition(Conditions.WORKER_TRAINING_COMPLETED);
        }
    }

    /// <summary>
    /// Attack radius presets for recruits: 1 for melee here, 7 for archers below.
    /// </summary>
    public void MeleeRecruitAttackRadius() {
        m_attackRadius = 1f;
    }

    public void ArcherRecruitAttackRadius() {
        m_attackRadius = 7f;
    }

    /// <summary>
    /// Sets the aggro radius offset for hunters.
    /// </summary>
    public void HunterAgroRadius() {
        m_agroRadiusOffset = 10f;
    }

    public void PlayHammerHitSFX()
    {
        m_hammerHitSFX.Play(m_audioSource);
    }

    /// <summary>
    /// Only stone and gold mines play a sound and count a work action; any other work place, or
    /// none, does nothing.
    /// </summary>
    public void PlayPickaxeHitSFX()
    {
        if (m_workPlace != null)
        {
            switch ((BuildingType)m_workPlace.type)
            {
                case BuildingType.MINING_STONE:
                    AudioEventsManager.instance.pickaxeStone.Play(m_audioSource);
                    m_workActions++;
                    break;

                case BuildingType.MINING_GOLD:
                    AudioEventsManager.instance.pickaxe.Play(m_audioSource);
                    m_workActions++;
                    break;
            }
        }
    }

    /// <summary>
    /// Restores the home first, then the job through TryChangeWork, which skips path checks while
    /// IN_SAVE_LOAD_GAME is set. With a work place id of -1, nothing else is restored and Think is
    /// not run here.
    /// </summary>
    public override void Load(AgentSave save)
    {
        base.Load(save);
        var ws = (WorkerSave)save;

        var home = Map.instance.GetBuildingWithID(ws.homeBuildingID, false);
        SetHome(home);
        if (ws.workPlaceBuildingID != -1)
        {
            var workPlace = Map.instance.GetBuildingWithID(ws.workPlaceBuildingID, true);
            TryChangeWork(workPlace);
            // A saved builder target is reapplied only for a guild builder, and only if the
            // building still exists and is alive.
            if (ws.builderTargetBuildingID != -1)
            {
                var workerTarget = Map.instance.GetBuildingWithID(ws.builderTargetBuildingID, true);
                if (workerTarget != null && !workerTarget.dead && HaveCondition(Conditions.BUILDER_24_7))
                    SetBuilderTarget(workerTarget);
            }
            // Workers whose job is not BUILDER are placed as already beside the building, which
            // matches ApplySaveData saving their position at the work place.
            if(NewGetWorkConditionByBuilding(workPlace) != Conditions.BUILDER)
                AddCondition(Conditions.WORKER_NEAR_BUILDING);

            Think();
        }
    }

    //cart
    public void CreateCart()
    {
        // Creates the cart only once, parented to the agent at zero local offset and rotation.
        // Later calls just reactivate it and initialise it again with the cart type set by
        // SetCartType.
        if (m_cart == null)
        {
            m_cart = WorkerManager.instance.CreateWorkerCart().GetComponent<WorkerCart>();
            m_cart.transform.parent = transform;
            m_cart.transform.localPosition = Vector3.zero;
            m_cart.transform.localEulerAngles = Vector3.zero;
        }

        m_cart.gameObject.SetActive(true);
        m_cart.Init(m_cartType);
    }

    /// <summary>
    /// For a hunter, an arrow hit on a wild animal replaces the ready-to-hunt state with going to
    /// the shot animal, which becomes the enemy. Other targets and other jobs are ignored.
    /// </summary>
    public override void OnArrowDoDamage(AliveObject target)
    {
        if (HaveCondition(Conditions.HUNTER))
        {
            if (target is WildAnimal)
            {
                AddCondition(Conditions.HUNTER_NEED_GO_TO_SHOT_ANIMAL);
                RemoveCondition(Conditions.READY_TO_HUNT);
                SetEnemy(target);
            }
        }
    }

    /// <summary>
    /// Every hit, after base handling, adds this worker to the worker-attacked notification when
    /// the GUI exists.
    /// </summary>
    public override void TakeDamage(DamageData damageData)
    {
        base.TakeDamage(damageData);
        if (NotificationsGUI.instance != null)
            NotificationsGUI.instance.AddTargetsToNotification(NotificationType.WORKER_ATTACKED, new List<GameObject>() { gameObject });
    }

    public void SetCartType(WorkerCartType type)
    {
        m_cartType = type;
    }

    /// <summary>
    /// Only deactivates the cart, so CreateCart can reuse the same object.
    /// </summary>
    public void DestroyCart()
    {
        if (m_cart)
        {
            m_cart.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns a localization key by testing job conditions in a fixed order. Recruits map by
    /// recruit type; KNIGHT_SHIELD, types not listed, or missing recruit data fall through to the
    /// plain worker key.
    /// </summary>
    private string GetLocalizedId()
    {
        if (HaveCondition(Conditions.WORKER))
            return "man_name";
        else if (HaveCondition(Conditions.LUMBERJACK))
            return "man_lumberjack_name";
        else if (HaveCondition(Conditions.WHEAT_FARMER))
            return "man_wheat_farmer_name";
        else if (HaveCondition(Conditions.ANIMAL_FARMER))
            return "man_animal_farmer_name";
        else if (HaveCondition(Conditions.MINER))
            return "man_miner_name";
        else if (HaveCondition(Conditions.FISHER))
            return "man_fisher_name";
        else if (HaveCondition(Conditions.PRIST))
            return "man_prist_name";
        else if (HaveCondition(Conditions.BARTENDER))
            return "man_bartender_name";
        else if (HaveCondition(Conditions.MILLER))
            return "man_miller_name";
        else if (HaveCondition(Conditions.HUNTER))
            return "man_hunter_name";
        else if (HaveCondition(Conditions.BUILDER))
            return "man_builder_name";
        else if (m_recruitData != null && (HaveCondition(Conditions.MELEE_RECRUIT) || HaveCondition(Conditions.ARCHER_RECRUIT)))
            switch (m_recruitData.type)
            {
                case AgentType.KNIGHT_SHIELD:
                    break;
                case AgentType.ARCHER:
                    return "recruit_archer";
                case AgentType.KNIGHT:
                    return "recruit_knight";
                case AgentType.KNIGTS2H:
                    return "recruit_knight_2h";
                case AgentType.SPEARMAN:
                    return "recruit_spearman";
            }
        return "man_name";
    }

    /// <summary>
    /// Same lookup order as GetLocalizedId but with no plain worker or builder check, so those jobs
    /// and unmatched recruits fall back to the base icon.
    /// </summary>
    public override IconRendererObject iconRenderer
    {
        get
        {
            if (HaveCondition(Conditions.LUMBERJACK))
                return m_lumberjack;
            if (HaveCondition(Conditions.WHEAT_FARMER))
                return m_wheet;
            if (HaveCondition(Conditions.ANIMAL_FARMER))
                return m_farmer;
            if (HaveCondition(Conditions.MINER))
                return m_miner;
            if (HaveCondition(Conditions.FISHER))
                return m_fisher;
            if (HaveCondition(Conditions.PRIST))
                return m_pastor;
            if (HaveCondition(Conditions.BARTENDER))
                return m_bartender;
            if (HaveCondition(Conditions.MILLER))
                return m_miller;
            if (HaveCondition(Conditions.HUNTER))
                return m_hunter;
            if (m_recruitData != null && (HaveCondition(Conditions.MELEE_RECRUIT) || HaveCondition(Conditions.ARCHER_RECRUIT)))
                switch (m_recruitData.type)
                {
                    case AgentType.KNIGHT_SHIELD:
                        break;
                    case AgentType.ARCHER:
                        return m_archer_beginner;
                    case AgentType.KNIGHT:
                        return m_knight_beginner;
                    case AgentType.KNIGTS2H:
                        return m_knight2h_beginner;
                    case AgentType.SPEARMAN:
                        return m_spearman_beginner;
                }
            return m_iconRenderer;
        }
    }

    /// <summary>
    /// Stores the spot so bonfirePosition can report it, then walks there.
    /// </summary>
    public void GoToBonfire(Vector3 pos)
    {
        m_posNearBonfire = pos;
        SetTargetPos(m_posNearBonfire, false);
    }

    /// <summary>
    /// Writes building ids, with -1 for none. The work type is recomputed from the work place
    /// rather than read from currentWork.
    /// </summary>
    public override void ApplySaveData(AgentSave save)
    {
        base.ApplySaveData(save);
        var ws = (WorkerSave)save;

        ws.workType = workPlace != null ? NewGetWorkConditionByBuilding(workPlace) : Conditions.WORKER;
        ws.homeBuildingID = home != null ? home.id : -1;
        // With a work place, the saved position is moved to the building's worker load point in
        // world space. The saved rotation is the angle between +Y and the XY direction from the
        // building centre to that point.
        if (workPlace != null)
        {
            ws.workPlaceBuildingID = workPlace.id;
            ws.position.V = workPlace.transform.TransformPoint(workPlace.workerLoadPosition);
            Vector2 dir = HandyFunctions.XYZtoXY(ws.position.V - workPlace.position).normalized;
            ws.rotation = HandyFunctions.AngleBetweenVector(dir, new Vector2(0, 1));
        }
        else
            ws.workPlaceBuildingID = -1;
        if (builderTarget != null)
            ws.builderTargetBuildingID = builderTarget.id;
        else
            ws.builderTargetBuildingID = -1;
    }

    /// <summary>
    /// Only recruits report progress, from 0 to 1; every other job gives 0.
    /// </summary>
    public float GetWorkProgress()
    {
        if (HaveCondition(Conditions.MELEE_RECRUIT) || HaveCondition(Conditions.ARCHER_RECRUIT))
            return m_recruitData.trainingPercent;
        return 0;
    }

    /// <summary>
    /// Starts a delivery: sets the flag, switches to the empty-hand model and shows the cart.
    /// PutResourceToBuilding undoes all three.
    /// </summary>
    public void MoveResouceToBuilding()
    {
        AddCondition(Conditions.NEED_MOVE_RESOURCE_TO_BUILDING);
        BecomeEmptyHand();
        CreateCart();
    }

    public void PutResourceToBuilding()
    {
        RemoveCondition(Conditions.NEED_MOVE_RESOURCE_TO_BUILDING);
        DestroyCart();
        RestoreEmptyHand();
    }

    /// <summary>
    /// Needs both a navigation component and a castle, even when a home exists. A homeless worker
    /// is sent to the castle instead.
    /// </summary>
    public void TeleportToHome()
    {
        if (m_navAI && Castle.instance)
        {
            Vector3 homePos = m_home != null ? m_home.position : Castle.instance.position;
            m_navAI.Teleport(homePos, true, true);
        }
    }

    #region ===GET===
    public BaseBuilding home { get { return m_home; } }
    public Vector3 lastDayPosition { get { return m_lastDayPosition; } }
    public BaseBuilding workPlace { get { return m_workPlace; } }
    /// <summary>
    /// Reads the training condition rather than checking for a training place.
    /// </summary>
    public bool isInTrainingProcess { get { return HaveCondition(Conditions.WORKER_TRAINING); } }

    public MiningPlace miningPlace { get { return m_miningPlace; } }
    public Tree2 currentTree { get { return m_currentTree; } }
    public int hunterCountMoveInIdle { get { return m_hunterCountMoveInIdle; } set { m_hunterCountMoveInIdle = value; } }

    public BaseBuilding builderTarget { get { return m_builderTarget; } }
    public TrainingPlace trainingPlace { get { return m_trainingPlace; } }
    public NearBuildingPosition targetNearBuildingPos { get { return m_targetNearBuildingPos; } set { m_targetNearBuildingPos = value; } }
    public RecruitData recruitData { get { return m_recruitData; } set { m_recruitData = value; } }
    public int workActions { get { return m_workActions; } set { m_workActions = value; } }
    public bool selectFromWorkingPlace { get { return m_selectFromWorkingPlace; } set { m_selectFromWorkingPlace = value; } }
    /// <summary>
    /// Last job set by ChangeWork or ResetWork; it can differ from the live conditions after other
    /// condition changes.
    /// </summary>
    public Condition currentWork { get { return m_currentWork; } }
    public Vector3 bonfirePosition { get { return m_posNearBonfire; } }
    public override string localizationId { get { return GetLocalizedId(); } }
    #endregion
}
