/*
 * Extends the worker behaviour for siege builders. Once ready for work, the agent runs the
 * build-siege schedule when SIEGE_BUILDER_HAVE_SIEGE_TO_BUILD is set and otherwise waits near its
 * building, with the base worker choice as fallback.
 */
using UnityEngine;

public class SiegeBuilderAgentBehavior : WorkerAgentBehavior
{
    public override void Init(BaseAgent m_agent)
    {
        var moveNearBuilding = _MoveNearBuilding();
        // The waiting schedule is interrupted as soon as a siege is available, so the next
        // selection can start building.
        moveNearBuilding.AddInterrupt(Conditions.SIEGE_BUILDER_HAVE_SIEGE_TO_BUILD);

        m_schedules.Add(moveNearBuilding);
        m_schedules.Add(_MoveToSiege());
        // Both schedules are added before base.Init so AddNightInterrupt also gives them the
        // GO_HOME interrupt.
        base.Init(m_agent);
    }
    public override void SelectNewSchedule()
    {
        // Cleared here so the check below can tell whether this override chose a schedule.
        m_newScheduleSet = false;

        if( !m_agent.HaveCondition(Conditions.RETURN_TO_WORK) &&
            !m_agent.HaveCondition(Conditions.GO_HOME) &&
            readyForWork)
        {
            if(m_agent.HaveCondition(Conditions.SIEGE_BUILDER_HAVE_SIEGE_TO_BUILD))
                SetSchedule(ScheduleId.WORKER_GO_BUILD_SIEGE);
            else
                SetSchedule(ScheduleId.MOVING_NEAR_BUILDING);
        }

        if(!m_newScheduleSet)
        {
            base.SelectNewSchedule();
        }
    }
    public override void OnExit()
    {
        base.OnExit();
        m_agent.RemoveCondition(Conditions.SIEGE_BUILDER);
        m_agent.RemoveCondition(Conditions.SIEGE_BUILDER_HAVE_SIEGE_TO_BUILD);
    }
    protected BaseSchedule _MoveToSiege()
    {
        var schedule = new BaseSchedule();

        schedule.Init(ScheduleId.WORKER_GO_BUILD_SIEGE);

        schedule.AddTasks(  
                            SiegeBuilderGoToSiege.Instance(),
                            BuildingSiege.Instance()
                         );
        schedule.AddInterrupts(
                                Conditions.WORKER_INTERRUPT
                                );
        return schedule;
    }
}
