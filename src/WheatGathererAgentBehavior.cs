/*
 * Worker behaviour for wheat gatherers. When ready for work and neither returning to work nor
 * going home, the agent runs the take-wheat schedule of moving to a field point and taking wheat;
 * otherwise the worker logic decides.
 */
using UnityEngine;

public class WheatGathererAgentBehavior : WorkerAgentBehavior
{
    public override void Init(BaseAgent m_agent)
    {
        // Added before base.Init so the night interrupt also reaches this schedule.
        m_schedules.Add(_TakeWheat());
        base.Init(m_agent);
    }
    public override void SelectNewSchedule()
    {
        m_newScheduleSet = false;

        if (!m_agent.HaveCondition(Conditions.RETURN_TO_WORK) &&
            !m_agent.HaveCondition(Conditions.GO_HOME) &&
            readyForWork)
        {
            SetSchedule(ScheduleId.TAKE_WHEAT_ON_FIELD);
        }

        if (!m_newScheduleSet)
        {
            base.SelectNewSchedule();
        }
    }
    public override void OnExit()
    {
        base.OnExit();
    }
    protected BaseSchedule _TakeWheat()
    {
        var schedule = new BaseSchedule();

        schedule.Init(ScheduleId.TAKE_WHEAT_ON_FIELD);

        schedule.AddTasks(
                                MoveToPointOnField.Instance(),
                                TakeWheatOnField.Instance()
                         );
        schedule.AddInterrupts(
                                Conditions.WORKER_INTERRUPT
                                );
        return schedule;
    }
}
