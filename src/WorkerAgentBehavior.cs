/*
 * Defines the schedules of a working agent and the order in which they are chosen. Init adds the
 * work, idle, home and bonfire schedules on top of the base move and stand ones, gives most of
 * them the GO_HOME interrupt, and swaps worker tasks into MOVE and STAND.
 * SelectNewScheduleFromMainInterruptions handles going home and returning to work.
 * SelectNewSchedule walks a priority chain from reaching the building through changing clothes to
 * the bonfire, leaving the choice to the base behaviour when nothing was set. The shown subclasses
 * add their schedules before calling Init.
 */
using UnityEngine;

public class WorkerAgentBehavior : MoveStandBehavior
{
    public override void Init(BaseAgent m_agent)
    {
        // Base Init runs first because the MOVE and STAND schedules fetched below are not added by
        // this class.
        base.Init(m_agent);
        m_schedules.Add(_MoveToBuilding());
        m_schedules.Add(_ChangeClothes());
        m_schedules.Add(_GoHome());
        m_schedules.Add(_ReturnToWork());
        m_schedules.Add(_IdleWalk());
        m_schedules.Add(_IdleStand());
        m_schedules.Add(_TeleportToHome());
        m_schedules.Add(_InHome());
        m_schedules.Add(_GoToBonfire());
        m_schedules.Add(_StandNearBonfire());
        m_schedules.Add(_MoveWhileWorking());

        // Must follow all Add calls, since it only covers schedules already in the list.
        AddNightInterrupt();

        var move = GetSchedule(ScheduleId.MOVE);
        // MOVE becomes a worker move followed by an idle stand.
        move.RemoveTaskType(Move.Instance());
        move.AddTask(WorkerMove.Instance());
        move.AddTask(WorkerIdleStand.Instance());

        var stand = GetSchedule(ScheduleId.STAND);
        stand.RemoveTaskType(Stand.Instance());
        stand.AddTask(WorkerIdleInfStand.Instance());
        // The endless stand ends once the work place becomes reachable.
        stand.AddInterrupt(Conditions.WORKER_CAN_REACH_WORK_PLACE);
    }
    public override void SelectNewScheduleFromMainInterruptions()
    {
        base.SelectNewScheduleFromMainInterruptions();
        // Home and work handling runs only when the base interruptions chose nothing.
        if (!m_newScheduleSet)
        {
            if(m_agent.HaveCondition(Conditions.GO_HOME))
            {
                 // Teleport needs closed gates and GO_HOME already running, so an agent not yet in
                 // home first gets GO_HOME and is teleported only on a later selection.
                 if(m_agent.HaveCondition(Conditions.WORKER_IN_HOME))
                    SetSchedule(ScheduleId.WOKER_IN_HOME);
                 else if(!Map.instance.gatesOpened && currentSchedule.id == ScheduleId.GO_HOME)
                    SetSchedule(ScheduleId.TELEPORT_TO_HOME);
                 else
                    SetSchedule(ScheduleId.GO_HOME);
            }
            else if(m_agent.HaveCondition(Conditions.RETURN_TO_WORK))
            {
                 SetSchedule(ScheduleId.RETURN_TO_WORK);
            }
        }
    }
    public override void SelectNewSchedule()
    {
        // While NEED_MOVE_FROME_PLACED_BUILDING is set, the chain is skipped and the base
        // behaviour picks.
        if(!m_agent.HaveCondition(Conditions.NEED_MOVE_FROME_PLACED_BUILDING))
        {
            // First priority: an agent that is not yet a worker or near its building, can reach
            // its work place and is not moving while working walks to the building.
            if(!m_agent.HaveCondition(Conditions.WORKER) && 
                !m_agent.HaveCondition(Conditions.WORKER_NEAR_BUILDING) && 
                m_agent.HaveCondition(Conditions.WORKER_CAN_REACH_WORK_PLACE) &&
                !m_agent.HaveCondition(Conditions.WORKER_MOVE_WHILE_WORKING))
            {
                SetSchedule(ScheduleId.WORKER_MOVE_TO_BUILDING);
            }
            else if(!m_agent.HaveCondition(Conditions.WORKER_CLOTHES_CHANGED) && 
                    (m_agent.HaveCondition(Conditions.WORKER) || 
                     m_agent.HaveCondition(Conditions.WORKER_CAN_REACH_WORK_PLACE)))
            {
                // Clothes are changed once the agent is a worker or can reach the work place.
                SetSchedule(ScheduleId.WORKER_CHANGE_CLOTHES);
            }
            else if(m_agent.HaveCondition(Conditions.STAND_IN_BUILDING))
            {
                SetSchedule(ScheduleId.MOVE_FROM_BUILDING);
            } 
            else if(m_agent.HaveCondition(Conditions.WORKER_MOVE_WHILE_WORKING))
            {
                // Without PATH_FOUND nothing is set, so the base behaviour chooses instead.
                if(m_agent.HaveCondition(Conditions.PATH_FOUND))
                    SetSchedule(ScheduleId.WORKER_MOVE_WHILE_WORKING);
            }
            else if(m_agent.HaveCondition(Conditions.WORKER_IDLE) && m_agent.HaveCondition(Conditions.WORKER_CAN_REACH_WORK_PLACE))
            {
                // Idle workers that can reach work go to the bonfire first, and stand there once
                // WORKER_STAND_NEAR_BONFIRE is set.
                if(m_agent.HaveCondition(Conditions.WORKER_STAND_NEAR_BONFIRE))
                    SetSchedule(ScheduleId.WORKER_STAND_NEAR_BONFIRE);
                else
                    SetSchedule(ScheduleId.WORKER_GO_TO_BONFIRE);
            }
        }

        if(!m_newScheduleSet)
        {
            base.SelectNewSchedule();
        }
    }
    /// <summary>
    /// These flags are cleared so the chain starts again from reaching the building and changing
    /// clothes after re-entry.
    /// </summary>
    public override void OnExit()
    {
        base.OnExit();
        m_agent.RemoveCondition(Conditions.WORKER_CLOTHES_CHANGED);
        m_agent.RemoveCondition(Conditions.WORKER_NEAR_BUILDING);
        m_agent.RemoveCondition(Conditions.WORKER_MOVE_WHILE_WORKING);
    }
    protected void AddNightInterrupt()
    {
        foreach(var schedule in m_schedules)
        {
            // The three home schedules are excluded so GO_HOME cannot interrupt the schedules it
            // leads to.
            if (schedule.id != ScheduleId.GO_HOME &&
                schedule.id != ScheduleId.TELEPORT_TO_HOME &&
                schedule.id != ScheduleId.WOKER_IN_HOME)
                schedule.AddInterrupt(Conditions.GO_HOME);
        }
    }
    void ChooseIdle()
    {
        // Random.value lies between 0 and 1, so each idle schedule is picked about half the time.
        if(UnityEngine.Random.value <= 0.5f)
        {
            SetSchedule(ScheduleId.WORKER_IDLE_STAND);
            return;
        }
        SetSchedule(ScheduleId.WORKER_IDLE_WALK);
    }
    /// <summary>
    /// True only when the agent is near the building, has changed clothes, can reach the work place
    /// and is not moved by user input. The subclasses check it before starting work.
    /// </summary>
    protected bool readyForWork
    {
        get
        {
            return m_agent.HaveCondition(Conditions.WORKER_NEAR_BUILDING) &&
                m_agent.HaveCondition(Conditions.WORKER_CLOTHES_CHANGED) &&
                m_agent.HaveCondition(Conditions.WORKER_CAN_REACH_WORK_PLACE) &&
                !m_agent.HaveCondition(Conditions.WORKER_MOVE_FROM_USER_INPUT);
        }
    }

