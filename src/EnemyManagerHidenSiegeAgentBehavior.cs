/*
 * Gives a hidden siege agent two schedules and chooses between them by CAN_ATTACK alone: with the
 * condition it runs the building-pick task, without it the agent idles. The idle schedule is
 * interrupted by CAN_ATTACK, so gaining that condition forces a new choice. SelectNewSchedule
 * never defers to the base selection.
 */
using UnityEngine;
using UnityEngine.Scripting;

public class EnemyManagerHidenSiegeAgentBehavior: BaseAIBehavior
{
    public override void Init(BaseAgent m_agent)
    {
        base.Init(m_agent);
        m_schedules.Add(_PickEnemyBuilding());
        m_schedules.Add(_HidenSiegeAgentIdle());
    }
    public override void SelectNewSchedule()
    {
        if (m_agent.HaveCondition(Conditions.CAN_ATTACK))
            SetSchedule(ScheduleId.HIDEN_SIEGE_AGENT_PICK_BUILDING);
        else
            SetSchedule(ScheduleId.HIDEN_SIEGE_AGENT_IDLE);
    }

    protected BaseSchedule _PickEnemyBuilding()
    {
        var schedule = new BaseSchedule();
        schedule.Init(ScheduleId.HIDEN_SIEGE_AGENT_PICK_BUILDING);
        schedule.AddTasks(HidenSiegeAgentPickEnemyBuilding.Instance());
        return schedule;
    }
    protected BaseSchedule _HidenSiegeAgentIdle()
    {
        var schedule = new BaseSchedule();
        schedule.Init(ScheduleId.HIDEN_SIEGE_AGENT_IDLE);
        schedule.AddTasks(HidenSiegeAgentIdle.Instance());
        schedule.AddInterrupts(Conditions.CAN_ATTACK);
        return schedule;
    }
}
