/*
 * Provides the basic schedule set (move, stand, dead, leave a building, leave a placed building)
 * and the fallback selection that combat behaviours call after their own chains.
 */
using UnityEngine;
using UnityEngine.Scripting;

public class MoveStandBehavior: BaseAIBehavior
{
    public override void Init(BaseAgent m_agent)
    {
        base.Init(m_agent);
        m_schedules.Add(_Move());
        m_schedules.Add(_Stand());
        m_schedules.Add(_Dead());
        m_schedules.Add(_MoveFromBuilding());
        m_schedules.Add(_MoveFromPlacedBuilding());
    }
    public override void SelectNewScheduleFromMainInterruptions()
    {
        // DEAD is the only main interruption here; subclasses call this first and then check
        // m_newScheduleSet.
        if (m_agent.HaveCondition(Conditions.DEAD))
        {
            SetSchedule(ScheduleId.DEAD);
            return;
        }
    }
    public override void SelectNewSchedule()
    {
        // With no current schedule yet, STAND is the starting point regardless of conditions.
        if (m_currentSchedule == null)
        {
            SetSchedule(ScheduleId.STAND);
            return;
        }
        if (!m_newScheduleSet)
        {
            if (m_agent.HaveCondition(Conditions.NEED_MOVE_FROME_PLACED_BUILDING))
                SetSchedule(ScheduleId.NEED_MOVE_FROM_PLACED_BUILDING);
            else if (m_agent.HaveCondition(Conditions.NEED_MOVE_TO_TARGET))
            {
                // A move target without PATH_FOUND sets nothing in this method, so no new schedule
                // comes from here in that case.
                if (m_agent.HaveCondition(Conditions.PATH_FOUND))
                    SetSchedule(ScheduleId.MOVE);
            }
            else
                SetSchedule(ScheduleId.STAND);
        }
    }
    protected BaseSchedule _MoveFromBuilding()
    {
        var schedule = new BaseSchedule();
        schedule.Init(ScheduleId.MOVE_FROM_BUILDING);
        schedule.AddTasks(MoveFromBuilding.Instance());
        schedule.AddInterrupts(Conditions.WORKER_INTERRUPT);
        return schedule;
    }
    protected BaseSchedule _Stand()
    {
        var schedule = new BaseSchedule();
        schedule.Init(ScheduleId.STAND);
        schedule.AddTasks(Stand.Instance());
        // These interrupts break standing so that the selection above can pick MOVE or
        // NEED_MOVE_FROM_PLACED_BUILDING.
        schedule.AddInterrupts(Conditions.NEED_MOVE_TO_TARGET, Conditions.NEED_MOVE_FROME_PLACED_BUILDING);
        return schedule;
    }
    protected BaseSchedule _Move()
    {
        var schedule = new BaseSchedule();
        schedule.Init(ScheduleId.MOVE);
        schedule.AddTasks(Move.Instance());
        schedule.AddInterrupts(Conditions.CAN_ATTACK_WHILE_MOVING);
        return schedule;
    }
    protected BaseSchedule _Dead()
    {
        var schedule = new BaseSchedule();
        schedule.Init(ScheduleId.DEAD);
        schedule.AddTasks(Dead.Instance());
        return schedule;
    }
    protected BaseSchedule _MoveFromPlacedBuilding()
    {
        var schedule = new BaseSchedule();
        schedule.Init(ScheduleId.NEED_MOVE_FROM_PLACED_BUILDING);
        schedule.AddTasks(MoveFromPlacedBuilding.Instance());
        return schedule;
    }
}