    protected BaseSchedule _IdleStand()
    {
        var schedule = new BaseSchedule();

        schedule.Init(ScheduleId.WORKER_IDLE_STAND);

        schedule.AddTasks(
                          WorkerIdleStand.Instance()
                         );
        // Idle standing also ends when the agent must move off a placed building.
        schedule.AddInterrupts(
                                Conditions.WORKER_INTERRUPT,
                                Conditions.NEED_MOVE_FROME_PLACED_BUILDING
                               );
        return schedule;
    }
    protected BaseSchedule _IdleWalk()
    {
        var schedule = new BaseSchedule();

        schedule.Init(ScheduleId.WORKER_IDLE_WALK);

        schedule.AddTasks(  
                            WorkerIdleWalk.Instance()
                         );
        schedule.AddInterrupts(
                                Conditions.WORKER_INTERRUPT
                               );
        return schedule;
    }
    protected BaseSchedule _GoToBonfire()
    {
        var schedule = new BaseSchedule();

        schedule.Init(ScheduleId.WORKER_GO_TO_BONFIRE);

        schedule.AddTasks( 
                            GoToBonfire.Instance() 
                         );
        schedule.AddInterrupts(
                                Conditions.WORKER_INTERRUPT
                                );
        return schedule;
    }
    protected BaseSchedule _StandNearBonfire()
    {
        var schedule = new BaseSchedule();

        schedule.Init(ScheduleId.WORKER_STAND_NEAR_BONFIRE);

        schedule.AddTasks(
                           StandNearBonfire.Instance()
                         );
        schedule.AddInterrupts(
                               Conditions.WORKER_INTERRUPT
                              );
        return schedule;
    }
    protected BaseSchedule _MoveToBuilding()
    {
        var schedule = new BaseSchedule();

        schedule.Init(ScheduleId.WORKER_MOVE_TO_BUILDING);

        schedule.AddTasks(
                            PickClosestPosNearBuilding.Instance(),
                            MoveToBuilding.Instance()
                         );
        schedule.AddInterrupts(
                                Conditions.WORKER_INTERRUPT
                                );
        return schedule;
    }
    /// <summary>
    /// No interrupts are added here, so WORKER_INTERRUPT does not stop a clothes change; only the
    /// night interrupt from Init applies.
    /// </summary>
    protected BaseSchedule _ChangeClothes()
    {
        var schedule = new BaseSchedule();

        schedule.Init(ScheduleId.WORKER_CHANGE_CLOTHES);

        schedule.AddTasks(
                            ChangeClothes.Instance()
                         );
        return schedule;
    }
    /// <summary>
    /// Not added by Init here; SiegeBuilderAgentBehavior adds it.
    /// </summary>
    protected BaseSchedule _MoveNearBuilding()
    {
        var schedule = new BaseSchedule();

        schedule.Init(ScheduleId.MOVING_NEAR_BUILDING);

        schedule.AddTasks(
                            MoveToPointInFromOfBuilding.Instance(),
                            StandNearBuilding.Instance()
                         );
        schedule.AddInterrupts(
                                Conditions.WORKER_INTERRUPT
                                );
        return schedule;
    }
    protected BaseSchedule _GoHome()
    {
        var schedule = new BaseSchedule();

        schedule.Init(ScheduleId.GO_HOME);
        schedule.AddTasks(
                            GoHome.Instance()
                         );
        // Going home can only be interrupted by RETURN_TO_WORK, since the night interrupt skips
        // it.
        schedule.AddInterrupts(
                                Conditions.RETURN_TO_WORK
                                );
        return schedule;
    }
    protected BaseSchedule _TeleportToHome()
    {
        var schedule = new BaseSchedule();

        schedule.Init(ScheduleId.TELEPORT_TO_HOME);
        // Teleporting has no interrupts at all.
        schedule.AddTasks(
                            TeleportToHome.Instance()
                         );
        return schedule;
    }
    protected BaseSchedule _InHome()
    {
        var schedule = new BaseSchedule();

        schedule.Init(ScheduleId.WOKER_IN_HOME);
        schedule.AddTasks(
                            WorkerInHome.Instance()
                         );
        schedule.AddInterrupts(
                                Conditions.RETURN_TO_WORK
                                );
        return schedule;
    }
    protected BaseSchedule _ReturnToWork()
    {
        var schedule = new BaseSchedule();

        schedule.Init(ScheduleId.RETURN_TO_WORK);

        // Uses the same position pick as the move-to-building schedule before walking back.
        schedule.AddTasks(
                            PickClosestPosNearBuilding.Instance(),
                            ReturnToWork.Instance()
                         );
        
        schedule.AddInterrupts(
                                Conditions.WORKER_INTERRUPT
                                );
        return schedule;
    }
    protected BaseSchedule _MoveWhileWorking()
    {
        var schedule = new BaseSchedule();

        schedule.Init(ScheduleId.WORKER_MOVE_WHILE_WORKING);

        // Walk, stand idle, then move back to the building.
        schedule.AddTasks(
                            WorkerMove.Instance(),
                            WorkerIdleStand.Instance(),
                            MoveToBuilding.Instance()
                           );

        schedule.AddInterrupts(
                                Conditions.WORKER_INTERRUPT
                               );
        return schedule;
    }
}
